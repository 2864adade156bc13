#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Zentevik.EvvaVex.Private.InformationModels.Piim;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

using CompareOptions=System.Globalization.CompareOptions;

#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    /// <summary>
    /// Comparison utility class for various types
    /// </summary>
    /// <CreateDate>17-10-2006</CreateDate>
    /// <Status>Completed</Status>
    [ControlledByTqt("This private class/interface will become public. Breaking changes need review by TQT.")]
    public static class CompareUtil
    {
        #region Single Gets

        /// <summary>
        /// Compares 2 byte values
        /// </summary>
        /// <param name="value1">byte value 1</param>
        /// <param name="value2">byte value 2</param>
        /// <returns>compare result of the 2 byte values </returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(byte value1, byte value2)
        {
            // Plain relational test; the short, ushort, int and long scalar overloads use the same
            // pattern, so unlike the float and double overloads they never return Error.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            else if (value1 < value2)
            {
                return CompareResult.Less;
            }
            return CompareResult.Greater;
        }

        /// <summary>
        /// Compares 2 byte arrays
        /// </summary>
        /// <param name="value1">byte array 1</param>
        /// <param name="value2">byte array 2</param>
        /// <returns>compare result of the 2 byte arrays </returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(byte[] value1, byte[] value2)
        {
            // Reference check first: the same array instance, or two nulls, is Equal without
            // scanning any element.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            // Null orders before any non-null array, including an empty one, so Compare(null, new
            // byte[0]) is Less.
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            // Only the common prefix is scanned; for example {1,2} against {1,2,0} matches on both
            // shared bytes and is then decided by length.
            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                // The first differing element decides the whole result: {1,9} against {2,0} is
                // Less at index 0 and later bytes are never read.
                CompareResult compareResult = Compare(value1[idx], value2[idx]);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }

            // A tied prefix is settled by the lengths through the int overload, so equal prefixes
            // of equal length give Equal and {1,2} against {1,2,0} gives Less.
            return Compare(value1.Length, value2.Length);
        }

        /// <summary>
        /// Compares 2 short values
        /// </summary>
        /// <param name="value1">short value 1</param>
        /// <param name="value2">short value 2</param>
        /// <returns>compare result of the 2 short values </returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(short value1, short value2)
        {
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            else if (value1 < value2)
            {
                return CompareResult.Less;
            }
            return CompareResult.Greater;
        }

        /// <summary>
        /// Compares 2 short arrays 
        /// </summary>
        /// <param name="value1">short array 1</param>
        /// <param name="value2">short array 2</param>
        /// <returns>compare result of the 2 short arrays</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(short[] value1, short[] value2)
        {
            // Same ordering rules as the byte array overload; here the length tie-break is written
            // out instead of delegating to the int compare.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                CompareResult compareResult = Compare(value1[idx], value2[idx]);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }
            // All shared elements matched, so the shorter array sorts first: {3} against {3,-1} is
            // Less.
            if (value1.Length < value2.Length)
            {
                return CompareResult.Less;
            }
            else if (value1.Length > value2.Length)
            {
                return CompareResult.Greater;
            }
            return CompareResult.Equal;
        }

        /// <summary>
        /// Compares 2 ushort values
        /// </summary>
        /// <param name="value1">ushort value 1</param>
        /// <param name="value2">ushort value 2</param>
        /// <returns>compare result of the 2 ushort values </returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(ushort value1, ushort value2)
        {
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            else if (value1 < value2)
            {
                return CompareResult.Less;
            }
            return CompareResult.Greater;
        }

        /// <summary>
        /// Compares 2 ushort arrays
        /// </summary>
        /// <param name="value1">ushort array 1</param>
        /// <param name="value2">ushort array 2</param>
        /// <returns>compare result of the 2 ushort arrays</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(ushort[] value1, ushort[] value2)
        {
            // Same null, prefix and length rules as the other array overloads, with elements
            // ordered by unsigned value.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                CompareResult compareResult = Compare(value1[idx], value2[idx]);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }
            if (value1.Length < value2.Length)
            {
                return CompareResult.Less;
            }
            else if (value1.Length > value2.Length)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }

        /// <summary>
        /// Compares 2 int values
        /// </summary>
        /// <param name="value1">int value 1</param>
        /// <param name="value2">int value 2</param>
        /// <returns>compare result of the 2 int values </returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(int value1, int value2)
        {
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            else if (value1 < value2)
            {
                return CompareResult.Less;
            }
            return CompareResult.Greater;
        }

        /// <summary>
        /// Compares 2 int arrays
        /// </summary>
        /// <param name="value1">int array 1</param>
        /// <param name="value2">int array 2</param>
        /// <returns>compare result of the 2 int arrays</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(int[] value1, int[] value2)
        {
            // Same null, prefix and length rules as the other array overloads;
            // Compare(IDataObject, IDataObject, bool) relies on this ordering indirectly through
            // the uint variant below.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                CompareResult compareResult = Compare(value1[idx], value2[idx]);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }
            if (value1.Length < value2.Length)
            {
                return CompareResult.Less;
            }
            else if (value1.Length > value2.Length)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }

        /// <summary>
        /// Compares 2 uint arrays
        /// </summary>
        /// <param name="value1">uint array 1</param>
        /// <param name="value2">uint array 2</param>
        /// <returns>compare result of the 2 uint arrays</returns>
        /// <CreateDate>12-11-2013</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(uint[] value1, uint[] value2)
        {
            // Used by the data-object compare to order sorted attribute tag lists; null, prefix
            // and length rules match the other array overloads.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                // No uint scalar overload exists, so each element widens to long and the long
                // overload orders it by its unsigned numeric value.
                CompareResult compareResult = Compare(value1[idx], value2[idx]);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }
            if (value1.Length < value2.Length)
            {
                return CompareResult.Less;
            }
            else if (value1.Length > value2.Length)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }
        /// <summary>
        /// Compares 2 long values
        /// </summary>
        /// <param name="value1">long value 1</param>
        /// <param name="value2">long value 2</param>
        /// <returns>compare result of the 2 long values </returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(long value1, long value2)
        {
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            else if (value1 < value2)
            {
                return CompareResult.Less;
            }
            return CompareResult.Greater;
        }

        /// <summary>
        /// Compares 2 long arrays
        /// </summary>
        /// <param name="value1">long array 1</param>
        /// <param name="value2">long array 2</param>
        /// <returns>compare result of the 2 long arrays</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(long[] value1, long[] value2)
        {
            // Same null, prefix and length rules as the other array overloads, elementwise through
            // the long scalar compare.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                CompareResult compareResult = Compare(value1[idx], value2[idx]);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }
            if (value1.Length < value2.Length)
            {
                return CompareResult.Less;
            }
            else if (value1.Length > value2.Length)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }

        /// <summary>
        /// Compares 2 float values
        /// </summary>
        /// <param name="value1">float value 1</param>
        /// <param name="value2">float value 2</param>
        /// <returns>compare result of the 2 float values </returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(float value1, float value2)
        {
            // Starts as Error and keeps that value only when either side is NaN; float.CompareTo
            // would otherwise treat NaN as the smallest value and equal to itself.
            CompareResult result = CompareResult.Error;
            if (float.IsNaN(value1) || float.IsNaN(value2))
            {
                result = CompareResult.Error;
            }
            else
            {
                // With NaN excluded, CompareTo orders infinities normally and reports positive and
                // negative zero as equal, so 0.0f against -0.0f gives Equal.
                int compareResult = value1.CompareTo(value2);
                if (compareResult == 0)
                {
                    result = CompareResult.Equal;
                }
                else if (compareResult < 0)
                {
                    result = CompareResult.Less;
                }
                else if (compareResult > 0)
                {
                    result = CompareResult.Greater;
                }
            }
            return result;
        }

        /// <summary>
        /// Compares 2 float arrays
        /// </summary>
        /// <param name="value1">float array 1</param>
        /// <param name="value2">float array 2</param>
        /// <returns>compare result of the 2 float arrays</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(float[] value1, float[] value2)
        {
            // Same null, prefix and length rules as the other array overloads.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                // An Error element is not Equal, so it ends the scan at once: {1, NaN} against {1,
                // 2} returns Error, while {0, NaN} against {1, 2} is already Less at index 0.
                CompareResult compareResult = Compare(value1[idx], value2[idx]);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }
            if (value1.Length < value2.Length)
            {
                return CompareResult.Less;
            }
            else if (value1.Length > value2.Length)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }

        /// <summary>
        /// Compares 2 double values
        /// </summary>
        /// <param name="value1">double value 1</param>
        /// <param name="value2">double value 2</param>
        /// <returns>compare result of the 2 double values </returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(double value1, double value2)
        {
            // Same NaN rule as the float overload: either side NaN gives Error, otherwise
            // CompareTo decides.
            CompareResult result = CompareResult.Error;
            if (double.IsNaN(value1) || double.IsNaN(value2))
            {
                result = CompareResult.Error;
            }
            else
            {
                int compareResult = value1.CompareTo(value2);
                if (compareResult == 0)
                {
                    result = CompareResult.Equal;
                }
                else if (compareResult < 0)
                {
                    result = CompareResult.Less;
                }
                else if (compareResult > 0)
                {
                    result = CompareResult.Greater;
                }
            }
            return result;
        }

        /// <summary>
        /// Compares 2 double arrays
        /// </summary>
        /// <param name="value1">double array 1</param>
        /// <param name="value2">double array 2</param>
        /// <returns>compare result of the 2 double arrays</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(double[] value1, double[] value2)
        {
            // Same null, prefix and length rules as the other array overloads.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                // As with floats, a NaN element surfaces as Error at the first index where it
                // occurs unless an earlier element already differed.
                CompareResult compareResult = Compare(value1[idx], value2[idx]);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }
            if (value1.Length < value2.Length)
            {
                return CompareResult.Less;
            }
            else if (value1.Length > value2.Length)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }

        /// <summary>
        /// Compares 2 strings (ignore case)
        /// </summary>
        /// <param name="value1">String 1</param>
        /// <param name="value2">String 2</param>
        /// <returns>compare result of the 2 strings</returns>
        /// <CreateDate>10-11-2009</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult CompareStringsIgnoreCase(IDataAttributeValue value1, IDataAttributeValue value2)
        {
            // Same reference, or both null, is Equal.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }

            // Two nulls were caught by the reference check, so reaching here with value1 null
            // means value2 is not null and the result is Less.
            if (value1 == null)
            {
                return value2 != null
                           ? CompareResult.Less
                           : CompareResult.Equal;
            }

            if (value2 == null)
            {
                return value1 != null
                           ? CompareResult.Greater
                           : CompareResult.Equal;
            }

            string string1;
            string string2;
            // The runtime type of value1 picks the accessor and value2 is cast to the same
            // interface; for string arrays only element 0 takes part, so {"a","x"} and {"A","y"}
            // compare Equal.
            if (value1 is IString)
            {
                string1 = ((IString)value1).Value;
                string2 = ((IString)value2).Value;
            }
            else
            {
                string1 = ((IStringArray)value1)[0];
                string2 = ((IStringArray)value2)[0];
            }

            // Null strings follow the same rule as null containers: null before any string, two
            // nulls Equal.
            if (string1 == null)
            {
                return string2 != null
                    ? CompareResult.Less
                    : CompareResult.Equal;
            }

            if (string2 == null)
            {
                return string1 != null
                    ? CompareResult.Greater
                    : CompareResult.Equal;
            }


            // Culture-sensitive and case-insensitive, so the result follows the thread's current
            // culture, unlike Compare(string, string), which is ordinal and culture-independent.
            int compareResult = string.Compare(string1, string2, StringComparison.CurrentCultureIgnoreCase);
            CompareResult retValue;
            if (compareResult == 0)
            {
                retValue = CompareResult.Equal;
            }
            else if (compareResult < 0)
            {
                retValue = CompareResult.Less;
            }
            else
            {
                retValue = CompareResult.Greater;
            }
            return retValue;
        }

        /// <summary>
        /// Compares 2 strings
        /// </summary>
        /// <param name="s1">String 1</param>
        /// <param name="s2">String 2</param>
        /// <returns>compare result of the 2 strings</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(string s1, string s2)
        {
            // Ordinal compares UTF-16 code units, so case matters and uppercase ASCII sorts before
            // lowercase: Compare("B", "a") is Less because 0x42 < 0x61.
            return Compare(s1, s2, CompareOptions.Ordinal);
        }

        /// <summary>
        /// Compares 2 strings
        /// </summary>
        public static CompareResult Compare(string s1, string s2, System.Globalization.CompareOptions compOpt)
        {
            // Null sorts before any string and two nulls are Equal; an empty string is not null,
            // so Compare(null, "") is Less.
            if (s1 == null)
            {
                return s2 != null
                           ? CompareResult.Less
                           : CompareResult.Equal;
            }

            if (s2 == null)
            {
                return s1 != null
                           ? CompareResult.Greater
                           : CompareResult.Equal;
            }

            // The invariant culture's CompareInfo is used with the caller's options, so results do
            // not depend on thread culture; the person-name helpers pass IgnoreCase through here.
            CompareInfo myComparer = CultureInfo.InvariantCulture.CompareInfo;
            int compareResult = myComparer.Compare(s1, s2, compOpt);

            if (compareResult == 0)
            {
                return CompareResult.Equal;
            }
            if (compareResult < 0)
            {
                return CompareResult.Less;
            }
            return CompareResult.Greater;
        }

        /// <summary>
        /// Compares 2 string arrays
        /// </summary>
        /// <param name="value1">string array 1</param>
        /// <param name="value2">string array 2</param>
        /// <returns>compare result of the 2 string arrays</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(string[] value1, string[] value2)
        {
            // Same null, prefix and length rules as the other array overloads.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                // Elements use the ordinal string overload, so a null element sorts before any
                // string at the same index.
                CompareResult compareResult = Compare(value1[idx], value2[idx]);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }
            if (value1.Length < value2.Length)
            {
                return CompareResult.Less;
            }
            else if (value1.Length > value2.Length)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }

        #endregion Single Gets

        #region Containers

        /// <summary>
        /// Returns the compare result for the 2 values
        /// </summary>
        /// <param name="value1">first dataobject used for the first getter</param>
        /// <param name="value2">secund object used for the secund get</param>
        /// <returns>The compare result of the first dataobject and the secund dataobject</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(IDataAttribute value1, IDataAttribute value2)
        {
            // Same instance, or two nulls, is Equal; otherwise a single null attribute sorts
            // first.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }

            if (value1 == null)
            {
                return value2 != null
                           ? CompareResult.Less
                           : CompareResult.Equal;
            }

            if (value2 == null)
            {
                return value1 != null
                           ? CompareResult.Greater
                           : CompareResult.Equal;
            }

            // Two non-null attributes are ordered by their Value objects through the
            // attribute-value overload below.
            return Compare(value1.Value, value2.Value);
        }

        /// <summary>
        /// Compares two dataobject container values. 
        /// </summary>
        /// <param name="v1">Container value one</param>
        /// <param name="v2">Container value two</param>
        /// <returns>CompareResult</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(IDataAttributeValue v1, IDataAttributeValue v2)
        {
            // No reference shortcut here; only nulls are handled locally, null sorting first and
            // two nulls being Equal.
            if (v1 == null)
            {
                return v2 != null
                           ? CompareResult.Less
                           : CompareResult.Equal;
            }

            if (v2 == null)
            {
                return v1 != null
                           ? CompareResult.Greater
                           : CompareResult.Equal;
            }

            // Ordering of two non-null values comes entirely from the value's own Compare
            // implementation.
            return v1.Compare(v2);
        }

        #endregion Containers

        /// <summary>
        /// Compare person names, removing trailing suffixes (^) per value of arrayvalues is done before compare
        /// </summary>
        public static bool ComparePatientName(IDataAttributeValue valueOne, IDataAttributeValue valueTwo)
        {
            // Two nulls count as the same name and exactly one null as different; no ordering is
            // produced.
            if (valueOne == null)
            {
                return valueTwo != null
                           ? false
                           : true;
            }

            if (valueTwo == null)
            {
                return valueOne != null
                           ? false
                           : true;
            }

            // Both values are cast to IString, stripped of trailing '^' in every '='-separated
            // group, and matched case-insensitively under the invariant culture; "Doe^John^^" and
            // "DOE^JOHN" are therefore the same name.
            return Compare(RemoveTrailingSuffixesFromAllGroups(((IString) valueOne).Value), RemoveTrailingSuffixesFromAllGroups(((IString) valueTwo).Value), CompareOptions.IgnoreCase)== CompareResult.Equal;
        }

        /// <summary>
        /// Compare person names, removing trailing suffixes (^) per value of arrayvalues is done before compare
        /// </summary>
        public static bool ComparePersonName(string valueOne, string valueTwo)
        {
            // Same null rules as ComparePatientName: two nulls match, exactly one null does not.
            if (valueOne == null)
            {
                return valueTwo != null
                           ? false
                           : true;
            }

            if (valueTwo == null)
            {
                return valueOne != null
                           ? false
                           : true;
            }

            // Normalises both names, then matches them with invariant IgnoreCase: "Doe^John=^^"
            // and "doe^john" both reduce to a trailing-free single group and return true.
            return Compare(RemoveTrailingSuffixesFromAllGroups(valueOne), RemoveTrailingSuffixesFromAllGroups(valueTwo), CompareOptions.IgnoreCase) == CompareResult.Equal;
        }

        #region Array Compares

        /// <summary>
        /// Compares 2 arrays of IDataObjects
        /// (the values are compared recursively)
        /// </summary>
        /// <param name="value1">dataobject array 1</param>
        /// <param name="value2">dataobject array 2</param>
        /// <returns>compare result of the 2 dataobject arrays</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(IDataObject[] value1, IDataObject[] value2)
        {
            // Same instance, or two nulls, is Equal without looking at any element.
            if (object.ReferenceEquals(value1, value2))
            {
                return CompareResult.Equal;
            }
            // A null array sorts before any non-null array, including an empty one.
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                // Elements are compared with the ROID shortcut turned off, so two elements are
                // Equal only when their attribute contents match, not merely their ROIDs.
                CompareResult compareResult = Compare(value1[idx], value2[idx], false);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }
            // A tied prefix is decided by length, the shorter array sorting first.
            if (value1.Length < value2.Length)
            {
                return CompareResult.Less;
            }
            else if (value1.Length > value2.Length)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }

        /// <summary>
        /// Compares 2 IDataObjects
        /// (the values are compared recursively)
        /// </summary>
        /// <param name="value1">dataObject 1</param>
        /// <param name="value2">dataObject 2</param>
        /// <returns>compare result of the 2 dataObjects</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(IDataObject value1, IDataObject value2)
        {
            // Public single-object compare enables the ROID shortcut, unlike the element compare
            // used for data-object arrays.
            return Compare(value1, value2, true);
        }

        /// <summary>
        /// Compares 2 IDataObjects
        /// (the values are compared recursively)
        /// </summary>
        /// <param name="value1">dataObject 1</param>
        /// <param name="value2">dataObject 2</param>
        /// <param name="compareOnROIDs">when true the borh objects are first checked for identical roids. this speeds up comparing unchanged data objects</param>
        /// <returns>compare result of the 2 dataObjects</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(IDataObject value1, IDataObject value2, bool compareOnROIDs)
        {
            // ShallowCompare settles same reference, nulls, differing Type and matching ROIDs;
            // NotAvailable means both objects are non-null and their contents must be inspected.
            CompareResult compareResult = ShallowCompare(value1, value2, compareOnROIDs);
            if (compareResult != CompareResult.NotAvailable)
            {
                return compareResult;
            }

            // Attribute counts are compared before any tag or value: an object with 3 attributes
            // against one with 5 is Less regardless of what they hold.
            int objectCount1 = value1.NumberOfAttributes;
            int objectCount2 = value2.NumberOfAttributes;

            compareResult = Compare(objectCount1, objectCount2);
            if (compareResult != CompareResult.Equal)
            {
                return compareResult;
            }

            uint[] tags1 = value1.AttributeTags;
            uint[] tags2 = value2.AttributeTags;
            // Both tag arrays are sorted in place so that objects holding the same tags in a
            // different order compare Equal on the tag set; the sorted tags1 then fixes the order
            // in which values are inspected.
            Array.Sort(tags1);
            Array.Sort(tags2);

            // Lexicographic compare of the sorted tag lists: {10, 20} against {10, 30} is Less,
            // decided by the first differing tag.
            compareResult = CompareUtil.Compare(tags1, tags2);
            if (compareResult != CompareResult.Equal)
            {
                return compareResult;
            }

            // Same count and identical sorted tags: only now are the values compared, tag by tag.
            return Compare(value1, value2, tags1);
        }

        /// <summary>
        /// Compare objects, not restricted to tagset versions
        /// </summary>
        private static CompareResult Compare(IDataObject value1, IDataObject value2, uint[] tags)
        {
            // Shared by the full object compare and CompareObjectsOnTags; tags lists the
            // attributes to inspect, and the first non-Equal result decides the order.
            uint tag;
            int count = tags.Length;

            // Each list is pre-sized to the tag count, since any one pass may receive every tag.
            List<uint> stringTags = new List<uint>(count);
            List<int> stringVrs = new List<int>(count);
            List<uint> timeTags = new List<uint>(count);
            List<uint> objectTags = new List<uint>(count);
            List<int> objectVrs = new List<int>(count);

            // Typed getters are used only when both objects implement IDataObjectReadAccess; if
            // either does not, every tag goes through GetAttributeValue and the attribute-value
            // compare.
            IDataObjectReadAccess value1ReadAccess = value1 as IDataObjectReadAccess;
            IDataObjectReadAccess value2ReadAccess = value2 as IDataObjectReadAccess;
            bool readAccess = value1ReadAccess != null && value2ReadAccess != null;

            for (int idx = 0; idx < count; idx++)
            {
                tag = tags[idx];

                int value1PmsVr;
                int value1VmCount;
                // Stored VR code and value count are fetched for each side; a mismatch in either
                // ends the compare before any value is read.
                AttributeInfoUtil.GetStoredVRInformation(value1, tag, out value1PmsVr, out value1VmCount);

                int value2PmsVr;
                int value2VmCount;
                AttributeInfoUtil.GetStoredVRInformation(value2, tag, out value2PmsVr, out value2VmCount);

                // Differing VR codes order the objects by code number: a tag stored as VrInt32 (5)
                // on one side and VrString (15) on the other gives Less.
                CompareResult compareResult = Compare(value1PmsVr, value2PmsVr);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }

                // Equal VR but different value counts are ordered by count, so a two-value
                // attribute sorts before a three-value one.
                compareResult = Compare(value1VmCount, value2VmCount);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }

                // Tags are bucketed into three passes: VrDataObject, VrDataObjectArray, VrZero and
                // VrByteArray go to the second pass, VrDateTime to the third, and all other codes
                // to the first; since the VRs already match, value1's code stands for both.
                if (value1PmsVr == VrDataObject || value1PmsVr == VrDataObjectArray || value1PmsVr == VrZero || value1PmsVr == VrByteArray)
                {
                    stringTags.Add(tag);
                    stringVrs.Add(value1PmsVr);
                }
                else if (value1PmsVr == VrDateTime)
                {
                    timeTags.Add(tag);
                }
                else
                {
                    objectTags.Add(tag);
                    objectVrs.Add(value1PmsVr);
                }
            }

            CompareResult result;

            // First pass. The first non-Equal tag ends the whole compare, so later passes run only
            // when every earlier tag matched.
            for (int idx = 0; idx < objectTags.Count; idx++)
            {
                tag = objectTags[idx];

                if (readAccess)
                {
                    // The stored VR code travels with the tag so the typed switch can pick the
                    // matching getter without asking the object again.
                    result = Compare(value1ReadAccess, value2ReadAccess, tag, objectVrs[idx]);
                }
                else
                {
                    IDataAttributeValue value1Attr = value1.GetAttributeValue(tag);
                    IDataAttributeValue value2Attr = value2.GetAttributeValue(tag);
                    result = Compare(value1Attr, value2Attr);
                }

                if (result != CompareResult.Equal)
                {
                    return result;
                }
            }
            // Second pass over nested data-object, byte and VrZero tags, which are compared only
            // after every first-pass tag matched.
            for (int idx = 0; idx < stringTags.Count; idx++)
            {
                tag = stringTags[idx];

                if (readAccess)
                {
                    result = Compare(value1ReadAccess, value2ReadAccess, tag, stringVrs[idx]);
                }
                else
                {
                    IDataAttributeValue value1Attr = value1.GetAttributeValue(tag);
                    IDataAttributeValue value2Attr = value2.GetAttributeValue(tag);
                    result = Compare(value1Attr, value2Attr);
                }

                if (result != CompareResult.Equal)
                {
                    return result;
                }
            }

            // Third pass over VrDateTime tags; in read-access mode the typed switch returns
            // NotAvailable for this code, so the generic attribute-value fallback decides these
            // tags.
            for (int idx = 0; idx < timeTags.Count; idx++)
            {
                tag = timeTags[idx];

                if (readAccess)
                {
                    result = Compare(value1ReadAccess, value2ReadAccess, tag, VrDateTime);
                }
                else
                {
                    IDataAttributeValue value1Attr = value1.GetAttributeValue(tag);
                    IDataAttributeValue value2Attr = value2.GetAttributeValue(tag);
                    result = Compare(value1Attr, value2Attr);
                }

                if (result != CompareResult.Equal)
                {
                    return result;
                }
            }
            // Every listed tag matched in VR, value count and value.
            return CompareResult.Equal;
        }


        /// <summary>
        /// Perform 2 level compare of attributes, when dataAttr is not identical; perform a compare on 
        /// 1. visualType
        /// 2. ROIDs
        /// </summary>
        public static CompareResult ShallowCompare(
            IDataObject value1,
            IDataObject value2)
        {
            // Defaults to using the ROID shortcut.
            return ShallowCompare(value1, value2, true);
        }

        /// <summary>
        /// Perform 2 level compare of attributes, when dataAttr is not identical; perform a compare on 
        /// 1. visualType
        /// 2. ROIDs
        /// </summary>
        public static CompareResult ShallowCompare(
            IDataObject value1,
            IDataObject value2,
            bool compareOnROIDs)
        {
            // Same instance, or two nulls, is Equal.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            if (value1 == null)
            {
                return value2 != null
                        ? CompareResult.Less
                        : CompareResult.Equal;
            }
            if (value2 == null)
            {
                return value1 != null
                        ? CompareResult.Greater
                        : CompareResult.Equal;
            }

            // Objects of different Type are ordered by Type alone, before any ROID or attribute is
            // examined.
            CompareResult compareResult = Compare(value1.Type, value2.Type);
            if (compareResult != CompareResult.Equal)
            {
                return compareResult;
            }

            // ROIDs can only prove equality: matching non-null ROIDs return Equal, while differing
            // or missing ROIDs fall through so the contents decide.
            if (compareOnROIDs && value1 is IPersistentDataObject && value2 is IPersistentDataObject)
            {
                string roid1 = ((IPersistentDataObject)value1).ROID;
                string roid2 = ((IPersistentDataObject)value2).ROID;
                if (roid1 != null && roid2 != null)
                {
                    // ROIDs are compared ordinally, so ROIDs differing only in case are not a
                    // match.
                    compareResult = Compare(roid1, roid2);
                    if (compareResult == CompareResult.Equal)
                    {
                        return compareResult;
                    }
                }
            }

            // NotAvailable tells callers a full content compare is still required;
            // Compare(IDataObject, IDataObject, bool) continues with counts and tags on this
            // result.
            return CompareResult.NotAvailable;
        }

        #endregion Array Compares

        /// <summary>
        /// For the given tags, compare the value contained in value1 with the value contained in value2
        /// </summary>
        public static CompareResult CompareObjectsOnTags(
            IDataObject value1,
            IDataObject value2,
            uint[] tags)
        {
            // Skips ShallowCompare, attribute counts and the tag-set check, comparing only the
            // listed tags in the given order; the callers in this class check both objects for
            // null first.
            return Compare(value1, value2, tags);
        }

        #region datastore gets

        /// <summary>
        /// For a given tag, compares the value contained in value1 with the value contained in value2
        /// The visualtype of a tag are used for the compare
        /// </summary>
        public static CompareResult Compare(IDataObjectReadAccess value1, IDataObjectReadAccess value2, uint tag, int pmsVr)
        {
            // NotAvailable marks codes the typed switch does not settle; those fall back to the
            // generic attribute-value compare after the switch.
            CompareResult compareResult = CompareResult.NotAvailable;
            switch (pmsVr)
            {
                // PVT_ZERO is for VR SQ and UN (not initialized)
                case VrZero:
                case VrByteArray:
                    // VrZero and VrByteArray tags are both read through GetByte.
                    compareResult = Compare(value1.GetByte(tag), value2.GetByte(tag));
                    break;
                case VrInt16:
                case VrInt16Array:
                    compareResult = Compare(value1.GetInt16(tag), value2.GetInt16(tag));
                    break;
                case VrUInt16:
                case VrUInt16Array:
                    compareResult = Compare(value1.GetUInt16(tag), value2.GetUInt16(tag));
                    break;
                case VrInt32:
                case VrInt32Array:
                    compareResult = Compare(value1.GetInt32(tag), value2.GetInt32(tag));
                    break;
                case VrUInt32:
                case VrUInt32Array:
                    compareResult = Compare(value1.GetUInt32(tag), value2.GetUInt32(tag));
                    break;
                case VrInt64:
                case VrInt64Array:
                    compareResult = Compare(value1.GetInt64(tag), value2.GetInt64(tag));
                    break;
                case VrSingle:
                case VrSingleArray:
                    compareResult = Compare(value1.GetSingle(tag), value2.GetSingle(tag));
                    break;
                case VrDouble:
                case VrDoubleArray:
                    compareResult = Compare(value1.GetDouble(tag), value2.GetDouble(tag));
                    break;
                case VrString:
                case VrStringArray:
                    // String-valued tags are looked up in the PIIM DICOM dictionary; only the
                    // DicomVrDate, DicomVrDateTime and DicomVrTime codes are compared as parsed
                    // date/time values, and all others ordinally.
                    int dicomVr = DAIDictionaryUtil.GetDICOMValueRepresentation(tag, DAIDictionaryUtil.PIIMDICOMDictionary);
                    string[] stringValue1 = value1.GetString(tag);
                    string[] stringValue2 = value2.GetString(tag);
                    switch (dicomVr)
                    {
                        case DicomVrDate:
                            // Date strings are parsed before ordering, falling back to ordinal
                            // text compare per element when parsing fails.
                            compareResult = CompareDate(stringValue1, stringValue2);
                            break;
                        case DicomVrDateTime:
                            compareResult = CompareDateTime(stringValue1, stringValue2);
                            break;
                        case DicomVrTime:
                            compareResult = CompareTime(stringValue1, stringValue2);
                            break;
                        default:
                            // Any other DICOM VR uses the ordinal string-array compare.
                            compareResult = Compare(stringValue1, stringValue2);
                            break;
                    }

                    break;
                case VrDataRoid:
                case VrDataRoidArray:
                    // ROID values are compared through whichever overload matches the getter's
                    // return type.
                    compareResult = Compare(value1.GetDataROID(tag), value2.GetDataROID(tag));
                    break;
                case VrDataObject:
                case VrDataObjectArray:
                    compareResult = Compare(value1.GetDataObject(tag), value2.GetDataObject(tag));
                    break;
                // VrDateTime has no typed getter here, so it always takes the attribute-value
                // fallback below.
                case VrDateTime:
                    compareResult = CompareResult.NotAvailable;
                    break;
                default:
                    compareResult = CompareResult.NotAvailable;
                    break;
            }
            if (compareResult != CompareResult.NotAvailable)
            {
                return compareResult;
            }

            // Fallback reads both values through DataObjectToolkit, which requires both
            // read-access objects to also be IDataObject, or the cast throws.
            IDataAttributeValue p1 = DataObjectToolkit.GetAttributeValue((IDataObject)value1, tag);
            IDataAttributeValue p2 = DataObjectToolkit.GetAttributeValue((IDataObject)value2, tag);
            // A missing first value is Less than a present one and Equal to a missing one;
            // otherwise the value's own Compare decides.
            if (p1 == null)
            {
                return p2 != null
                           ? CompareResult.Less
                           : CompareResult.Equal;
            }

            return p1.Compare(p2);
        }

        #endregion datastore gets

        #region array compare special cases

        /// <summary>
        /// Compares 2 string arrays containing date values
        /// </summary>
        /// <param name="value1">date string array 1</param>
        /// <param name="value2">date string array 2</param>
        /// <returns>compare result of the 2 date string arrays</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult CompareDate(string[] value1, string[] value2)
        {
            // Same null, prefix and length rules as the other array overloads; each element goes
            // through the date-string parser.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                // A failed parse on either element falls back to ordinal compare for that pair
                // only, so one array can mix parsed and textual results.
                CompareResult compareResult = CompareDate(value1[idx], value2[idx]);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }
            if (value1.Length < value2.Length)
            {
                return CompareResult.Less;
            }
            else if (value1.Length > value2.Length)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }

        /// <summary>
        /// Compares 2 string arrays containing datetime values
        /// </summary>
        /// <param name="value1">datetime string array 1</param>
        /// <param name="value2">datetime string array 2</param>
        /// <returns>compare result of the 2 datetime string arrays</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult CompareDateTime(string[] value1, string[] value2)
        {
            // Same null, prefix and length rules as the other array overloads; elements use the
            // combined date-time parser.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                // Element order follows the parsed instants, with an ordinal fallback per element
                // when parsing fails.
                CompareResult compareResult = CompareDateTime(value1[idx], value2[idx]);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }
            if (value1.Length < value2.Length)
            {
                return CompareResult.Less;
            }
            else if (value1.Length > value2.Length)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }

        /// <summary>
        /// Compares 2 string arrays containing time values
        /// </summary>
        /// <param name="value1">time string array 1</param>
        /// <param name="value2">time string array 2</param>
        /// <returns>compare result of the 2 time string arrays</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult CompareTime(string[] value1, string[] value2)
        {
            // Same null, prefix and length rules as the other array overloads; elements use the
            // time-only parser.
            if (value1 == value2)
            {
                return CompareResult.Equal;
            }
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            int length = value1.Length;
            if (length > value2.Length)
            {
                length = value2.Length;
            }

            for (int idx = 0; idx < length; ++idx)
            {
                // Element order follows the parsed times, with an ordinal fallback per element
                // when parsing fails.
                CompareResult compareResult = CompareTime(value1[idx], value2[idx]);
                if (compareResult != CompareResult.Equal)
                {
                    return compareResult;
                }
            }
            if (value1.Length < value2.Length)
            {
                return CompareResult.Less;
            }
            else if (value1.Length > value2.Length)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }

        #endregion array compare special cases

        #region single value compare special cases

        /// <summary>
        /// Compares 2 date strings
        /// </summary>
        /// <param name="value1">date string 1</param>
        /// <param name="value2">date string 2</param>
        /// <returns>compare result of the 2 date string</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult CompareDate(string value1, string value2)
        {
            // Only the one-null cases are settled up front; two nulls continue into the parse.
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            try
            {
                // The date string goes in as the date argument with a null time, and the order
                // follows the parsed DateTime rather than the text.
                DateTime d1 = DateTimeUtil.DateAndTimeStringToDateTime(value1, null);
                DateTime d2 = DateTimeUtil.DateAndTimeStringToDateTime(value2, null);
                int compareResult = d1.CompareTo(d2);
                // NotAvailable is only an initial value; one of the three branches below always
                // replaces it.
                CompareResult result = CompareResult.NotAvailable;
                if (compareResult < 0)
                {
                    result = CompareResult.Less;
                }
                else if (compareResult > 0)
                {
                    result = CompareResult.Greater;
                }
                else
                {
                    result = CompareResult.Equal;
                }
                return result;
            }
            catch
            {
                // Any parse failure on either side falls back to ordinal compare of the raw
                // strings; if two nulls make the parse throw, that fallback yields Equal.
                return Compare(value1, value2);
            }
        }

        /// <summary>
        /// Compares 2 date time strings
        /// </summary>
        /// <param name="value1">date time string 1</param>
        /// <param name="value2">date time string 2</param>
        /// <returns>compare result of the 2 date time strings</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult CompareDateTime(string value1, string value2)
        {
            // Only the one-null cases are decided up front; two nulls reach the parse.
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            try
            {
                // Both strings go through the single-string date-time parser, so the date and time
                // parts together decide the order.
                DateTime d1 = DateTimeUtil.DateTimeStringToDateTime(value1);
                DateTime d2 = DateTimeUtil.DateTimeStringToDateTime(value2);
                int compareResult = d1.CompareTo(d2);
                CompareResult result = CompareResult.NotAvailable;
                if (compareResult < 0)
                {
                    result = CompareResult.Less;
                }
                else if (compareResult > 0)
                {
                    result = CompareResult.Greater;
                }
                else
                {
                    result = CompareResult.Equal;
                }
                return result;
            }
            catch
            {
                // Parse failure falls back to ordinal text compare, as in CompareDate.
                return Compare(value1, value2);
            }
        }

        /// <summary>
        /// Compares 2 time strings
        /// </summary>
        /// <param name="value1">time string 1</param>
        /// <param name="value2">time string 2</param>
        /// <returns>compare result of the 2 time strings</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult CompareTime(string value1, string value2)
        {
            // Only the one-null cases are decided up front; two nulls reach the parse.
            if (value1 == null && value2 != null)
            {
                return CompareResult.Less;
            }
            if (value2 == null && value1 != null)
            {
                return CompareResult.Greater;
            }

            try
            {
                // The time string goes in as the time argument with a null date, the mirror image
                // of CompareDate.
                DateTime d1 = DateTimeUtil.DateAndTimeStringToDateTime(null, value1);
                DateTime d2 = DateTimeUtil.DateAndTimeStringToDateTime(null, value2);
                int compareResult = d1.CompareTo(d2);
                CompareResult result = CompareResult.NotAvailable;
                if (compareResult < 0)
                {
                    result = CompareResult.Less;
                }
                else if (compareResult > 0)
                {
                    result = CompareResult.Greater;
                }
                else
                {
                    result = CompareResult.Equal;
                }
                return result;
            }
            catch
            {
                // Parse failure falls back to ordinal text compare, as in CompareDate.
                return Compare(value1, value2);
            }
        }

        #endregion single value compare special cases

        /// <summary>
        /// Compares 2 DateTimes
        /// </summary>
        /// <param name="value1">DateTime 1</param>
        /// <param name="value2">DateTime 2</param>
        /// <returns>compare result of the 2 DateTimes</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static CompareResult Compare(DateTime value1, DateTime value2)
        {
            // DateTime.CompareTo orders by ticks and ignores Kind, so equal ticks with different
            // Kind give Equal.
            int compareResult = value1.CompareTo(value2);
            if (compareResult < 0)
            {
                return CompareResult.Less;
            }
            else if (compareResult > 0)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }

        #region structure compare special cases

        /// <summary>
        /// Compare 2 DataObjects on patientlevel
        /// </summary>
        /// <param name="patient1">DataObject 1</param>
        /// <param name="patient2">DataObject 2</param>
        /// <param name="tags">keyattributes</param>
        /// <returns>true if the dataobjects are identical on the given keyattributes else false</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static bool ComparePatients(IDataObject patient1, IDataObject patient2, uint[] tags)
        {
            bool retValue = false;
            // Null on either side, or a different Type, gives false rather than an ordering; with
            // matching Type only the listed key tags are compared.
            if (patient1 != null && patient2 != null && patient1.Type.Equals(patient2.Type))
            {
                CompareResult compareResult = CompareObjectsOnTags(patient1, patient2, tags);
                // Only an exact Equal over all key tags counts as the same patient.
                retValue = compareResult == CompareResult.Equal;
            }
            return retValue;
        }

        /// <summary>
        /// Compare 2 DataObjects on patientlevel
        /// </summary>
        /// <param name="patient1">DataObject 1</param>
        /// <param name="patient2">DataObject 2</param>
        /// <returns>true if the dataobjects are identical on the PatientKeyAttributes else false</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static bool ComparePatients(IDataObject patient1, IDataObject patient2)
        {
            bool retValue = false;
            // Same checks as the tag overload, using the fixed PIIM patient key attribute set.
            if (patient1 != null && patient2 != null && patient1.Type.Equals(patient2.Type))
            {
                CompareResult compareResult = CompareObjectsOnTags(patient1, patient2, PIIMKeyAttributes.PatientKeyAttributeTags);
                retValue = compareResult == CompareResult.Equal;
            }
            return retValue;
        }

        /// <summary>
        /// Compare 2 DataObjects on studylevel
        /// </summary>
        /// <param name="study1">DataObject 1</param>
        /// <param name="study2">DataObject 2</param>
        /// <returns>true if the dataobjects are identical on the StudyKeyAttributes else false</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static bool CompareStudies(IDataObject study1, IDataObject study2)
        {
            bool retValue = false;
            // Matching Type is required, then only the PIIM study key attributes are compared.
            if (study1 != null && study2 != null && study1.Type.Equals(study2.Type))
            {
                CompareResult compareResult = CompareObjectsOnTags(study1, study2, PIIMKeyAttributes.StudyKeyAttributeTags);
                retValue = compareResult == CompareResult.Equal;
            }
            return retValue;
        }

        /// <summary>
        /// Compare 2 DataObjects on examinationlevel
        /// </summary>
        /// <param name="examination1">DataObject 1</param>
        /// <param name="examination2">DataObject 2</param>
        /// <returns>true if the dataobjects are identical on the ExaminationKeyAttributes else false</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static bool CompareExaminations(IDataObject examination1, IDataObject examination2)
        {
            bool retValue = false;
            // Matching Type is required, then only the PIIM examination key attributes are
            // compared.
            if (examination1 != null && examination2 != null && examination1.Type.Equals(examination2.Type))
            {
                CompareResult compareResult = CompareObjectsOnTags(examination1, examination2, PIIMKeyAttributes.ExaminationKeyAttributeTags);
                retValue = compareResult == CompareResult.Equal;
            }
            return retValue;
        }

        /// <summary>
        /// Compare 2 DataObjects on serieslevel
        /// </summary>
        /// <param name="series1">DataObject 1</param>
        /// <param name="series2">DataObject 2</param>
        /// <returns>true if the dataobjects are identical on the SeriesKeyAttributes else false</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static bool CompareSeries(IDataObject series1, IDataObject series2)
        {
            bool retValue = false;
            // Unlike the patient, study and examination checks, Type is not compared before the
            // key tags; only nulls are rejected.
            if (series1 != null && series2 != null)
            {
                CompareResult compareResult = CompareObjectsOnTags(series1, series2, PIIMKeyAttributes.SeriesKeyAttributeTags);
                retValue = compareResult == CompareResult.Equal;
            }
            return retValue;
        }

        #endregion structure compare special cases

        /// <summary>
        /// Compares the contents of a IList
        /// The comparisen doesn't take places keeping into account. Just the value are compared.
        /// </summary>
        /// <param name="source">the source array</param>
        /// <param name="target">the target array</param>
        /// <returns>true if the content of the arrays are the same else false</returns>
        /// <CreateDate>17-10-2006</CreateDate>
        /// <Status>Completed</Status>
        public static bool EqualContents(IList source, IList target)
        {
            // Starts true, so two null lists are reported as equal.
            bool compareResult = true;
            if (source == null && target != null)
            {
                compareResult = false;
            }
            else if (source != null && target == null)
            {
                compareResult = false;
            }
            else if (source != null && target != null)
            {
                // Lists of different length are never equal, whatever they contain.
                if (source.Count != target.Count)
                {
                    compareResult = false;
                }
                else
                {
                    // Membership is tested with target.Contains, so order is ignored and
                    // duplicates are not counted: [a, a, b] against [a, b, b] has equal counts and
                    // every source item present, so it returns true.
                    for (int idx = 0; idx < source.Count; idx++)
                    {
                        object obj = source[idx];
                        if (!target.Contains(obj))
                        {
                            compareResult = false;
                            // The first source item missing from target decides the result, so the
                            // scan stops there.
                            break;
                        }
                    }
                }
            }
            return compareResult;
        }

        /// <summary>
        /// method remove the trailing suffixes of all groups of a person name value
        /// </summary>
        public static string RemoveTrailingSuffixesFromAllGroups(string valueOne)
        {
            // Null and empty input are returned unchanged.
            if (string.IsNullOrEmpty(valueOne))
            {
                return valueOne;
            }

            // Only the whole value is trimmed before splitting; whitespace inside a group stays
            // and affects the later name compare.
            valueOne = valueOne.Trim();
            StringBuilder result = new StringBuilder(valueOne.Length);

            string[] groups;
            // Groups are separated by '='; a value with no '=' is handled as a single group.
            if (valueOne.IndexOf('=') >= 0)
            {
                groups = valueOne.Split(equal);
            }
            else
            {
                groups = new[]{valueOne};
            }

            int i;
            for (int loop = 0; loop < groups.Length; loop++)
            {
                // Empty groups append nothing but still receive their separator, which keeps
                // interior empty groups: "A==B" stays "A==B".
                if (groups[loop].Length > 0)
                {
                    result.Append(groups[loop]);

                    // Trailing '^' is stripped only from the end of what was just appended; the
                    // previous group's '=' stops the loop, so earlier groups are never touched.
                    i = result.Length - 1;

                    for (; i >= 0 && result[i] == '^'; i--)
                    {
                        result.Remove(i, 1);
                    }
                }
                // Every group, empty or not, is followed by '=', so the separators stay in their
                // original positions.
                result.Append("=");
            }
            // Removing all trailing '=' drops the final separator along with any empty trailing
            // groups; "Doe^John^^=^^" builds "Doe^John=", then "Doe^John==", and returns
            // "Doe^John".
            i = result.Length - 1;

            for (; i >= 0 && result[i] == '='; i--)
            {
                result.Remove(i, 1);
            }

            return result.ToString();
        }

        #region Private variables

        /// <summary>
        /// Separator set passed to Split when breaking a person name into groups.
        /// </summary>
        private static readonly char[] equal = new[] { '=' };

        // stored value representation kinds
        private const int VrZero = 0;
        /// <summary>
        /// These codes must match the stored VR codes returned by
        /// AttributeInfoUtil.GetStoredVRInformation, because both the tag bucketing and the typed
        /// read-access switch branch directly on them.
        /// </summary>
        private const int VrInt16 = 1;
        private const int VrInt16Array = 2;
        private const int VrUInt16 = 3;
        private const int VrUInt16Array = 4;
        private const int VrInt32 = 5;
        private const int VrInt32Array = 6;
        private const int VrUInt32 = 7;
        private const int VrUInt32Array = 8;
        private const int VrInt64 = 9;
        private const int VrInt64Array = 10;
        private const int VrSingle = 11;
        private const int VrSingleArray = 12;
        private const int VrDouble = 13;
        private const int VrDoubleArray = 14;
        private const int VrString = 15;
        private const int VrStringArray = 16;
        private const int VrDataRoid = 17;
        private const int VrDataRoidArray = 18;
        private const int VrDataObject = 19;
        private const int VrDataObjectArray = 20;
        private const int VrDateTime = 21;
        private const int VrByteArray = 22;

        // DICOM value representations with special compare handling
        private const int DicomVrDate = 4;
        /// <summary>
        /// Matched against DAIDictionaryUtil.GetDICOMValueRepresentation results; only these three
        /// codes send string values to the date, date-time and time parsers.
        /// </summary>
        private const int DicomVrDateTime = 6;
        private const int DicomVrTime = 20;

        #endregion
    }
}
