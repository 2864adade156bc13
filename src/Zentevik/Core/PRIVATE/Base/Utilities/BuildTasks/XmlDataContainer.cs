using System;
using System.Collections.Generic;
using System.Xml;

namespace Zentevik.EvvaVex.Private.Base.Utilities.BuildTasks
{
    class XmlDataContainer
    {
        // Private list
        private List<XmlData.DataElement> dataElementsList;
        private List<XmlData.DisplayTypeElement> displayTypesList;
        private List<XmlData.FontContextElement> fontContextsList;
        private List<XmlData.TranslatedLanguage> translatedLanguagesList;

        // AccessData Element
        public XmlData.DataElement DataElement(int item)
        {
            return this.dataElementsList[item];
        }

        // Accessor DisplayType Element
        public XmlData.DisplayTypeElement DisplayType(int item)
        {
            return this.displayTypesList[item];
        }

        // Accessor FontContext Element
        public XmlData.FontContextElement FontContext(int item)
        {
            return this.fontContextsList[item];
        }

        // Accessor TranslatedLanguage Element
        public XmlData.TranslatedLanguage TranslatedLanguage(int item)
        {
            return this.translatedLanguagesList[item];
        }

        // Accessor for retrieving number of elements
        public Int32 DataElementsCount
        {
            get
            {
                return this.dataElementsList.Count;
            }
        }

        // Accessor for retrieving number of elements
        public Int32 DisplayTypesCount
        {
            get
            {
                return this.displayTypesList.Count;
            }
        }

        // Accessor for retrieving number of elements
        public Int32 FontContextsCount
        {
            get
            {
                return this.fontContextsList.Count;
            }
        }

        // Accessor for retrieving number of elements
        public Int32 TranslatedLanguagesCount
        {
            get
            {
                return this.translatedLanguagesList.Count;
            }
        }

        // Default Constructor
        public XmlDataContainer()
        {
            this.dataElementsList = new List<XmlData.DataElement>();
            this.displayTypesList = new List<XmlData.DisplayTypeElement>();
            this.fontContextsList = new List<XmlData.FontContextElement>();
            this.translatedLanguagesList = new List<XmlData.TranslatedLanguage>();
        }

        // Clears all lists 
        public void ClearAllLists()
        {
            this.dataElementsList.Clear();
            this.displayTypesList.Clear();
            this.fontContextsList.Clear();
            this.translatedLanguagesList.Clear();
        }

        // Read xml files into a list
        public bool ReadDataElementsFromFileIntoList(string xmlFile)
        {
            // instantiate XML Document
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            // The xml data we are retrieving
            XmlNodeList xmlNodeList;  // Holds our locations in the Xml document
            XmlData.DataElement xmlFileData; // Holds our xmlData for each element


            // Try loading XML File
            try
            {
                doc.Load(xmlFile);
            }
            catch (Exception)
            {
                return false;
            }

            //Select the Root
            xmlNodeList = doc.GetElementsByTagName("trans-unit");

            //Search nodes in the document
            foreach (XmlNode xmlNodes in xmlNodeList)
            {
                // instantiate a new xmlData element for each xml element
                xmlFileData = new XmlData.DataElement();

                //Get the ident attribute value
                xmlFileData.Ident = xmlNodes.Attributes["id"].Value;

                //Get the translatable attribute value of translate
                xmlFileData.Translatable = (xmlNodes.Attributes["translate"] == null || xmlNodes.Attributes["translate"].Value == "yes") ? "true" : "false";

                // retrieve the data from the subnodes
                foreach (XmlNode subnode in xmlNodes.ChildNodes)
                {
                    string strChildNodeName;

                    // Convert Child node inner text into string
                    strChildNodeName = subnode.InnerText;

                    // Match child node name with xml data element
                    switch (subnode.Name)
                    {
                        case "source":
                            {
                                xmlFileData.Value = strChildNodeName;
                                break;
                            }
                        case "note":
                            {
                                if (subnode.Attributes["from"] != null && subnode.Attributes["from"].Value == "Semantics")
                                {
                                    xmlFileData.Semantics = strChildNodeName;
                                }
                                break;
                            }
                        case "UiStringDefinition":
                            {
                                foreach (XmlNode subnodeNextLevel in subnode.ChildNodes)
                                {
                                    string UiStringDefinitionElement = subnodeNextLevel.InnerText;

                                    switch (subnodeNextLevel.Name)
                                    {
                                        case "safety":
                                            {
                                                xmlFileData.Safety = UiStringDefinitionElement;
                                                break;
                                            }
                                        case "security":
                                            {
                                                xmlFileData.Security = UiStringDefinitionElement;
                                                break;
                                            }
                                        case "displayType":
                                            {
                                                xmlFileData.DisplayTypes.Add(UiStringDefinitionElement);
                                                break;
                                            }
                                        case "component":
                                            {
                                                xmlFileData.Components.Add(UiStringDefinitionElement);
                                                break;
                                            }
                                        case "file":
                                            {
                                                xmlFileData.Files.Add(UiStringDefinitionElement);
                                                break;
                                            }
                                    }
                                }
                                break;
                            }
                    }
                }
                // Once complete with getting the data out of the elements add to list
                this.dataElementsList.Add(xmlFileData);
            }
            // Return true for success
            return true;
        }

