// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.CRC:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.CRC
{
    /// <summary>Result of verifying a folder against a CRC check list.</summary>
    public enum CRCVerifyResult
    {
        /// <summary>Every file is present and unchanged.</summary>
        OK = 0,
        /// <summary>The verification as a whole succeeded: the same as <see cref="OK"/>.</summary>
        TotalVerificationSuccessful = OK,
        /// <summary>Only changed files were found.</summary>
        CORRUPT = 1,
        /// <summary>Only files not in the check list were found.</summary>
        ADDED = 2,
        /// <summary>Only files of the check list are missing.</summary>
        MISSING = 3,
        /// <summary>More than one kind of difference was found.</summary>
        UNEXPECTED = 4,
    }

    public partial interface ICRCCalculate
    {
        ulong CalculateCRCForBytes(byte[] theInputData);
        ulong CalculateCRCForFile(string theInputFilePath);
    }

    public partial interface ICRCCheck
    {
    }

    public partial interface ICRCVerify
    {
        CRCVerifyResult VerifyCRCForFolder(string theFolderPath, bool theIsRecursive, string theCRCCheckFile);
        bool CheckCRCCheckFileIntegrity(string theCRCCheckFilePath);
    }

    public partial interface ICRCVerifyAttributes
    {
        System.Collections.Generic.IList<string> AddedFiles { get; }
        System.Collections.Generic.IList<string> CorruptFiles { get; }
        System.Collections.Generic.IList<string> MissingFiles { get; }
    }

}
