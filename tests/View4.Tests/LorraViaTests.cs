using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroDatabaseCompiler;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Model.Activities;
using IXRIRIO.View4.LorraVia.Model.MappingFile;
using IXRIRIO.View4.LorraVia.Services;
using Xunit;

namespace View4.Tests
{
    [Collection("TroDatabaseCompiler")]
    public class LorraViaTests : IDisposable
    {
        /// <summary>
        /// The kernel as the export uses it: calls for the user interface run at once, the device
        /// keeps what is written to it, loading the defaults resets the data set, and saving writes
        /// "ID=value" for every parameter.
        /// </summary>
        private class CExportRemoteControl : CTestRemoteControl, IApplicationRemoteControl
        {
            private readonly IBaseDatabase m_database;
            public readonly Dictionary<int, string> device = new Dictionary<int, string>();
            public string localFilesPath { get; set; }
            public IInvokeObject invokeObject { get; } = new CDirectExecuteInvokeWrapper();

            public CExportRemoteControl(IBaseDatabase a_database)
            {
                m_database = a_database;
            }

            public void loadDefaults() => m_database.currentTreeTable.loadDefaults(true);

            public void beginConnectToDevice(Guid a_guid, asyncCommunicationDelegate a_callback, bool a_bCheckVersionAndStatus, object a_tag) => a_callback(AsyncCommResult.Ok, false, a_tag);

            public void beginDisconnectFromDevice(Guid a_guid, asyncCommunicationDelegate a_callback, object a_tag) => a_callback(AsyncCommResult.Ok, false, a_tag);

            public void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, bool a_bCheckInvalidValues, object a_tag)
            {
                foreach (IBaseTreeNode node in a_treeNodes)
                {
                    device[node.treeItemParameter.id] = node.treeItemParameter.Value;
                }
                a_callback(AsyncCommResult.Ok, false, a_tag);
            }

            public void saveFileAs(string a_strPath, IBaseDirectoryTreeNode a_directoryTreeNode)
            {
                File.WriteAllLines(a_strPath, m_database.currentParameterTable.parameters.Values.Select(parameter => parameter.id + "=" + parameter.Value));
            }
        }