        // Loads an xmlb file to get all the translated language values
        public bool ReadTranslatedLanguagesFromFileIntoList(string xliffFile)
        {
            // instantiate XML Document
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            // instantiate a new Translated Langauge element for each xml element
            XmlData.TranslatedLanguage translatedLanguage = new XmlData.TranslatedLanguage();

            // The xml data we are retrieving
            XmlNodeList xmlNodeList;  // Holds our locations in the Xml document

            // Try loading XML File
            try
            {
                doc.Load(xliffFile);
            }
            catch (Exception)
            {
                return false;
            }

            translatedLanguage.Language = (string)doc.CreateNavigator().Evaluate("string(//@target-language)");

            //Select the Root
            xmlNodeList = doc.GetElementsByTagName("trans-unit");

            foreach (XmlNode xmlNodes in xmlNodeList)
            {
                string strSourceValue = "";
                string strTargetValue = "";

                //Get the ident attribute value
                string strIdent = xmlNodes.Attributes["id"].Value;

                // retrieve the data from the subnodes
                foreach (XmlNode subnode in xmlNodes.ChildNodes)
                {

                    // Match child node name with xml data element
                    switch (subnode.Name)
                    {
                        case "source":
                            {
                                strSourceValue = subnode.InnerText;;
                                break;
                            }
                        case "target":
                            {
                                strTargetValue = subnode.InnerText; ;
                                break;
                            }
                    }
                }
                
                // For each ident element, the translated value
                translatedLanguage.Ident.Add(strIdent);
                translatedLanguage.SourceValue.Add(strSourceValue);
                translatedLanguage.TargetValue.Add(strTargetValue);
            }
            
            // Once complete with getting the data out of the elements add to list
            this.translatedLanguagesList.Add(translatedLanguage);

            // Return true for success
            return true;
        }

        // Read xml display type files into a list
        public bool ReadDisplayTypesFromFileIntoList(string xmlFile)
        {
            // instantiate XML Document
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            // The xml data we are retrieving
            XmlNodeList xmlNodeList;  // Holds our locations in the Xml document
            XmlData.DisplayTypeElement xmlFileData; // Holds our xmlData for each element


            // Try loading XML File
            try
            {
                doc.Load(xmlFile);
            }
            catch (Exception)
            {
                return false;
            }

            //Select the Root
            xmlNodeList = doc.GetElementsByTagName("DisplayType");

            //Search nodes in the document
            foreach (XmlNode xmlNodes in xmlNodeList)
            {
                // instantiate a new xmlData element for each xml element
                xmlFileData = new XmlData.DisplayTypeElement();

                // Treat attribute as if it was a child node
                xmlFileData.Name = xmlNodes.Attributes["Name"].Value;

                // retrieve the data from the subnodes
                foreach (XmlNode subnode in xmlNodes.ChildNodes)
                {
                   string strChildNodeName;

                    // Convert Child node inner text into string
                    strChildNodeName = subnode.InnerText;

                    // Match child node name with xml data element
                    switch (subnode.Name)
                    {
                        case "Type":
                            {
                                xmlFileData.Type = strChildNodeName;
                                break;
                            }
                        case "ScalableUnit":
                            {
                                xmlFileData.ScalableUnit = strChildNodeName;
                                break;
                            }
                        case "Width":
                            {
                                xmlFileData.Width = strChildNodeName;
                                break;
                            }
                        case "Height":
                            {
                                xmlFileData.Height = strChildNodeName;
                                break;
                            }
                        case "FontContext":
                            {
                                xmlFileData.FontContext = strChildNodeName;
                                break;
                            }
                    }
                }
                // Once complete with getting the data out of the elements add to list
                this.displayTypesList.Add(xmlFileData);
            }
            // Return true for success
            return true;
        }

