using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroDatabaseCompiler;
using Xunit;

namespace View4.Tests
{
    public class TroDatabaseCompilerTests : IDisposable
    {
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "trocomp_" + Guid.NewGuid().ToString("N"));

        public TroDatabaseCompilerTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            try { Directory.Delete(m_strDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private string compile(string a_strDefinition, string a_strName)
        {
            CCompiler compiler = new CCompiler(CCompiler.TargetPlatform.TROVIS_VIEW);
            compiler.loadXml(a_strDefinition);
            string strSource = Path.Combine(m_strDir, a_strName + ".cs");
            compiler.generateSourceCode(strSource, new string[0], "1.0.0.0");
            compiler.compileToFile(false);
            return Path.Combine(m_strDir, a_strName + ".dll");
        }

        [Fact]
        public void compiledDefinition_givesDatabaseWithParametersTreeAndLinks()
        {
            string strAssembly = compile(TroDatabaseTests.DEFINITION, "SmallDb" + Guid.NewGuid().ToString("N"));

            Type databaseType = Assembly.LoadFrom(strAssembly).GetTypes().Single(t => t.Name == "CDatabase");
            CBaseDatabase db = (CBaseDatabase)Activator.CreateInstance(databaseType);
            db.versionTableInternal.setCurrentVersionIndex(0);

            Assert.Equal("SmallDatabase", db.moduleName);
            Assert.Equal(100, db.versionTable.currentVersionNr);
            Assert.Equal(new[] { 1, 2, 3, 4 }, db.currentParameterTable.parameters.Select(p => p.Key).OrderBy(k => k));
            Assert.Equal(7, db.currentTreeTable.nodeList.Count);
            Assert.Equal(TTreeItemTypes.Directory, db.currentTreeTable.rootNode.treeItemType);
            Assert.Equal(new[] { "Device", "Settings" }, db.directoryTable.directories.Values.Select(d => d.name));

            CBaseParameter setpoint = (CBaseParameter)db.currentParameterTable.parameters[1];
            CBaseParameter limit = (CBaseParameter)db.currentParameterTable.parameters[2];
            CBaseParameter mode = (CBaseParameter)db.currentParameterTable.parameters[3];
            Assert.Equal("50", setpoint.Value);
            Assert.Equal("5.0", setpoint.getProcessed());
            Assert.Equal("Manual", mode.getProcessed());
            Assert.Equal("2", mode.getRawFromProcessed("Automatic"));
            // The default and the lower range limit of parameter 2 are links to parameter 1.
            Assert.Equal("50", limit.Value);
            setpoint.Value = "70";
            Assert.Equal(70.0, limit.minValue);
            Assert.Equal("70", limit.getValue("Range.Min"));
            Assert.Equal(new[] { 1 }, limit.getDependentParameters("Range", TDependencyResolveFlags.AllPossibleDependencies).Select(p => p.id));
            setpoint.Value = "1001";
            Assert.True(setpoint.invalidFlag);

            // Tree node 3 (parameter 2) is visible from user level 1 on.
            Assert.False(db.currentTreeTable.nodeDictionary[3].isItemVisible);
            db.userLevel = 1;
            Assert.True(db.currentTreeTable.nodeDictionary[3].isItemVisible);
        }

        [Fact]
        public void definitionWithError_throwsCompileErrorException()
        {
            string strDefinition = Path.Combine(m_strDir, "Broken.xml");
            File.WriteAllText(strDefinition, File.ReadAllText(TroDatabaseTests.DEFINITION).Replace("<Cell>0..100</Cell>", "<Cell>0..1O0</Cell>"));

            CCompileErrorException e = Assert.Throws<CCompileErrorException>(() => compile(strDefinition, "Broken" + Guid.NewGuid().ToString("N")));
            Assert.NotEmpty(e.failures);
        }
    }
}
