using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroDatabaseCompiler;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace View4.Tests
{
    [Collection("TroDatabaseCompiler")]
    public class CommonAddOnTests : IDisposable
    {
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "links_" + Guid.NewGuid().ToString("N"));

        public CommonAddOnTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            try { Directory.Delete(m_strDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private CLinkResolver createResolver(params string[] a_idAndLinks)
        {
            CCompiler compiler = new CCompiler(CCompiler.TargetPlatform.TROVIS_VIEW);
            compiler.loadXml(TroDatabaseTests.DEFINITION);
            string strName = "LinksDb" + Guid.NewGuid().ToString("N");
            compiler.generateSourceCode(Path.Combine(m_strDir, strName + ".cs"), new string[0], "1.0.0.0");
            compiler.compileToFile(false);
            Type databaseType = Assembly.LoadFrom(Path.Combine(m_strDir, strName + ".dll")).GetTypes().Single(t => t.Name == "CDatabase");
            CBaseDatabase db = (CBaseDatabase)Activator.CreateInstance(databaseType);
            db.versionTableInternal.setCurrentVersionIndex(0);
            db.setAdditionalValue("ApplicationRemoteControl", new CTestRemoteControl());
            return new CLinkResolver(db, createLinksTable(a_idAndLinks));
        }

        private static CLinksTable createLinksTable(params string[] a_idAndLinks)
        {
            CTurboDataTable links = new CTurboDataTable("_LINKS");
            links.addColumn("ID");
            links.addColumn("Link");
            for (int i = 0; i < a_idAndLinks.Length; i += 2)
            {
                links.addRow(a_idAndLinks[i], a_idAndLinks[i + 1]);
            }
            return new CLinksTable(links);
        }

        [Fact]
        public void linkResolver_resolvesSymbolicAndRawLinksToParameters()
        {
            CLinkResolver resolver = createResolver("Setpoint", "&1", "Limit", "&0x2");

            Assert.Equal(50.0, resolver.getCurrentValueAsObject("&Setpoint", null));
            Assert.Equal(2.0, resolver.getCurrentValueAsObject("&Limit.ID", null));
            Assert.Equal(1, resolver.getTreeNodeByName("Setpoint").treeItemParameter.id);
            Assert.Equal(100, resolver.getCurrentValueAsObject("&%Version%", null));
            Assert.Throws<ArgumentException>(() => resolver.getCurrentValueAsObject("&99", null));
            Assert.Throws<ArgumentException>(() => resolver.getCurrentValueAsObject("Setpoint", null));
        }

        [Fact]
        public void linksTable_refusesInvalidLink()
        {
            Assert.ThrowsAny<Exception>(() => createLinksTable("Bad", "1"));
        }
    }
}
