/*
 * Tests XmlIni against a file in a fresh temporary folder, which xunit creates through the
 * constructor and removes through Dispose for each test. Values written by one XmlIni are read
 * back by a second one on the same file, so they must persist on disk and come back in the type of
 * the default passed to ReadValue. Keys keep the order they were first written in, and a missing
 * file, section or key gives the default or an empty key list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using melnolin.Wpf.Utility;
using Xunit;

namespace melnolin.Tests
{
    public class XmlIniTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's folder apart, so no test sees another's file.
        /// </summary>
        private readonly string FFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string FFileName;

        public XmlIniTests()
        {
            Directory.CreateDirectory(FFolder);
            FFileName = Path.Combine(FFolder, "AvalonEditTest.xmlini");
        }

        public void Dispose()
        {
            Directory.Delete(FFolder, true);
        }

        [Fact]
        public void SettingsWrittenByCustomizeAreReadBackInTheReadersType()
        {
            XmlIni customize = new XmlIni(FFileName);
            customize.WriteValue("General", "FontSize", "13");
            customize.WriteValue("General", "TabSize", 4);
            customize.WriteValue("General", "NewLine", "¶");
            customize.WriteValue("General", "FunctionBar", false);

            XmlIni mainWindow = new XmlIni(FFileName);
            Assert.Equal(13, mainWindow.ReadValue("General", "FontSize", 10));
            // The one stored "13" reads as 13 or as 13.0, chosen by the type of the default.
            Assert.Equal(13.0, mainWindow.ReadValue("General", "FontSize", 10.0));
            Assert.Equal(4, mainWindow.ReadValue("General", "TabSize", 2));
            Assert.Equal("¶", mainWindow.ReadValue("General", "NewLine", "↵"));
            Assert.False(mainWindow.ReadValue("General", "FunctionBar", true));
        }

        [Fact]
        public void SearchHistoryComesBackInTheOrderWrittenAndRewritingKeepsItsPlace()
        {
            XmlIni ini = new XmlIni(FFileName);
            ini.WriteValue("SearchString", "Item-0", "first");
            ini.WriteValue("SearchString", "Item-1", "second");
            ini.WriteValue("SearchString", "Item-2", "third");
            // Rewriting Item-0 changes its value but leaves it first among the keys, as the
            // asserts below show.
            ini.WriteValue("SearchString", "Item-0", "newest");

            XmlIni reader = new XmlIni(FFileName);
            List<string> keys = reader.ReadKeys("SearchString");
            Assert.Equal(new[] { "Item-0", "Item-1", "Item-2" }, keys);
            Assert.Equal("newest", reader.ReadValue("SearchString", keys[0], ""));
            Assert.Equal("third", reader.ReadValue("SearchString", keys[2], ""));
        }

        [Fact]
        public void MissingFileSectionOrKeyGivesTheDefault()
        {
            XmlIni missingFile = new XmlIni(Path.Combine(FFolder, "missing.xmlini"));
            Assert.Equal(2, missingFile.ReadValue("General", "TabSize", 2));
            Assert.Empty(missingFile.ReadKeys("SearchString"));

            // The file now exists with only a General section holding TabSize, so the reads below
            // meet a missing key and missing sections.
            new XmlIni(FFileName).WriteValue("General", "TabSize", 8);
            XmlIni ini = new XmlIni(FFileName);
            Assert.Equal("↵", ini.ReadValue("General", "NewLine", "↵"));
            Assert.True(ini.ReadValue("Brush", "FunctionBar", true));
            Assert.Empty(ini.ReadKeys("ReplaceString"));
        }
    }
}
