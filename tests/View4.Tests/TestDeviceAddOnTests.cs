using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TestDeviceAddOn;
using IXRIRIO.TroDatabaseCompiler;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace View4.Tests
{
    [Collection("TroDatabaseCompiler")]
    public class TestDeviceAddOnTests : IDisposable
    {
        /// <summary>
        /// The kernel as the device tests use it: a write stores the parameter's value in the
        /// device, a read gives the parameter the device's value back; parameters in
        /// ignoredWrites are not stored.
        /// </summary>
        private class CDeviceRemoteControl : CTestRemoteControl, IApplicationRemoteControl
        {
            private IBaseDatabase m_database;
            private Dictionary<int, string> m_device = new Dictionary<int, string>();
            public HashSet<int> ignoredWrites = new HashSet<int>();

            public CDeviceRemoteControl(IBaseDatabase a_database)
            {
                m_database = a_database;
            }

            public void loadDefaults()
            {
                m_database.currentTreeTable.loadDefaults(true);
            }

            public void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, bool a_bCheckInvalidValues, object a_tag)
            {
                foreach (IBaseTreeNode node in a_treeNodes.Where(node => !ignoredWrites.Contains(node.treeItemParameter.id)))
                {
                    m_device[node.treeItemParameter.id] = node.treeItemParameter.Value;
                }
                a_callback(AsyncCommResult.Ok, false, a_tag);
            }

            public void beginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, object a_tag)
            {
                foreach (IBaseTreeNode node in a_treeNodes.Where(node => m_device.ContainsKey(node.treeItemParameter.id)))
                {
                    node.treeItemParameter.Value = m_device[node.treeItemParameter.id];
                }
                a_callback(AsyncCommResult.Ok, false, a_tag);
            }
        }

        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "testdevice_" + Guid.NewGuid().ToString("N"));

        public TestDeviceAddOnTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            try { Directory.Delete(m_strDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        /// <summary>
        /// The small test database, compiled into a_strDir, at its first version.
        /// </summary>
        internal static CBaseDatabase createDatabase(string a_strDir)
        {
            CCompiler compiler = new CCompiler(CCompiler.TargetPlatform.TROVIS_VIEW);
            compiler.loadXml(TroDatabaseTests.DEFINITION);
            string strName = "TestDeviceDb" + Guid.NewGuid().ToString("N");
            compiler.generateSourceCode(Path.Combine(a_strDir, strName + ".cs"), new string[0], "1.0.0.0");
            compiler.compileToFile(false);
            Type databaseType = Assembly.LoadFrom(Path.Combine(a_strDir, strName + ".dll")).GetTypes().Single(t => t.Name == "CDatabase");
            CBaseDatabase db = (CBaseDatabase)Activator.CreateInstance(databaseType);
            db.versionTableInternal.setCurrentVersionIndex(0);
            return db;
        }

        /// <summary>
        /// The entries as the window lists them for the tree nodes 1 (Setpoint) and 3 (Upper limit).
        /// </summary>
        private static IList<CTreeNodeTestEntry> createEntries(CBaseDatabase a_database)
        {
            return new[] { 1, 3 }.Select(id => (CTreeNodeTestEntry)Activator.CreateInstance(typeof(CTreeNodeTestEntry),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { a_database.currentTreeTable.nodeDictionary[id] }, null)).ToList();
        }

        private static void runToEnd(CBaseTest a_test, IList<CTreeNodeTestEntry> a_entries)
        {
            a_test.execute();
            Stopwatch watch = Stopwatch.StartNew();
            while (a_entries.Any(entry => entry.testResult == "...") && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void persistenceTest_valuesWrittenAndReadBackAfterDefaults_failOnlyWhereTheDeviceDroppedThem()
        {
            CBaseDatabase db = createDatabase(m_strDir);
            CDeviceRemoteControl device = new CDeviceRemoteControl(db);
            device.ignoredWrites.Add(2);
            db.setAdditionalValue("ApplicationRemoteControl", device);
            IList<CTreeNodeTestEntry> entries = createEntries(db);
            List<string> progress = new List<string>();
            CRandomWriteTest test = new CRandomWriteTest(7, entries, db, true);
            test.progressEvent += (sender, e) => progress.Add(e.progressText);

            runToEnd(test, entries);

            Assert.Equal("OK", entries[0].testResult);
            Assert.True(entries[0].isOK);
            Assert.False(entries[0].isError);
            Assert.StartsWith("Fehler", entries[1].testResult);
            Assert.True(entries[1].isError);
            Assert.Contains(progress, text => text.Contains("1 Fehler"));
        }
    }
}
