using System;
using System.Globalization;
using System.Text;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities
{   
    /// <summary>
    /// Shadows System.Convert for code in this namespace, so any use of the framework class here
    /// must be fully qualified.
    /// </summary>
    public static class Convert
    {
        ///<summary>
        /// Writes a byte at the end of a StringBuilder, formatted in Hex or as byte
        ///</summary>
        ///<param name="b">byte to add to the string</param>
        ///<param name="useHexNumbers">whether byte should be appended hexadecimally</param>
        ///<param name="appendTo">a StringBuilder to append to</param>
        public static void ByteToString(byte b, bool useHexNumbers, StringBuilder appendTo)
        {
            if (useHexNumbers)
            {
                //we have 2 digits 1byte * 8bit/byte * 0.3010 digits/bit;
                appendTo.Append("0x");

                // Splits the byte into two nibbles, so output is always two digits: 0xAB gives
                // high 10 and low 11, i.e. "0xAB", and 0 gives "0x00".
                int high = (b >> 4) & 15;
                int low = (b >> 0) & 15;

                if (high < 10)
                {
                    appendTo.Append((char)(high + '0'));
                }
                else
                {
                    appendTo.Append((char)(high - 10 + 'A'));
                }

                if (low < 10)
                {
                    appendTo.Append((char)(low + '0'));
                }
                else
                {
                    appendTo.Append((char)(low - 10 + 'A'));
                }
            }
            else
            {
                // The decimal form is followed by a space; the hex form is not.
                appendTo.Append(b);
                appendTo.Append(" ");
            }      
        }

        ///<summary>
        /// Converts value to hexa-decimal string format representation.
        ///</summary>
        ///<param name="value">Int value</param>
        ///<param name="minimalLength"></param>
        ///<param name="useOx"> If true, appends 0x at the start of returned string</param>
        ///<returns></returns>
        public static string ToHexString(int value, int minimalLength, bool useOx)
        {
            // Pre-fills minimalLength zeros and overwrites them from the right; digits beyond that
            // are inserted right after the prefix. Example: 255, length 1, with 0x: "0x0", then
            // "0xF", then "0xFF".
            StringBuilder sb = new StringBuilder(minimalLength+(useOx?2:0));
            if (useOx)
            {
                sb.Append("0x");
            }
            int count;
            for (count = 0; count < minimalLength; count++)
            {
                sb.Append('0');
            }

            // The unsigned shift lets the loop end for negative values, which print as two's
            // complement: -1 gives "FFFFFFFF".
            uint val = (uint)value;

            int index2 = sb.Length - 1;
            int index3 = useOx?2:0;
            // The do-while emits at least one digit, so 0 with minimalLength 0 gives "0".
            do
            {
                char rst = Tag.CharacterForDigit(val & 15, 16);
                if (index2 >= index3)
                {
                    sb[index2] = rst;
                    index2--;
                }
                else
                {
                    sb.Insert(index3, rst);
                }

                val >>= 4;
            }
            while (val != 0);

            return sb.ToString();
        }

        /// <summary>
        /// Only one leading '+' is removed, and only after trimming; a null argument throws at
        /// Trim.
        /// </summary>
        private static string StripString(string sourceString)
        {
            // Remove leading white space
            sourceString = sourceString.Trim();

            if (sourceString.IndexOf("+") == 0)
            {
                // Strip off any optional leading sign
                sourceString = sourceString.Substring(1);
            }

            return sourceString;
        }

        ///<summary>
        /// Converts string containing double value to double value
        ///</summary>
        ///<param name="stringToConvert"> Sring containing double value</param>
        ///<returns>double value</returns>
        public static double StringToDouble(string stringToConvert)
        {
            stringToConvert = StripString(stringToConvert);

            // Invariant culture makes '.' the decimal separator whatever the machine locale.
            return Double.Parse(stringToConvert, CultureInfo.InvariantCulture);
        }


        ///<summary>
        /// Converts string containing integer value to integer value
        ///</summary>
        ///<param name="stringToConvert"> Sring containing integer value</param>
        ///<returns>integer value</returns>
        public static int StringToInt(string stringToConvert)
        {
            stringToConvert = StripString(stringToConvert);

            return Int32.Parse(stringToConvert, CultureInfo.InvariantCulture);
        }

        ///<summary>
        /// Converts string containing integer value to integer value
        ///</summary>
        ///<param name="stringToConvert"> Sring containing integer value</param>
        ///<returns>integer value</returns>
        public static long StringToLong(string stringToConvert)
        {
            stringToConvert = StripString(stringToConvert);

            return long.Parse(stringToConvert, CultureInfo.InvariantCulture);
        }

        ///<summary>
        /// Converts a string containing a double value into an integer. Typically needed for XPath parser functions (that unfortunately always return doubles), 
        /// but are more naturally passed into functions as integers.
        ///</summary>
        ///<param name="stringOfDouble">a string containing a double value</param>
        ///<returns>int containing the value of the double. If the double was not integral, exception is throw</returns>
        public static Int32 StringOfDoubleToInt(string stringOfDouble)
        {
            stringOfDouble = StripString(stringOfDouble);

            Double valueInDouble = Double.Parse(stringOfDouble, CultureInfo.InvariantCulture);
            // The cast truncates toward zero, and the comparison then rejects any fraction: "3.0"
            // gives 3, while "3.5" and "NaN" throw FailException.
            Int32 result = (Int32)valueInDouble;

            if (valueInDouble != result)
            {
                throw new FailException(stringOfDouble + " is not integral");
            }

            return result;
        }
    }
}
