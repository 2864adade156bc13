// Stand-in for the platform's text manager (broker alias "TextManager"): only the members this library calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace Zentevik.EvvaVex.Public.Interfaces.Viewing.ResourceManager
{
    /// <summary>
    /// Looks texts up by key in the text table <c>Texts.txt</c> embedded in this assembly
    /// (lines <c>key=text</c>; empty lines and lines starting with <c>//</c> are skipped).
    /// A key the table lacks is returned as its own text.</summary>
    public sealed class TextManager : Zentevik.EvvaVex.Public.Interfaces.Miscellaneous.ITextManager
    {
        /// <summary>Manifest name of the text table.</summary>
        private const string TextTable = "Texts.txt";

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>Reads the text table.</summary>
        public TextManager()
        {
            using (Stream stream = typeof(TextManager).Assembly.GetManifestResourceStream(TextTable))
            {
                if (stream == null)
                {
                    return;
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int equal = line.IndexOf('=');
                        if (equal > 0 && !line.StartsWith("//"))
                        {
                            texts[line.Substring(0, equal).Trim()] = line.Substring(equal + 1).Trim();
                        }
                    }
                }
            }
        }

        /// <summary>The text of a key; the key itself when the table has no text for it.</summary>
        public string GetText(string key)
        {
            string text;
            return key != null && texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
