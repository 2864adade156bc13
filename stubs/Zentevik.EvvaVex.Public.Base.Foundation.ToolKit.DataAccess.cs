// Stand-in for the platform's data-access toolkit (configuration tags, PMS data types, tag formatting): only the members this library calls.
using System;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess
{
    /// <summary>Tag helpers.</summary>
    public static class Tag
    {
        /// <summary>The group number (upper 16 bits) of a tag.</summary>
        public static uint GetGroup(uint tag)
        {
            return tag >> 16;
        }

        /// <summary>
        /// The tag number of the attribute with the given group and element numbers
        /// ((group &lt;&lt; 16) | element); <c>uint.MaxValue</c> (-1 as int) when either number
        /// does not fit in 16 bits.
        /// </summary>
        public static uint GetTag(uint group, uint element)
        {
            if (group > 0xFFFFu || element > 0xFFFFu)
            {
                return uint.MaxValue;
            }
            return (group << 16) | element;
        }

        /// <summary>The character of one digit in the given radix (2..36), lower case like Java's Character.forDigit; '\0' when the digit or radix is out of range.</summary>
        public static char CharacterForDigit(uint digit, int radix)
        {
            if (radix < 2 || radix > 36 || digit >= (uint)radix)
            {
                return '\0';
            }
            return digit < 10 ? (char)('0' + digit) : (char)('a' + (digit - 10));
        }

        /// <summary>Formats a tag as "(gggg,eeee)" in hexadecimal.</summary>
        public static string ToString(uint tag)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:X4},{1:X4})", tag >> 16, tag & 0xFFFFu);
        }
    }

    /// <summary>PMS value representation codes of attribute values.</summary>
    public static class DataType
    {
        public const int cUInt32 = (int)PmsRepresentation.UINT32;
        public const int cString = (int)PmsRepresentation.STRING;
    }

    /// <summary>Configuration tag: the system URI (the configuration file of a repository).</summary>
    public static class SystemUri
    {
        public const uint Value = 0x30011001u;
    }

    /// <summary>Configuration tag: the repository type.</summary>
    public static class RepositoryType
    {
        public const uint Value = 0x30011002u;
    }

    /// <summary>Configuration tag: the performer type.</summary>
    public static class PerformerType
    {
        public const uint Value = 0x30011003u;
    }

    /// <summary>Configuration tag: the DICOM application entity title.</summary>
    public static class AETitle
    {
        public const uint Value = 0x30011028u;
    }

    /// <summary>Configuration tag: the network service port.</summary>
    public static class ServicePort
    {
        public const uint Value = 0x30011005u;
    }

    /// <summary>Configuration tag: the host name.</summary>
    public static class HostName
    {
        public const uint Value = 0x30011030u;
    }

    /// <summary>Configuration tag: the IP address.</summary>
    public static class IPAddress
    {
        public const uint Value = 0x30011031u;
    }

    /// <summary>Configuration tag: the CLSID of the local logging repository.</summary>
    public static class LocalLoggingRepositoryCOMCLSID
    {
        public const uint Value = 0x30011008u;
    }

    /// <summary>Configuration tag: the ID of the local database.</summary>
    public static class LocalDatabaseID
    {
        public const uint Value = 0x3001100Au;
    }

    /// <summary>Configuration tag: marks the local DICOM network repository ("true").</summary>
    public static class LocalDICOMNetworkRepository
    {
        public const uint Value = 0x3001100Bu;
    }

    /// <summary>Configuration tag: the performer ID.</summary>
    public static class PerformerID
    {
        public const uint Value = 0x30011055u;
    }

    /// <summary>Configuration tag: the repository ID.</summary>
    public static class RepositoryID
    {
        public const uint Value = 0x30011059u;
    }
}
