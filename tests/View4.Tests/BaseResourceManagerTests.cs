using System;
using System.IO;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace View4.Tests
{
    public class BaseResourceManagerTests
    {
        /// <summary>
        /// Writes a language file (table "Strings": ID, eng, deu) and returns its path.
        /// </summary>
        internal static string writeLanguageFile(params string[][] a_rows)
        {
            CTurboDataTable strings = new CTurboDataTable("Strings");
            strings.addColumn("ID");
            strings.addColumn("eng");
            strings.addColumn("deu");
            foreach (string[] row in a_rows)
                strings.addRow(row);
            CTurboDataSet ds = new CTurboDataSet("Language");
            ds.addTable(strings);
            string strFile = Path.Combine(Path.GetTempPath(), "lang_" + Guid.NewGuid().ToString("N") + ".xml");
            ds.saveXml(strFile);
            return strFile;
        }

        [Fact]
        public void languageStringIsLookedUpInCurrentLanguage_PlaceholderFallsBackToEnglish()
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            string strFile = writeLanguageFile(
                new string[] { "OK", "Ok", "Gut" },
                new string[] { "CANCEL", "Cancel", "$$" });
            try
            {
                CBaseLanguageResourceManager rm = new CBaseLanguageResourceManager(strFile);
                Assert.True(rm.setLanguage("deu"));
                Assert.Equal("Gut", rm.getString("OK"));
                Assert.Equal("Cancel", rm.getString("CANCEL"));
                Assert.Equal("<ID:NONE>", rm.getString("NONE"));
                Assert.False(rm.setLanguage("fra"));
                Assert.Equal("Ok", rm.getString("OK"));
            }
            finally
            {
                File.Delete(strFile);
            }
        }

        [Fact]
        public void missingLanguageFileListsThePathsTried()
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            string strFile = Path.Combine(Path.GetTempPath(), "missing_" + Guid.NewGuid().ToString("N") + ".xml");
            FileNotFoundException ex = Assert.Throws<FileNotFoundException>(() => new CBaseLanguageResourceManager(strFile));
            Assert.Contains(strFile, ex.Message);
        }
    }
}
