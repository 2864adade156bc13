/*
 * Plain data holders with no logic: four nested classes whose string properties can be freely set
 * and whose list properties are created empty in each constructor and exposed through getters
 * only. Callers fill the lists in place with Add rather than assigning new lists, and every string
 * field stays null until it is set.
 */
using System;
using System.Collections.Generic;

namespace Zentevik.EvvaVex.Private.Base.Utilities.BuildTasks
{
    /// <summary>
    /// Declared without an access modifier, so the containing class is internal to its assembly;
    /// the nested classes are public but reachable only where XmlData is.
    /// </summary>
    class XmlData
    {
        public class TranslatedLanguage
        {
            /// <summary>
            /// All three lists are allocated here, so Ident, SourceValue and TargetValue are never
            /// null on a new instance, although Language starts out null.
            /// </summary>
            public TranslatedLanguage()
            {

                this.ident = new List<string>();
                this.sourceValue = new List<string>();
                this.targetValue = new List<string>();

            }

            string language;
            public string Language
            {
                get { return this.language; }
                set { this.language = value; }
            }


            List<string> ident;
            /// <summary>
            /// There is no setter, so the same list object lives as long as the instance; adding or
            /// clearing through this property changes what every holder of the instance sees.
            /// </summary>
            public List<string> Ident
            {
                get { return this.ident; }
            }

            List<string> sourceValue;
            public List<string> SourceValue
            {
                get { return this.sourceValue; }
            }

            List<string> targetValue;
            public List<string> TargetValue
            {
                get { return this.targetValue; }
            }
        }

        public class DataElement
        {
            /// <summary>
            /// Only the three list fields are initialized here; the six string properties, such as
            /// Value and Translatable, begin as null.
            /// </summary>
            public DataElement()
            {
                this.displayTypes = new List<string>();
                this.components = new List<string>();
                this.files = new List<string>();
            }

            string ident;
            public string Ident
            {
                get { return this.ident; }
                set { this.ident = value; }
            }


            string value;
            public string Value
            {
                get { return this.value; }
                set { this.value = value; }
            }

            string semantics;
            public string Semantics
            {
                get { return this.semantics; }
                set { this.semantics = value; }
            }

            string translatable;
            /// <summary>
            /// Held as a string, not a bool; no parsing or checking is done, so any text assigned
            /// is kept as given.
            /// </summary>
            public string Translatable
            {
                get { return this.translatable; }
                set { this.translatable = value; }
            }

            string safety;
            public string Safety
            {
                get { return this.safety; }
                set { this.safety = value; }
            }

            string security;
            public string Security
            {
                get { return this.security; }
                set { this.security = value; }
            }

            List<string> displayTypes;
            public List<string> DisplayTypes
            {
                get { return this.displayTypes; }
            }

            List<string> components;
            public List<string> Components
            {
                get { return this.components; }
            }

            List<string> files;
            public List<string> Files
            {
                get { return this.files; }
            }


        }

        public class DisplayTypeElement
        {
            /// <summary>
            /// The constructor is empty: every property of this class is a string and starts as
            /// null.
            /// </summary>
            public DisplayTypeElement()
            {

            }

            string name;
            public string Name
            {
                get { return this.name; }
                set { this.name = value; }
            }

            string type;
            public string Type
            {
                get { return this.type; }
                set { this.type = value; }
            }

            string scalableUnit;
            public string ScalableUnit
            {
                get { return this.scalableUnit; }
                set { this.scalableUnit = value; }
            }


            /// <summary>
            /// Width and Height are kept as strings, so any numeric conversion is left to the code
            /// that reads them.
            /// </summary>
            string width;
            public string Width
            {
                get { return this.width; }
                set { this.width = value; }
            }

            string height;
            public string Height
            {
                get { return this.height; }
                set { this.height = value; }
            }

            /// <summary>
            /// Stored as plain text rather than as a FontContextElement reference; nothing here
            /// links the two types.
            /// </summary>
            string fontContext;
            public string FontContext
            {
                get { return this.fontContext; }
                set { this.fontContext = value; }
            }

        }

        public class FontContextElement
        {
            /// <summary>
            /// Languages is the only list here and is created empty; LanguageGroup, Name and the
            /// font strings start as null.
            /// </summary>
            public FontContextElement()
            {
                this.languages = new List<string>();
            }

            string languageGroup;
            public string LanguageGroup
            {
                get { return this.languageGroup; }
                set { this.languageGroup = value; }
            }

            List<string> languages;
            public List<string> Languages
            {
                get { return this.languages; }
            }

            string name;
            public string Name
            {
                get { return this.name; }
                set { this.name = value; }
            }

            string fontStyle;
            public string FontStyle
            {
                get { return this.fontStyle; }
                set { this.fontStyle = value; }
            }

            string fontFamily;
            public string FontFamily
            {
                get { return this.fontFamily; }
                set { this.fontFamily = value; }
            }

            /// <summary>
            /// FontSize and FontLevel are strings, so no range check or numeric conversion happens
            /// on assignment.
            /// </summary>
            string fontSize;
            public string FontSize
            {
                get { return this.fontSize; }
                set { this.fontSize = value; }
            }

            string fontLevel;
            public string FontLevel
            {
                get { return this.fontLevel; }
                set { this.fontLevel = value; }
            }
        }
    }
}
