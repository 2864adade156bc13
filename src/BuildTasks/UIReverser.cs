using System;
using System.Resources;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.BuildTasks
{
    /// <summary>
    /// This task generates a resource file named ReversedTextsFile where the values have been replaced by their
    /// "reverse" values, given the content of the resource file OriginalTextsFile.
    /// </summary>
    public class UIReverser : Task
    {
        private string originalTextsFile;
        private string reversedTextsFile;

        /// <summary>
        /// Required argument, the original resource
        /// </summary>
        [Required]
        public string OriginalTextsFile
        {
            get { return originalTextsFile; }
            set { originalTextsFile = value; }
        }

        /// <summary>
        /// Required argument, the reversed resource file to emit
        /// </summary>
        [Required]
        public string ReversedTextsFile
        {
            get { return reversedTextsFile; }
            set { reversedTextsFile = value; }
        }

        /// <summary>
        /// The method that gets called in specs. cs-MSBuild task
        /// </summary>
        /// <returns>
        /// </returns>
        public override bool Execute()
        {
            var reader = new ResXResourceReader(OriginalTextsFile);
            var writer = new ResXResourceWriter(ReversedTextsFile);

            // Only "string." and "tooltip." keys are written, so every other entry is missing from
            // the reversed file rather than copied.
            foreach (System.Collections.DictionaryEntry d in reader)
            {
                string key = d.Key.ToString();

                // We are only interested in strings with a very specific structure
                if (key.StartsWith("string.") || key.StartsWith("tooltip."))
                {
                    string value = d.Value.ToString();
                    // Punctuation entries are passed through unchanged by Reverse.
                    bool punctuation = key.StartsWith("string.general.punctuation.");
                    // Reverse and sanitize the text value
                    writer.AddResource(key, Reverse(value, punctuation));
                }
            }
            reader.Close();
            writer.Close();
            writer.Dispose();

            return true;
        }

        private static string Reverse(string original, bool punctuation)
        {
            // Make sure the method returns an empty string if the original string is null or missing
            string reverse = string.Empty; 

            // Null or empty values come out as an empty string.
            if (!string.IsNullOrEmpty(original))
            {
                // For none visible text, we copy the original text
                if (punctuation ||
                    original.StartsWith("string.") || original.StartsWith("tooltip.") || original.StartsWith("icon.") || original.StartsWith("asset"))
                {
                    reverse = original;
                }
                // For files selection patterns, only the description is reversed, the filter is kept
                else if (original.Equals("All Files (*.*)|*.*"))
                {
                    reverse = "seliF llA (*.*)|*.*";
                }
                else if (original.Equals("All Files (*)|*"))
                {
                    reverse = "seliF llA (*)|*";
                }
                else if (original.Equals("DICOMDIR|DICOMDIR"))
                {
                    reverse = "RIDMOCID|DICOMDIR";
                }
                else if (original.Equals("DICOM Files (*.dcm)|*.dcm"))
                {
                    reverse = "seliF MOCID (*.dcm)|*.dcm";
                }
                else
                {
                    // Every '&' is dropped before reversing, so "&Open" becomes "nepO".
                    string sanitized = original.Replace("&", "");

                    reverse = SimpleReverse(sanitized);

                    // The check compares against the sanitized text: "level" gives
                    // "level.palindrome", and a value of just "&" becomes "" and so gives
                    // ".palindrome".
                    if (sanitized.Equals(reverse))
                    {
                        // We remember the palindromes
                        reverse = reverse + ".palindrome";
                    }
                }
            }

            return reverse;
        }

        /// <summary>
        /// A unit starting at index i of length n lands at length - i - n with its own order kept,
        /// so only the order of units is reversed. Example: "a{X}b" gives "b{X}a".
        /// </summary>
        private static string SimpleReverse(string original)
        {
            int length = original.Length;
            char[] reverse = new char[length];

            int index = 0;

            while (index < length)
            {
                // Set the exit value of the loops below
                var offset = 0;

                // Newlines are treated as one char
                if (index < length - 1 && original[index] == '\r' && original[index + 1] == '\n')
                {
                    // "\r\n" keeps its order instead of becoming "\n\r".
                    reverse[length - index - 2] = original[index];
                    reverse[length - index - 1] = original[index + 1];
                    offset = 2;
                }

                // Python / Ruby style substitution variables {A..Z} are treated as one character because of their spell out pronunciation
                if (offset == 0 && index < length - 2 && original[index] == '{')
                {
                    var pos = index + 1;

                    var found = false;
                    // Look for a closing brace
                    for (; pos < length && !found; found = original[pos] == '}', pos++)
                    {
                    }

                    // Only for substitution variables  (i.e. MPlan {Exam:Protocol}/Diagnostic Viewing)
                    if (found)
                    {
                        // Includes both braces. In "a{X}b", index is 1 and pos is 4, so the length
                        // is 3 and "{X}" fills positions 1 to 3.
                        var substLength = (pos - index);
                        for (var subspos = substLength; subspos > 0; --subspos)
                        {
                            reverse[length - index - subspos] = original[index + (substLength - subspos)];
                        }

                        offset = substLength;
                    }
                }

                // Any other character is mirrored on its own.
                if (offset == 0)
                {
                    reverse[length - index - 1] = original[index];
                    offset = 1;
                }

                index += offset;
            }

            return new string(reverse);
        }
    }
}
