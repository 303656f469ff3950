using System;
using System.IO;
using System.Linq;
using IXRIRIO.TroDatabase;
using Xunit;

namespace View4.Tests
{
    public class TroDatabaseTests : IDisposable
    {
        internal static readonly string DEFINITION = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "SmallDatabase.xml");

        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "trodb_" + Guid.NewGuid().ToString("N"));

        public TroDatabaseTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDir, true);
        }

        [Fact]
        public void definitionLoadedSavedAndLoadedAgain_isEqual()
        {
            CTroDatabase db = new CTroDatabase();
            db.loadFrom(DEFINITION);
            string strFirst = Path.Combine(m_strDir, "first.xml");
            db.saveTo(strFirst, false);

            CTroDatabase reloaded = new CTroDatabase();
            reloaded.loadFrom(strFirst);
            string strSecond = Path.Combine(m_strDir, "second.xml");
            reloaded.saveTo(strSecond, false);

            Assert.Equal(File.ReadAllText(strFirst), File.ReadAllText(strSecond));
            CVersionTableSet version = reloaded._VERSION.versionTableSets.Single();
            Assert.Equal(100, version.version);
            Assert.Equal(new[] { 1, 2, 3, 4 }, version.PARAMETER.parameters.Keys);
            IParameter mode = version.PARAMETER.parameters[3];
            Assert.Equal(CClass.CLASSES.COMBO, mode.Class.classtype);
            Assert.Equal("Modes", mode.conversion.conversion.ToString());
            IParameter tag = version.PARAMETER.parameters[4];
            Assert.Equal("STRING(8)", tag.Class.ToString());
            Assert.Equal("0.1;%.1f", version.PARAMETER.parameters[1].conversion.ToString());
            Assert.Equal(7, version.TREE.TREENodes.Count);
            Assert.Equal(3, reloaded._VERSION.UserTables.Single(t => t.name == "Modes").rows.Count);
        }

        [Fact]
        public void textMadeLanguageDependentAndFixedAgain_isSavedWithoutItsEntry()
        {
            CTroDatabase db = new CTroDatabase();
            db.loadFrom(DEFINITION);
            lstring text = new lstring(db._LANGUAGE, lstring.Source.HelpName);
            text.makeVariant();
            int nID = text.id;
            text.makeInvariant();

            db.saveTo(Path.Combine(m_strDir, "saved.xml"), false);

            Assert.False(db._LANGUAGE.lstrings.ContainsKey(nID));
        }

        [Fact]
        public void fixedTextBeginningWithDollar_isLoadedAgainAsSaved()
        {
            CTroDatabase db = new CTroDatabase();
            db.loadFrom(DEFINITION);
            db._SEPARATOR.separatorEntries[1].name.setString("$1 limits", 0);
            string strSaved = Path.Combine(m_strDir, "saved.xml");
            db.saveTo(strSaved, false);

            CTroDatabase reloaded = new CTroDatabase();
            reloaded.loadFrom(strSaved);

            Assert.Equal("$1 limits", reloaded._SEPARATOR.separatorEntries[1].name.ToString());
        }

        [Fact]
        public void resetEntryCopied_keepsItsName()
        {
            CTroDatabase db = new CTroDatabase();
            CResetEntry entry = new CResetEntry(db._RESET) { id = 1, name = "Factory settings" };
            CResetEntry copy = new CResetEntry(db._RESET);
            copy.copyFrom(entry);

            Assert.Equal("Factory settings", copy.name);
        }
    }
}
