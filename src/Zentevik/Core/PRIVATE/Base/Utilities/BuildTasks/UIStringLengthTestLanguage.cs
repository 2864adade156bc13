/*
 * Writes a .resx resource file in which each string identifier maps either to its source text or
 * to the visually widest of its source and translated texts, wrapped in a marker character.
 * Execute first loads the main data file, the display type definitions and every translated
 * language file into one XmlDataContainer. It stops with an error on the first file that fails to
 * load. It then walks the data elements, gathers the matching translations, and picks the value to
 * write from each element's safety, security and display type settings. GetLongestString compares
 * pixel widths, and IsAutoSize checks the element against the loaded display types.
 */
using System;
using System.Resources;
using System.Collections.Generic;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System.Windows.Forms;
using System.Drawing;


namespace Zentevik.EvvaVex.Private.Base.Utilities.BuildTasks
{
    public class UIStringLengthTestLanguage : Task
    {
        ITaskItem[] inputLanguages;
        string outputLanguageFile;
        string inputMainXml;
        string displayTypesXml;

        // Setting up the main xml data
        private XmlDataContainer xmlDataContainer = new XmlDataContainer();

        // The main xml file with tooltips etc
        [Required]
        public string InputMainXml
        {
            set
            {
                this.inputMainXml = value;
            }
        }

        // The display types xml file
        [Required]
        public string DisplayTypesXml
        {
            set
            {
                this.displayTypesXml = value;
            }
        }

         // Array of xliff files
        [Required]
        public ITaskItem[] InputLanguages
        {
            set 
            {
                inputLanguages = value;
            }
        }

        // Output resource file.
        [Required]
        public string OutputLanguageFile
        {
            set
            {
                outputLanguageFile = value;
            }
        }

        /// <summary>
        /// The three loads must run before the loop below, because the loop reads only what the
        /// container holds. Each language file appends one entry, so the order of InputLanguages
        /// sets the order in which translations are gathered.
        /// </summary>
        public override bool Execute()
        {
            // Read Data elements file (e.g. tooltips, context menu etc)
            if (!this.xmlDataContainer.ReadDataElementsFromFileIntoList(this.inputMainXml))
            {
                Log.LogError("Failed to load main XML file \"{0}\"", this.inputMainXml);
                return false;
            }

            // Read display type file
            if (!this.xmlDataContainer.ReadDisplayTypesFromFileIntoList(this.displayTypesXml))
            {
                Log.LogError("Failed to load display types XML file \"{0}\"", this.displayTypesXml);
                return false;
            }

            foreach (ITaskItem item in inputLanguages)
            {
                string nextLanguage = item.ItemSpec;

                if (!this.xmlDataContainer.ReadTranslatedLanguagesFromFileIntoList(nextLanguage))
                {
                    Log.LogError("Failed to load translated language file \"{0}\"", nextLanguage);
                    return false;
                }
            }

            ResXResourceWriter resourceWriter = new ResXResourceWriter(this.outputLanguageFile);

            // Go through each data element to modify the data element

            for(int i=0; i<this.xmlDataContainer.DataElementsCount; i++)
            {
                // Get each xml value (e.g. string identifier etc)
                string ident = this.xmlDataContainer.DataElement(i).Ident;
                string sourceValue = this.xmlDataContainer.DataElement(i).Value;
                string safety = this.xmlDataContainer.DataElement(i).Safety;
                string security = this.xmlDataContainer.DataElement(i).Security;
                List<string> DisplayTypes = this.xmlDataContainer.DataElement(i).DisplayTypes;

                //  To create 'X' for string longer than 'X' length, build a list of strings (which is merged into one)
                List<string> stringList = new List<string>();

                stringList.Add(this.xmlDataContainer.DataElement(i).Value);

                for (int j = 0; j < xmlDataContainer.TranslatedLanguagesCount; j++)
                {
                    // Ident, SourceValue and TargetValue of a language are parallel lists, so the
                    // position of the first identical ident selects its translation. A language
                    // without the ident yields -1 and adds nothing to stringList.
                    int index = xmlDataContainer.TranslatedLanguage(j).Ident.IndexOf(ident);

                    if(index >=0)
                    {
                        stringList.Add(xmlDataContainer.TranslatedLanguage(j).TargetValue[index]);
                    }
                }

                string resourceValue;
                // The branches are tried in this order and only the first match applies. Any
                // safety value other than the exact string "false" gives ¦ markers, then security
                // gives | markers, then a display type that is not auto-sized gives ~ markers. For
                // example, an element with safety "false" and security "true" becomes |widest
                // text|.
                if (safety != "false")
                {
                    resourceValue = "¦" + GetLongestString(stringList) + "¦";
                }
                else if (security != "false")
                {
                    resourceValue = "|" + GetLongestString(stringList) + "|";
                }
                else if (!IsAutoSize(DisplayTypes))
                {
                    resourceValue = "~" + GetLongestString(stringList) + "~";
                }
                else
                {
                    resourceValue = sourceValue;
                }

                resourceWriter.AddResource(ident, resourceValue);
            }
            resourceWriter.Close();
            resourceWriter.Dispose();

            return true;
        }

        // Method to get the longest string
        private static string GetLongestString(List<string> stringList)
        {
            // Widths are measured in pixels for Arial 11 bold. A later string replaces the current
            // one only when it is strictly wider, so on a tie the earlier entry is kept, and the
            // source text comes first. With widths 40, 55 and 55 the second string is returned,
            // and an empty list returns "".
            Font textFont = new Font("Arial", 11, FontStyle.Bold);
            int longestWidth = 0;

            string longestString = "";
            int StringWidth = 0;

            for (int i = 0; i < stringList.Count; i++)
            {
                StringWidth = TextRenderer.MeasureText(stringList[i], textFont).Width;
                if (StringWidth > longestWidth)
                {
                    longestWidth = StringWidth;
                    longestString = stringList[i];
                }
            }
            return longestString;
        }

        private bool IsAutoSize(List<string> displayTypes)
        {
            // The result starts true and turns false only when one of the element's display type
            // names matches a loaded display type whose Type is not Menu, Action or Tooltip. Names
            // with no match are ignored, and an empty list stays true, so such elements keep their
            // plain source text.
            Boolean fixedDisplayType = true;

            for (int i = 0; i < displayTypes.Count; i++)
            {
                for (int j = 0; j < xmlDataContainer.DisplayTypesCount; j++)
                {
                    if (xmlDataContainer.DisplayType(j).Name == displayTypes[i])
                    {
                        switch (xmlDataContainer.DisplayType(j).Type)
                        {
                            case "Menu":
                                break;
                            case "Action":
                                break;
                            case "Tooltip":
                                break;
                            default:
                                fixedDisplayType = false;
                                break;
                        }
                    }
                }
            }

            return fixedDisplayType;
        }
    }
}