        private const string DEVICE_TYPE = "LorraViaTestDevice";

        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "lorravia_" + Guid.NewGuid().ToString("N"));
        private readonly string m_strMappingFile = RenvirexExportMappingFile.GetFilePath(DEVICE_TYPE);
        private CExportRemoteControl m_remoteControl;

        public LorraViaTests()
        {
            CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
            Directory.CreateDirectory(m_strDir);
            Directory.CreateDirectory(Path.GetDirectoryName(m_strMappingFile));
            // Setpoint and tag come from the order data, the upper limit from the mapping file.
            File.WriteAllText(m_strMappingFile,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><TurboDataSet name=\"Mapping\">" +
                "<Table name=\"Module\"><Column>ModuleKey</Column><Column>ModuleVersion</Column><Column>MountingFile</Column>" +
                "<Row><Cell>SmallModule</Cell><Cell>100</Cell><Cell>Mounting</Cell></Row></Table>" +
                "<Table name=\"Parameters\"><Column>OracleParameterId</Column><Column>TV4ParameterId</Column><Column>Flags</Column><Column>Value</Column>" +
                "<Row><Cell>SETPOINT</Cell><Cell>1</Cell><Cell>Apply, Required</Cell><Cell></Cell></Row>" +
                "<Row><Cell>TAG</Cell><Cell>4</Cell><Cell>Apply</Cell><Cell></Cell></Row>" +
                "<Row><Cell>UPPER_LIMIT</Cell><Cell>2</Cell><Cell>Apply</Cell><Cell>900.0</Cell></Row>" +
                "</Table></TurboDataSet>");
        }

        public void Dispose()
        {
            File.Delete(m_strMappingFile);
            try { Directory.Delete(m_strDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private CBaseDatabase createDatabase()
        {
            CCompiler compiler = new CCompiler(CCompiler.TargetPlatform.TROVIS_VIEW);
            compiler.loadXml(TroDatabaseTests.DEFINITION);
            string strName = "LorraViaDb" + Guid.NewGuid().ToString("N");
            compiler.generateSourceCode(Path.Combine(m_strDir, strName + ".cs"), new string[0], "1.0.0.0");
            compiler.compileToFile(false);
            Type databaseType = Assembly.LoadFrom(Path.Combine(m_strDir, strName + ".dll")).GetTypes().Single(t => t.Name == "CDatabase");
            CBaseDatabase db = (CBaseDatabase)Activator.CreateInstance(databaseType);
            db.versionTableInternal.setCurrentVersionIndex(0);
            db.setAdditionalValue("ModuleKey", "SmallModule");
            db.setAdditionalValue("ModuleFullKey", "Small\\SmallModule");
            return db;
        }

        private static void export(ExportService a_exportService, int a_serialNumber)
        {
            Assert.True(a_exportService.ExportDeviceDataFromSapAsync(a_serialNumber).Wait(30000));
        }

        /// <summary>
        /// The export service as the add-on builds it, over the mock data manager holding the
        /// record of serial number 4711, as it runs after the add-on loaded the record's module: it
        /// saves without a dialog (a dialog service cannot load without WPF).
        /// </summary>
        private ExportService createExport(CBaseDatabase a_database, params KeyValuePair<string, string>[] a_oracleValues)
        {
            a_database.setAdditionalValue("ApplicationRemoteControl", m_remoteControl = new CExportRemoteControl(a_database) { localFilesPath = m_strDir });

            var dataManager = new MockDataManager();
            dataManager.DataRecordsBySerialNumber[4711] = new MockDataRecord("test", "4711", "900001", "10", DEVICE_TYPE, "1.0", a_oracleValues, RenvirexExportMappingFile.Load(DEVICE_TYPE));

            return new ExportService(new DataManagerService { DataManager = dataManager }, new TrovisViewModuleService(a_database, true), new DeviceCommunicationService(a_database), null);
        }

        [Fact]
        public void export_writesTheMappedValuesToTheDeviceAndToTheExportFile()
        {
            CBaseDatabase db = createDatabase();
            ExportService exportService = createExport(db,
                new KeyValuePair<string, string>("SETPOINT", "42.5"), new KeyValuePair<string, string>("TAG", "PUMP7"));

            export(exportService, 4711);

            Assert.All(exportService.ExportActivities, activity => Assert.True(activity.isExecuted && !activity.isFailed && !activity.isCancelled, activity.name + ": " + activity.errorMessage));
            string[] lines = File.ReadAllLines(Path.Combine(m_strDir, "Mounting.tro_Small"));
            Assert.Contains("1=42.5", lines);
            Assert.Contains("2=900.0", lines);
            Assert.Contains("4=PUMP7", lines);
            Assert.Equal("42.5", m_remoteControl.device[1]);
            Assert.Equal("PUMP7", m_remoteControl.device[4]);
        }

        [Fact]
        public void export_orderDataWithoutMappingOrRequiredValue_failsValidationAndWritesNothing()
        {
            CBaseDatabase db = createDatabase();
            ExportService exportService = createExport(db,
                new KeyValuePair<string, string>("TAG", "PUMP7"), new KeyValuePair<string, string>("UNMAPPED", "1"));

            export(exportService, 4711);

            IActivity validate = exportService.ExportActivities.Single(activity => activity is ValidateDataActivity);
            Assert.True(validate.isFailed, string.Join("; ", exportService.ExportActivities.Select(activity => activity.name + ": " + activity.errorMessage)));
            Assert.True(exportService.ExportActivities.Single(activity => activity is SaveDataSetActivity).isCancelled);
            Assert.Empty(m_remoteControl.device);
            Assert.Empty(Directory.GetFiles(m_strDir, "Mounting*"));
        }

        [Fact]
        public void export_unknownSerialNumber_failsTheLoadAndCancelsTheRest()
        {
            CBaseDatabase db = createDatabase();
            ExportService exportService = createExport(db, new KeyValuePair<string, string>("SETPOINT", "42.5"));

            export(exportService, 4712);

            Assert.True(exportService.ExportActivities.First().isFailed);
            Assert.All(exportService.ExportActivities.Skip(1), activity => Assert.True(activity.isCancelled, activity.name));
            Assert.Empty(Directory.GetFiles(m_strDir, "Mounting*"));
        }
    }
}
