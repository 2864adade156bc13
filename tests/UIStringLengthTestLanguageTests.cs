/*
 * Tests the UIStringLengthTestLanguage build task and XmlDataContainer. The tests write XLIFF,
 * display-type and resx files into a TempFolder and run the task through XBuild, which returns an
 * exit code and the build log.
 */
using System.Collections.Generic;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BuildTasks;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class UIStringLengthTestLanguageTests
    {
        [Fact]
        public void UIStringLengthTestLanguage_WrapsTheLongestTranslationInItsMarker()
        {
            using (var dir = new TempFolder())
            {
                // The four units cover the flag cases: string.ok is a Button with neither flag,
                // string.warn sets safety, string.pin sets security, and string.menu is a Menu
                // with neither flag.
                dir.File("main.xlf", "<xliff><file><body>" +
                    Unit("string.ok", "OK", "false", "false", "Button") +
                    Unit("string.warn", "Warning", "true", "false", "Menu") +
                    Unit("string.pin", "PIN code", "false", "true", "Menu") +
                    Unit("string.menu", "File", "false", "false", "Menu") +
                    "</body></file></xliff>");
                // The Dutch text is longer than the source for OK and File and shorter for Warning
                // and PIN code, so each entry has a known longest text.
                dir.File("nl.xlf", "<xliff><file><body>" +
                    "<trans-unit id=\"string.ok\"><source>OK</source><target>Akkoord graag</target></trans-unit>" +
                    "<trans-unit id=\"string.warn\"><source>Warning</source><target>Let op</target></trans-unit>" +
                    "<trans-unit id=\"string.pin\"><source>PIN code</source><target>Pincode</target></trans-unit>" +
                    "<trans-unit id=\"string.menu\"><source>File</source><target>Bestand</target></trans-unit>" +
                    "</body></file></xliff>");
                dir.File("types.xml", "<DisplayTypes><DisplayType Name=\"Button\"><Type>Button</Type></DisplayType>" +
                    "<DisplayType Name=\"Menu\"><Type>Menu</Type></DisplayType></DisplayTypes>");
                int code = dir.XBuild(typeof(UIStringLengthTestLanguage),
                    "<UIStringLengthTestLanguage InputMainXml=\"main.xlf\" DisplayTypesXml=\"types.xml\" InputLanguages=\"nl.xlf\" OutputLanguageFile=\"long.resx\" />",
                    out string output);
                // Passing the build log as the message shows it when the task fails.
                Assert.True(code == 0, output);

                Dictionary<string, string> values = dir.ReadResx<string>("long.resx");
                // In this data, the longest text, whether source or translation, is wrapped:
                // Akkoord graag in ~, Warning in ¦ for the safety entry, and PIN code in | for the
                // security entry. File keeps its unwrapped source even though Bestand is longer.
                Assert.Equal("~Akkoord graag~", values["string.ok"]);
                Assert.Equal("¦Warning¦", values["string.warn"]);
                Assert.Equal("|PIN code|", values["string.pin"]);
                Assert.Equal("File", values["string.menu"]);
            }
        }

        [Fact]
        public void UIStringLengthTestLanguage_FailsOnAMissingMainFile()
        {
            using (var dir = new TempFolder())
            {
                // None of the named files exist, and the expected failure names the main file.
                int code = dir.XBuild(typeof(UIStringLengthTestLanguage),
                    "<UIStringLengthTestLanguage InputMainXml=\"none.xlf\" DisplayTypesXml=\"types.xml\" InputLanguages=\"nl.xlf\" OutputLanguageFile=\"long.resx\" />",
                    out string output);

                Assert.NotEqual(0, code);
                Assert.Contains("Failed to load main XML file", output);
            }
        }

        private static string Unit(string id, string source, string safety, string security, string displayType)
        {
            // Values are pasted in without escaping, so callers must pass text free of XML markup
            // characters. The translate attribute is always yes here.
            return "<trans-unit id=\"" + id + "\" translate=\"yes\"><source>" + source + "</source><UiStringDefinition><safety>" + safety +
                "</safety><security>" + security + "</security><displayType>" + displayType + "</displayType></UiStringDefinition></trans-unit>";
        }

        [Fact]
        public void XmlDataContainer_TakesATransUnitWithoutTranslateAsTranslatableAndANoteWithoutFromAsNoSemantics()
        {
            using (var dir = new TempFolder())
            {
                var container = new XmlDataContainer();
                Assert.True(container.ReadDataElementsFromFileIntoList(dir.File("main.xlf", "<xliff><file><body>" +
                    "<trans-unit id=\"string.ok\"><source>OK</source><note>plain</note></trans-unit></body></file></xliff>")));

                // Translatable is a string, and a unit with no translate attribute reads as
                // "true". A note with no from attribute leaves Semantics null.
                Assert.Equal("true", container.DataElement(0).Translatable);
                Assert.Null(container.DataElement(0).Semantics);
            }
        }

        [Fact]
        public void XmlDataContainer_LabelsATranslationWithTheTargetLanguageOfItsFile()
        {
            using (var dir = new TempFolder())
            {
                var container = new XmlDataContainer();
                Assert.True(container.ReadTranslatedLanguagesFromFileIntoList(dir.File("de.xlf", "<xliff><file source-language=\"en\" target-language=\"de\"><body>" +
                    "<trans-unit id=\"string.ok\"><source>OK</source><target>Einverstanden</target></trans-unit></body></file></xliff>")));

                // The language comes from target-language on the enclosing file element, and
                // TargetValue holds the target text.
                Assert.Equal("de", container.TranslatedLanguage(0).Language);
                Assert.Equal("Einverstanden", container.TranslatedLanguage(0).TargetValue[0]);
            }
        }
    }
}