        // Read xml file for the Font context into a list
        public bool ReadFontContextsFromFileIntoList(string xmlFile)
        {
            // instantiate XML Document
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            // The xml data we are retrieving
            XmlNodeList xmlFontContetxtNodeList;  // Holds our locations in the Xml document for font context nodes
            XmlNodeList xmlFontLevelNodeList;
            XmlNodeList xmlLanguageNodeList;
            string strFontLevel;
            XmlData.FontContextElement xmlFontContextData; // Holds our xmlData for each element

            // Try loading XML File
            try
            {
                doc.Load(xmlFile);
            }
            catch (Exception)
            {
                return false;
            }

            // For each Font context of font-context-response.xml
            xmlFontContetxtNodeList = doc.GetElementsByTagName("FontContext");
            xmlFontLevelNodeList = doc.GetElementsByTagName("FontLevelDefinitions");
            xmlLanguageNodeList = doc.GetElementsByTagName("Language");


            //Search nodes in the document
            foreach (XmlNode xmlNodes in xmlFontContetxtNodeList)
            {
                // For Each font Context Node (e.g. tool tip), Get that context node's level e.g. silver, gold, platinum
                strFontLevel = xmlNodes.Attributes["FontLevel"].Value;

                // Get for each sub node
                foreach(XmlNode fontLevelsNode in xmlFontLevelNodeList)
                {
                    // Get all child nodes (expect Attributes)
                    foreach(XmlNode subNode in fontLevelsNode.ChildNodes) 
                    {
                        // If the current font context's font level is the same as the font level (e.g.of subnode 'Gold' ) then get this node (set of values)
                        if (subNode.Name == strFontLevel)
                        {
                            // Create a font context node
                            xmlFontContextData = new XmlData.FontContextElement();

                            // Set the attributes
                            xmlFontContextData.Name = xmlNodes.Attributes["Name"].Value;
                            xmlFontContextData.FontLevel = strFontLevel;

                            // Retrieve language group (e.g. Major)  under the selected sub node
                            xmlFontContextData.LanguageGroup = fontLevelsNode.Attributes["LanguageGroup"].Value;

                            // Treat subNode's values as attributes e.g. FontFamily="Zentevik Gold"
                            xmlFontContextData.FontFamily = subNode.Attributes["FontFamily"].Value;
                            xmlFontContextData.FontSize = subNode.Attributes["FontSize"].Value;
                            xmlFontContextData.FontStyle = subNode.Attributes["FontStyle"].Value;

                            // Now retrieve the language names that makes up this language group e.g. English, French, German
                            foreach (XmlNode subLanguageNode in xmlLanguageNodeList)
                            {
                                if(subLanguageNode.Attributes["Group"].Value == xmlFontContextData.LanguageGroup)
                                {
                                    xmlFontContextData.Languages.Add(subLanguageNode.Attributes["Name"].Value);
                                }
                            }

                            // Once complete with getting the data out of the elements add to list
                            this.fontContextsList.Add(xmlFontContextData);  
                        }
                    }
                }
            }

            // Return true for success
            return true;
        }

        // Find a font family for a specific language within the fontContextsList
        public string GetFontFamily(string fontContext, string languageName)
        {
            string result = "";
            for(int i=0; i<this.fontContextsList.Count; i++)
            {
                for(int j=0; j<this.fontContextsList[i].Languages.Count; j++)
                {
                    if(this.fontContextsList[i].Languages[j] == languageName)
                    {
                        if(this.fontContextsList[i].Name == fontContext)
                        {
                            result = fontContextsList[i].FontFamily;
                        }
                    }
                }
            }

            // Possible to return an empty string. (note: there are some cases that do not appear to have a match apparently)
            return result;
        }

        // Find a font style for a specific language within the fontContextsList
        public string GetFontStyle(string fontContext, string languageName)
        {
            string result = "";
            for (int i = 0; i < this.fontContextsList.Count; i++)
            {
                for (int j = 0; j < this.fontContextsList[i].Languages.Count; j++)
                {
                    if (this.fontContextsList[i].Languages[j] == languageName)
                    {
                        if (this.fontContextsList[i].Name == fontContext)
                        {
                            result = fontContextsList[i].FontStyle;
                        }
                    }
                }
            } 
            
            // Possible to return an empty string. (note: there are some cases that do not appear to have a match apparently)
            return result;
        }

        // Find a font size for a specific language within the fontContextsList
        public string GetFontSize(string fontContext, string languageName)
        {
            string result = "";

            for (int i = 0; i < this.fontContextsList.Count; i++)
            {
                for (int j = 0; j < this.fontContextsList[i].Languages.Count; j++)
                {
                    if (this.fontContextsList[i].Languages[j] == languageName)
                    {
                        if (this.fontContextsList[i].Name == fontContext)
                        {
                            result = fontContextsList[i].FontSize;
                        }
                    }
                }
            }

            // Possible to return an empty string. (note: there are some cases that do not appear to have a match apparently)
            return result;
        }
    }
}
