using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreSCS;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BootloaderDevice;
using IXRIRIO.FLoad2Logic;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TermResolver;
using IXRIRIO.TroDatabaseCompiler;
using IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport;
using IXRIRIO.TrovisCommonTools3;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4;
using IXRIRIO.View4.FileCompareAddOn;
using SerialDevice;
using Xunit;

namespace View4.Tests
{
	/// <summary>
	/// The device data the program ships (IXRIRIO.View4/Databases and Settings): each module's definition
	/// compiled as the build does, the kernel created on it for the module the settings install (as in
	/// KernelTests), with DemoSCM2 as the device in place of the module's connection GUI, or connected
	/// as that GUI connects (CMonoTrovisView4LogicProvider).
	/// </summary>
	public class DeviceDataTests : IDisposable
	{
		private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "devdata_" + Guid.NewGuid().ToString("N"));
		private CTV4ApplicationControlManager m_acm;
		/// <summary>The user level the module loads at: the user's, unless a test sets another.</summary>
		private int m_nUserLevel;

		public DeviceDataTests()
		{
			Directory.CreateDirectory(m_strDir);
			CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
			CTV4ApplicationControlManager.provider = new CMonoTrovisView4LogicProvider();
			CCoreSCS.provider = new CWindowsCoreSCSProvider();
		}

		public void Dispose()
		{
			m_acm?.Dispose();
			try { Directory.Delete(m_strDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}

		/// <summary>The links to the items a_nFirst to a_nLast, as a definition's cell holds them.</summary>
		private static string links(int a_nFirst, int a_nLast)
		{
			return string.Join(",", Enumerable.Range(a_nFirst, a_nLast - a_nFirst + 1).Select(id => "&amp;" + id));
		}

		/// <summary>
		/// The 5007's permissible height defaults to the level of the permissible volume
		/// (CMain.determinePermissibleContainerLevelForVolume), which the kernel evaluates while the
		/// module loads; the function first builds the module's resource manager (CStaticLanguage), a
		/// WPF class that Mono cannot load. The test's copies give the item a constant default in its
		/// place, as they give the connection GUI the test's own.
		/// </summary>
		private static readonly string s_strPermissibleHeightDefault = "<Cell>=1(" + links(5, 17) + ",2," + links(18, 21) + ",&amp;15)</Cell>";

		/// <summary>
		/// Compiles the shipped definition with the test's connection GUI in place of a_strSdcLibrary
		/// (null: the module's own, as the provider gives it) and loads the module on it;
		/// a_astrReplacements are pairs of a text of the definition and the text that takes its place.
		/// </summary>
		private void open(string a_strDatabase, string a_strModuleKey, string a_strSdcLibrary, params string[] a_astrReplacements)
		{
			string strDefinition = Path.Combine(m_strDir, a_strDatabase + ".xml");
			string strText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Program", "Databases", a_strDatabase + ".xml"))
				.Replace(s_strPermissibleHeightDefault, "<Cell>0</Cell>");
			if (a_strSdcLibrary != null)
			{
				strText = strText.Replace("<Cell>" + a_strSdcLibrary + "</Cell>", "<Cell>View4.Tests</Cell>");
			}
			for (int i = 0; i < a_astrReplacements.Length; i += 2)
			{
				strText = strText.Replace(a_astrReplacements[i], a_astrReplacements[i + 1]);
			}
			File.WriteAllText(strDefinition, strText);
			CCompiler compiler = new CCompiler(CCompiler.TargetPlatform.TROVIS_VIEW);
			compiler.loadXml(strDefinition);
			// a definition the test changes, or whose own connection GUI it keeps, gets an assembly name of its own: LoadFrom gives back a loaded assembly of the same name
			string strAssembly = a_strDatabase + (a_astrReplacements.Length > 0 || a_strSdcLibrary == null ? "_" + Path.GetFileName(m_strDir) : "");
			compiler.generateSourceCode(Path.Combine(m_strDir, strAssembly + ".cs"), new[] { "TrovisView4Logic" }, "1.0.0.0");
			compiler.compileToFile(false);
			Type databaseType = Assembly.LoadFrom(Path.Combine(m_strDir, strAssembly + ".dll")).GetTypes().Single(t => t.Name == "CDatabase");

			ITrovisView4DatabaseLoader loader = (ITrovisView4DatabaseLoader)Activator.CreateInstance(
				typeof(KernelTests.CTestDatabaseLoader<>).MakeGenericType(databaseType), a_strModuleKey, "eng", -1, 0, m_nUserLevel);
			loader.beginLoad();
			Assert.True(loader.waitForLoadCompletedAsync().Wait(30000));
			m_acm = loader.applicationControlManager;
			Assert.Equal("TROVIS\\" + a_strModuleKey, m_acm.database.moduleFullKey);
		}

		private CBaseParameter parameter(int a_nId)
		{
			return (CBaseParameter)m_acm.database.currentParameterTable.parameters[a_nId];
		}

		/// <summary>
		/// Writes the parameter's new value to the device, changes it and reads the device's value back.
		/// Only the parameter's node is written and read: a complete write first runs the directories'
		/// checks before download, which open the modules' windows.
		/// </summary>
		private void writeAndReadBack(int a_nId, string a_strValue, string a_strOther)
		{
			Guid guid = Guid.NewGuid();
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginConnectToDevice(guid, cb, false, null)));
			parameter(a_nId).setProcessed(a_strValue);
			IBaseTreeNode node = m_acm.database.currentTreeTable.nodeDictionary.Values.First(n => n.treeItemType == TTreeItemTypes.Parameter && n.treeItemParameter == parameter(a_nId));
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginWriteTreeNodes(new[] { node }, false, false, false, false, cb, false, null)));
			parameter(a_nId).setProcessed(a_strOther);
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginReadTreeNodes(new[] { node }, false, false, false, false, cb, null)));
			Assert.Equal(a_strValue, parameter(a_nId).getProcessed());
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginDisconnectFromDevice(guid, cb, null)));
		}

		[Fact]
		public void trovis379x_readWriteAndDefaultOfTheSecondModule()
		{
			open("Trovis379xDatabase", "Trovis379x", "SdcSSP5GUI");
			writeAndReadBack(3, "12.5", "1.0");
			writeAndReadBack(4, "TV379", "TAG");

			// The second module's regulation mode defaults to the first one's (CMain.getDefaultRegulationModeSecondModule).
			parameter(1).setProcessed("Automatic");
			Assert.Equal("2", parameter(2).defaultValue);
		}

		/// <summary>
		/// The 379x firmware catalogue beside the module, read as the update wizard's first page reads it
		/// (CNormalUpdatePage): its firmware parameter, the update offered for that parameter's value, and
		/// each update's file loaded through FLoad2Logic for the SSP bootloader, within the device's flash.
		/// </summary>
		[Fact]
		public void trovis379x_firmwareCatalogueOffersTheUpdatesForTheFirmwareParameter()
		{
			open("Trovis379xDatabase", "Trovis379x", "SdcSSP5GUI");
			string strModuleDirectory = (string)m_acm.database.getAdditionalValue("ModuleDirectory");
			CTurboDataSet catalogue = new CTurboDataSet();
			catalogue.readXml(Path.Combine(strModuleDirectory, "FirmwareUpdates.xml"), false);
			CTurboDataTable settings = catalogue.getTable("SETTINGS");
			CTurboDataTable updates = catalogue.getTable("FIRMWARE_UPDATES");
			IBaseParameter firmware = m_acm.database.currentParameterTable.parameters[int.Parse(settings.getItem("Value", settings.findRowIndex("ID", "FirmwareParameter")).Substring(1))];

			int nRow = Assert.Single(updates.findRowIndexes("Version", firmware.Value.Trim()));
			Assert.Equal(firmware.getProcessed(), updates.getItem("DisplayCurrentVersion", nRow));
			CBootloaderDevice device = new CBootloaderDevice();
			for (int i = 0; i < updates.rowCount; i++)
			{
				using (CFLoad2ControlManager manager = new CFLoad2ControlManager() { initialConnection = "FAKE1" })
				{
					manager.loadFirmwareFiles(new[] { Path.Combine(strModuleDirectory, updates.getItem("File", i)) });
					Assert.True(CBootloaderProtocol.isSSP(manager.currentProtocol));
					CRange range = Assert.Single(manager.loadedFirmwareFiles).range;
					Assert.True(range.startAddress >= device.startAddress && range.endAddress <= device.endAddress);
				}
			}
		}

		[Fact]
		public void trovisPositioner_readWriteAndTravelUnitOfTheActuator()
		{
			open("TrovisPositionerDatabase", "TrovisPositioner", "SdcHARTGUI");
			writeAndReadBack(3, "12.5", "1.0");

			// The travel's unit follows the actuator (CRange.getRangeOption).
			Assert.Equal("mm", parameter(2).unit);
			parameter(1).setProcessed("Rotary");
			Assert.Equal("°", parameter(2).unit);
		}

		[Fact]
		public void trovis6495_readWriteThroughTheConversionAndRangeOfTheInputUnit()
		{
			open("Trovis6495Database", "Trovis6495", "SdcSSP5GUI");
			// The output goes to the device through CConvert.ConvertOperatingAO, for a current and a voltage range.
			writeAndReadBack(8, "50.0", "1.0");
			parameter(7).setProcessed("0..10 V");
			writeAndReadBack(8, "50.0", "1.0");

			// The input unit's range follows the input signal (CRange.RangeInputUnit).
			Assert.Equal("", parameter(5).rangeString);
			parameter(2).setProcessed("Pt100");
			Assert.Equal("1..2", parameter(5).rangeString);

			// For interface input the input signal's post-edit (CEdit.PostEditInputType) locks the unit.
			parameter(2).setProcessed("Interface");
			parameter(2).postEdit(new IDelayedOperation[0]);
			Assert.Equal(TTreeItemFlags.TIF_DISABLED, parameter(5).treeItemFlags & TTreeItemFlags.TIF_DISABLED);
		}

		[Fact]
		public void trovis5006_readWriteAndSFactorShownInSolids()
		{
			open("Trovis5006Database", "Trovis5006", "SdcSSP5GUI");
			writeAndReadBack(3, "12.5", "1.0");

			// The S factor shows through its conversion (CMain.ConvertSFactor) as the raw factor, or in solids.
			parameter(5).setProcessed("0.99");
			Assert.Equal("0.99000", parameter(5).getProcessed());
			parameter(6).setProcessed("Solids in per cent");
			Assert.Equal("1000", parameter(5).getProcessed());
			writeAndReadBack(5, "2000", "1000");
		}

		/// <summary>
		/// The main window's parameter list of the tank directory: the shown nodes' names, values and
		/// units, and the file compare column's value of a file saved before the diameter changed; the
		/// service level's directory (Diagnosis) is not listed for the user.
		/// </summary>
		[Fact]
		public void trovis5006_parameterListOfTheTankWithTheComparedFile()
		{
			open("Trovis5006Database", "Trovis5006", "SdcSSP5GUI");
			IBaseDirectoryTreeNode root = (IBaseDirectoryTreeNode)m_acm.database.currentTreeTable.rootNode;
			string strFile = Path.Combine(m_strDir, "saved.tro");
			string strSavedDiameter = parameter(8).Value;
			m_acm.saveFileAs(strFile, root);
			parameter(8).setProcessed("3.000");
			CTroFileComparer comparer = new CTroFileComparer(m_acm.database);
			comparer.loadCompareFiles(new[] { strFile }, false);

			List<CParameterListRow> rows = CParameterListRow.createRows((IBaseDirectoryTreeNode)m_acm.database.currentTreeTable.nodeDictionary[7], new IAddOnListViewColumn[] { comparer });

			Assert.Equal(new[] { "Bottom", "Diameter", "Length", "Angle", "Locked size", "Radius R", "Radius r" }, rows.Select(r => r.name));
			Assert.Equal(new[] { "3.000", "m" }, new[] { rows[1].value, rows[1].unit });
			Assert.Equal(strSavedDiameter, rows[1].addOnColumns[comparer.bindingIndexerName]);
			Assert.Equal(parameter(9).Value, rows[2].addOnColumns[comparer.bindingIndexerName]);
			Assert.Equal(new[] { "Operating mode", "Container volume", "Filling level", "Tag", "S factor", "S factor scaling", "Tank", "Container", "Medium", "Display" },
				CParameterListRow.createRows(root, new IAddOnListViewColumn[0]).Select(r => r.name));
		}

		/// <summary>
		/// The 5006 converts from version 3.10 to 3.00 and back as the command line's /converttoversion
		/// asks the kernel, text line 5 (82) carried over; a version the module lacks (2.10) is
		/// refused. The module's conversion (CMain.ConvertVersion) first builds its resource manager
		/// (CStaticLanguage), a WPF class that Mono cannot load: the test's copy leaves its link out.
		/// </summary>
		[Fact]
		public void trovis5006_convertsBetweenItsVersionsFromTheCommandLine()
		{
			open("Trovis5006Database", "Trovis5006", "SdcSSP5GUI", "<Row><Cell>CONVERSION</Cell><Cell>=12(&amp;1," + links(73, 89) + ",&amp;5)</Cell></Row>", "");
			parameter(82).setProcessed("TEXT5");
			foreach (int nVersion in new[] { 300, 310 })
			{
				Assert.True(new CCommandLineJobs(m_acm, new CCommandLineParser(new[] { "/converttoversion", nVersion.ToString() })).run());
				Assert.Equal(nVersion, m_acm.database.versionTable.currentVersionNr);
				Assert.Equal("TEXT5", parameter(82).getProcessed());
			}
			Assert.False(new CCommandLineJobs(m_acm, new CCommandLineParser(new[] { "/converttoversion", "210" })).run());
			Assert.Equal(310, m_acm.database.versionTable.currentVersionNr);
		}

		/// <summary>
		/// The module's menu as the main window shows it, run through the kernel: the 5007's entries
		/// open the module's windows, so the test's copy gives the first entry the container update
		/// (CMain.updateContainerData) with the arguments of its post-edit link.
		/// </summary>
		[Fact]
		public void trovis5007_menuEntryRunsItsFunction()
		{
			// the container (5-17), a characteristic of 2 points, its points (18-21); the menu entry's are all media data (to 49)
			open("Trovis5007Database", "Trovis5007", "SdcSSP5GUI",
				"<Cell>=5(" + links(5, 17) + ",2," + links(18, 49) + ")</Cell>", "<Cell>=3(&amp;50," + links(5, 17) + ",2," + links(18, 21) + ")</Cell>");
			List<CModuleMenuEntry> entries = CModuleMenuEntry.createEntries(m_acm.database.currentMenuTable);
			Assert.Equal(2, entries.Count);
			Assert.DoesNotContain(entries, e => e.isSeparator || e.isButton);

			// offline (50), a standing cylinder of 2 m diameter (10) and 5 m height (11)
			parameter(10).Value = "2000";
			parameter(11).Value = "5000";
			m_acm.executeMENUEntryFunction(entries[0].index);

			Assert.Equal(5 * Math.PI, parameter(12).doubleValue, 6);
		}

		/// <summary>Modules whose linked functions open the module's windows: their data is compiled, loaded, written and read.</summary>
		[Theory]
		[InlineData("Trovis5007Database", "Trovis5007")]
		[InlineData("Trovis500xDatabase", "Trovis500x")]
		[InlineData("Trovis5757_7Database", "Trovis5757_7")]
		[InlineData("TrovisGSMDatabase", "TrovisGSM")]
		public void controllerModule_readWrite(string a_strDatabase, string a_strModuleKey)
		{
			open(a_strDatabase, a_strModuleKey, "SdcSSP5GUI");
			writeAndReadBack(3, "12.5", "1.0");
		}

		/// <summary>The program's family installs each shipped definition as a module with its settings and version file.</summary>
		[Fact]
		public void shippedFamily_installsEveryDefinition()
		{
			string strProgram = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Program");
			CTurboDataSet family = new CTurboDataSet();
			family.readXml(Path.Combine(strProgram, "FamilyConfig_TROVIS.xml"));
			CTurboDataTable modules = family.getTable("_Modules");

			Assert.Equal(Directory.GetFiles(Path.Combine(strProgram, "Databases"), "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(s => s),
				modules.rows.Select(r => r["Database"]).OrderBy(s => s));
			foreach (var row in modules.rows)
			{
				string strModuleDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, row["Directory"]);
				Assert.True(File.Exists(Path.Combine(strModuleDir, "ModuleConfig_" + row["ModuleKey"] + ".xml")), row["ModuleKey"]);
				Assert.True(File.Exists(Path.Combine(strModuleDir, row["Database"] + "_version.xml")), row["ModuleKey"]);
				Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages", row["Database"] + "_eng.xml")), row["ModuleKey"]);
			}
		}

		// The database functions the shipped definitions link: one linked function per
		// module family evaluated through its link, and every listed function called by a link.

		/// <summary>The permissible height's post-edit (CMain.updateContainerDataByPermissibleHeight) gives the permissible volume and filling limit of the tank.</summary>
		[Fact]
		public void trovis5007_permissibleHeightPostEditComputesTheTank()
		{
			open("Trovis5007Database", "Trovis5007", "SdcSSP5GUI");
			// offline (50), a standing cylinder of 2 m diameter (10) and 5 m height (11), permissible height 2.5 m (14)
			parameter(10).Value = "2000";
			parameter(11).Value = "5000";
			parameter(14).Value = "2.5";
			parameter(14).postEdit(new IDelayedOperation[0]);

			Assert.Equal(5 * Math.PI, parameter(12).doubleValue, 6);
			Assert.Equal(2.5 * Math.PI, parameter(15).doubleValue, 6);
			Assert.Equal(5000, parameter(16).doubleValue, 6);
		}

		/// <summary>The media database's SIF reads the medium for density correction (56) of an automatic density calculation (55) as the device holds it: 0 is argon.</summary>
		[Fact]
		public void trovis5007_mediaDatabaseReadsTheMediumForDensityCorrection()
		{
			open("Trovis5007Database", "Trovis5007", "SdcSSP5GUI");
			parameter(55).Value = "1";
			parameter(56).Value = "0";
			CTV4Directory media = m_acm.database.directoryTable.directories.Values.Cast<CTV4Directory>().Single(d => d.hasSIF && d.SIFClassName.StartsWith("CUserDatabaseMediaSIF;"));
			media.sif.updateToSIF();

			var info = ((IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services.IUserDatabaseMediaInfoTrovisViewService)sifDataCore(media)).GetCurrentMediumInfo();
			Assert.Equal(IXRIRIO.StandardTrovis5007_TV4.Media.EDensityMedium.AR, info.mediumForDensityCorrection);
		}

		/// <summary>The manual input's range (CRange.RangeInputManual) offers the outputs that serve controller 1.</summary>
		[Fact]
		public void trovis6495_manualInputRangeFollowsTheOutputAssignments()
		{
			open("Trovis6495Database", "Trovis6495", "SdcSSP5GUI");
			Assert.Equal("0;6", parameter(18).rangeString);
			// output 2 serves controller 1, output 3 controller 2
			parameter(11).Value = "1";
			parameter(12).Value = "22";
			Assert.Equal("0;2;6", parameter(18).rangeString);
		}

		/// <summary>The travel limit's range (TrovisCommonTools3's CKTRangeInvalidFlag.checkKTRangeWithFlag) is the linked range, or the value alone once the item is flagged.</summary>
		[Fact]
		public void trovisPositioner_travelLimitRangeCollapsesWhenFlagged()
		{
			open("TrovisPositionerDatabase", "TrovisPositioner", "SdcHARTGUI");
			Assert.Equal(1000, parameter(8).maxValue);
			parameter(8).Value = "250";
			parameter(8).setKTFlag(true);
			Assert.Equal(250, parameter(8).minValue);
			Assert.Equal(250, parameter(8).maxValue);
		}

		/// <summary>
		/// Every function a shipped definition lists is called by a link. Left: the 5757-7's two edit
		/// functions, which have the form of a tree permission (a bool from the items alone) that the
		/// compiler does not call as an edit.
		/// </summary>
		[Fact]
		public void shippedDefinitions_linkEveryListedFunction()
		{
			string[] unlinked = { "IXRIRIO.Trovis5757_7_TV4.CEdit.EditBinaryOutput", "IXRIRIO.Trovis5757_7_TV4.CEdit.EditTravelTime" };
			foreach (string strFile in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Program", "Databases"), "*.xml"))
			{
				CTurboDataSet definition = new CTurboDataSet();
				definition.readXml(strFile);
				var tables = Enumerable.Range(0, definition.getTableCount()).Select(i => definition.getTable(i)).ToList();
				string strLinks = string.Join("\n", tables.Where(t => !t.name.StartsWith("_FUNCTION")).SelectMany(t => Enumerable.Range(0, t.getRowCount()).SelectMany(t.getRow)));
				foreach (var row in tables.Where(t => t.name.StartsWith("_FUNCTION")).SelectMany(t => t.rows).Where(r => !unlinked.Contains(r["Name"])))
				{
					Assert.True(strLinks.Contains("=" + row["ID"] + "("), Path.GetFileName(strFile) + ": " + row["Name"]);
				}
			}
		}

		// ---- The shipped SIF directories: their data cores, items and GUIs ----

		/// <summary>
		/// The GUI type named by a SIF: a class of that name in the assembly that implements IfSIF4GUI,
		/// as CWPF_SIFWrapper and CMultiSIF_WPFGUI look it up.
		/// </summary>
		private static void assertSifGui(string a_strAssembly, string a_strGuiTypeName)
		{
			Assert.True(CMonoTrovisView4LogicProvider.findClass(a_strAssembly, a_strGuiTypeName, "IfSIF4GUI") != null, a_strGuiTypeName + " in " + a_strAssembly);
		}

		/// <summary>The data core of the directory's SIF (the kernel's wrapper keeps it to itself).</summary>
		private static object sifDataCore(CTV4Directory a_directory)
		{
			return typeof(CSIFWrapper).GetField("m_IfSIFDataCore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(a_directory.sif);
		}

		/// <summary>Every SIF directory of the module has its data core, takes its items and names a GUI; a multi SIF's components too.</summary>
		[Theory]
		[InlineData("TrovisPositionerDatabase", "TrovisPositioner", "SdcHARTGUI")]
		[InlineData("Trovis5007Database", "Trovis5007", "SdcSSP5GUI")]
		[InlineData("Trovis500xDatabase", "Trovis500x", "SdcSSP5GUI")]
		[InlineData("Trovis379xDatabase", "Trovis379x", "SdcSSP5GUI")]
		[InlineData("Trovis5006Database", "Trovis5006", "SdcSSP5GUI")]
		[InlineData("Trovis5757_7Database", "Trovis5757_7", "SdcSSP5GUI")]
		[InlineData("Trovis6495Database", "Trovis6495", "SdcSSP5GUI")]
		[InlineData("TrovisGSMDatabase", "TrovisGSM", "SdcSSP5GUI")]
		public void shippedSifDirectory_createsItsDataCoreAndNamesItsGui(string a_strDatabase, string a_strModuleKey, string a_strSdcLibrary)
		{
			open(a_strDatabase, a_strModuleKey, a_strSdcLibrary);
			CTV4Directory[] directories = m_acm.database.directoryTable.directories.Values.Cast<CTV4Directory>().Where(d => d.hasSIF).ToArray();
			Assert.NotEmpty(directories);
			foreach (CTV4Directory directory in directories)
			{
				string[] classNames = directory.SIFClassName.Split(';');
				Assert.Equal(2, classNames.Length);
				object dataCore = sifDataCore(directory);
				Assert.Equal(classNames[0], dataCore.GetType().Name);
				// the items it is handed, as the kernel hands them when it connects
				directory.sif.updateToSIF();
				assertSifGui(directory.SIFAssemblyName, classNames[1]);
				Assert.True(!(dataCore is CMultiSIF multiSif) || multiSif.sifComponentsInformation.Any(), a_strDatabase + ": a multi SIF without components");
				foreach (CMultiSIFComponentsInfo component in (dataCore as CMultiSIF)?.sifComponentsInformation ?? new CMultiSIFComponentsInfo[0])
				{
					Assert.Equal(component.sifDataCoreTypeName, component.sifDataCore.GetType().Name);
					assertSifGui(component.sifAssemblyName, component.sifGuiTypeName);
				}
			}
		}

		/// <summary>
		/// An SSP device holding each item (communication ID, SSP type, value) at an address of its own,
		/// and the device file that names them, with the further items whose commands are given (an index
		/// the link keeps, $[Virtual]$, or an address that holds such an index); the SSP link's connection
		/// leads to this device.
		/// </summary>
		private string sspDevice(IEnumerable<(string id, string type, byte[] value)> a_items, params (string id, string type, string command)[] a_commandItems)
		{
			CDeviceTestTools.useLanguageFilesOf(typeof(IXRIRIO.SSP.CSSP));
			CSSPDevice device = new CSSPDevice();
			CSSPDeviceConnection.device = device;
			CTurboDataSet file = new CTurboDataSet("DEVICE");
			CTurboDataTable types = CDeviceTestTools.table("PARAM_TYPE", new[] { "ID", "Type", "Conversion" });
			CTurboDataTable commands = CDeviceTestTools.table("COMMANDS", new[] { "ID", "CommandRead", "CommandWrite", "CmdType", "Details", "ReadTimeout", "WriteTimeout" });
			file.addTable(types);
			file.addTable(commands);
			byte nAddress = 0;
			foreach (var item in a_items.Select(i => (i.id, i.type, i.value, command: (string)null)).Concat(a_commandItems.Select(i => (i.id, i.type, value: (byte[])null, i.command))))
			{
				string strCommand = item.command;
				if (strCommand == null)
				{
					byte[] address = { 0, 7, 0, 1, ++nAddress, 0 };
					device.setValue(address, item.value);
					strCommand = string.Join(",", address);
				}
				types.addRow(new[] { item.id, item.type, "" });
				file.addTable(CDeviceTestTools.table("STRUCT_" + item.id, new[] { "ID", "Parameter" }, new[] { "0", item.id }));
				commands.addRow(new[] { item.id, strCommand, strCommand, "RW", "STRUCT_" + item.id, "500", "500" });
			}
			string strFile = Path.Combine(m_strDir, "device.xml");
			file.saveXml(strFile);
			return strFile;
		}

		/// <summary>
		/// Reads the directory's SIF as the kernel reads a SIF (the SIF given the link and its items,
		/// then read): over the SSP link from the device of the file.
		/// </summary>
		private static void readSifOverSsp(CTV4Directory a_directory, string a_strFile)
		{
			CDirectConnectionWrapper link = new CDirectConnectionWrapper();
			try
			{
				link.connectToServer(null);
				link.setScmTypeName("SSP");
				link.connection = "COM1;ReflectionLoad:SerialDevice:CSSPDeviceConnection";
				link.setCommunicationParameters(new SortedList<string, string> { { "databasefilename", a_strFile } });
				link.connectToDevice();
				a_directory.sif.setCommunication(link);
				a_directory.sif.updateToSIF();
				TParameterErrorInfo error = a_directory.sif.read((a_nProgress, a_error, a_strText) => { });
				Assert.False(error.hasError, error.errorText);
				link.disconnectFromDevice();
			}
			finally
			{
				link.disconnectFromServer();
			}
		}

		/// <summary>
		/// The positioner's diagnosis reads its stroke test reports and its histogram over the SSP link from
		/// an SSP device, whose file gives the items they read; each report's index (each histogram set's
		/// object and indices) is written before its data is read.
		/// </summary>
		[Fact]
		public void positionerReportSifs_readTheirItemsThroughTheSspLink()
		{
			open("TrovisPositionerDatabase", "TrovisPositioner", "SdcHARTGUI");
			// report k of the FST holds 10 (k + 1), of the PST 20 (k + 1), each an Intel WORD; the first report is valid
			string strFile = sspDevice(new[] { new { name = "FST", values = 10, factor = 10 }, new { name = "PST", values = 7, factor = 20 } }.SelectMany(report => new[] {
				(report.name + "ReportIndex", "INTEL WORD", new byte[] { 0, 0 }),
				(report.name + "ReportData", "BYTEARRAY:" + 2 * report.values, Enumerable.Range(1, report.values).SelectMany(k => new[] { (byte)(report.factor * k), (byte)0 }).ToArray()),
				(report.name + "Valid", "BYTEARRAY:1", new byte[] { 1 }),
				(report.name + "WriteProtected", "BYTEARRAY:1", new byte[] { 0 }),
				(report.name + "Reference", "BYTEARRAY:1", new byte[] { 0 }),
				(report.name + "Related", "BYTEARRAY:2", new byte[] { 0xFF, 0xFF }) }).Concat(new[] {
				// each set of the histogram: interval k holds 5 (k + 1), an Intel WORD
				("HistogramObjectID", "INTEL WORD", new byte[] { 0, 0 }),
				("HistogramFirstIndex", "INTEL WORD", new byte[] { 0, 0 }),
				("HistogramLastIndex", "INTEL WORD", new byte[] { 0, 0 }),
				("HistogramReadValues", "BYTEARRAY:10", Enumerable.Range(1, 5).SelectMany(k => new[] { (byte)(5 * k), (byte)0 }).ToArray()) }));
			CTV4Directory diagnosis = m_acm.database.directoryTable.directories.Values.Cast<CTV4Directory>().Single(d => d.hasSIF);
			readSifOverSsp(diagnosis, strFile);

			// the FST's values are the parameters from 1100 on, its valid flag 1114; the PST's from 1200 on
			Assert.Equal(new[] { "10", "20", "30" }, new[] { 1100, 1101, 1102 }.Select(n => parameter(n).getProcessed()));
			Assert.Equal("1", parameter(1114).Value);
			Assert.Equal(new[] { "20", "140" }, new[] { 1200, 1206 }.Select(n => parameter(n).getProcessed()));
			// the histogram's 8 sets of 5 intervals are the parameters of its object (1) from 1 << 16 on, each set read
			Assert.Equal(new[] { "5", "25", "5", "25" }, new[] { 0, 4, 35, 39 }.Select(n => parameter(1 << 16 | n).getProcessed()));

			// the full stroke test's report view, as its layout file gives it, shows the report read
			CReportSif fst = (CReportSif)((CMultiSIF)sifDataCore(diagnosis)).sifComponentsInformation.First().sifDataCore;
			string strDeltaP = ((CLString)fst.ReportViewDataModel.mainTable.layoutEntries[2].Value.entryValue).rawValue;
			Assert.Equal("Delta p: 30", new CBaseValueResolver(fst.ReportViewDataModel.rm, fst.ReportViewLinkResolver).parseText(strDeltaP, true));
		}

		/// <summary>
		/// The 6495's diagnosis (a multi SIF) holds the event log: it reads the ring over the SSP link, each
		/// field's range of entries from the address its first index selects, with the read limit of the
		/// module's protocol table, and puts the entries, newest first, into the log's parameters.
		/// </summary>
		[Fact]
		public void trovis6495_diagnosisReadsItsEventLogThroughTheSspLink()
		{
			open("Trovis6495Database", "Trovis6495", "SdcSSP5GUI");
			// three entries logged: entry k has the code 10 k (WORD) and the time stamp 900 + 10 k (DWORD), Intel; the device time is 1000
			Func<int, IEnumerable<byte>> word = n => new[] { (byte)n, (byte)(n >> 8) };
			string strFile = sspDevice(new[] {
				("EventLoggingTotalCounter", "INTEL WORD", word(3).ToArray()),
				("EventLoggingDeviceTime", "INTEL DWORD", BitConverter.GetBytes(1000)) },
				("EventLoggingObjectID", "INTEL WORD", "$[Virtual]$"),
				("EventLoggingFirstIndex", "INTEL WORD", "$[Virtual]$"),
				("EventLoggingLastIndex", "INTEL WORD", "$[Virtual]$"),
				("EventLoggingReadValues", "BYTEARRAY", "0,7,0,2,$[EventLoggingFirstIndex]$,$[EventLoggingLastIndex]$"));
			CSSPDeviceConnection.device.setValue(new byte[] { 0, 7, 0, 2 }.Concat(word(1000)).Concat(word(1002)).ToArray(), new[] { 10, 20, 30 }.SelectMany(word).ToArray());
			CSSPDeviceConnection.device.setValue(new byte[] { 0, 7, 0, 2 }.Concat(word(1100)).Concat(word(1102)).ToArray(), new[] { 910, 920, 930 }.SelectMany(BitConverter.GetBytes).ToArray());
			// the module's communication parameters reach the link with the connection
			Guid guid = Guid.NewGuid();
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginConnectToDevice(guid, cb, false, null)));
			CTV4Directory diagnosis = m_acm.database.directoryTable.directories.Values.Cast<CTV4Directory>().Single(d => d.hasSIF);
			readSifOverSsp(diagnosis, strFile);
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginDisconnectFromDevice(guid, cb, null)));

			Assert.Equal(new[] { "30", "20", "10" }, new[] { 1000, 1001, 1002 }.Select(n => parameter(n).getProcessed()));
			Assert.Equal(new[] { "930", "920", "910" }, new[] { 1100, 1101, 1102 }.Select(n => parameter(n).getProcessed()));
		}

		/// <summary>
		/// The 5006 container's fill level curve (a line/XY self-read SIF) reads the heights and volumes
		/// of the fill level table over the SSP link and draws the volumes over the heights.
		/// </summary>
		[Fact]
		public void trovis5006_fillLevelCurveReadsTheTableThroughTheSspLink()
		{
			open("Trovis5006Database", "Trovis5006", "SdcSSP5GUI");
			// point k lies at k * 100 mm and holds k * 10 in 0.1 m³, Intel WORDs
			Func<int, IEnumerable<byte>> word = n => new[] { (byte)n, (byte)(n >> 8) };
			string strFile = sspDevice(new[] {
				("FillLevelTableFirst", "INTEL WORD", new byte[] { 0, 0 }),
				("FillLevelTableLast", "INTEL WORD", new byte[] { 0, 0 }),
				("FillLevelTableHeights", "BYTEARRAY:32", Enumerable.Range(1, 16).SelectMany(k => word(k * 100)).ToArray()),
				("FillLevelTableVolumes", "BYTEARRAY:32", Enumerable.Range(1, 16).SelectMany(k => word(k * 10)).ToArray()) });
			readSifOverSsp(fillLevelCurve(), strFile);
			assertFillLevelCurveOfTheTestTable();
		}

		/// <summary>The 5006's fill level curve directory.</summary>
		private CTV4Directory fillLevelCurve()
		{
			return m_acm.database.directoryTable.directories.Values.Cast<CTV4Directory>().Single(d => d.SIFClassName.StartsWith("CLineXYSelfReadSIF"));
		}

		/// <summary>The curve holds the tests' table: point k at k * 100 mm with k * 10 in 0.1 m³.</summary>
		private void assertFillLevelCurveOfTheTestTable()
		{
			CPointLineGraphInfo graph = ((CLineXYSelfReadSIF)sifDataCore(fillLevelCurve())).graphInfos.Single();
			Assert.Equal(Enumerable.Range(1, 16).Select(k => k / 10.0), graph.dataCore.graphPoints.Select(p => Math.Round(p.x, 3)));
			Assert.Equal(Enumerable.Range(1, 16).Select(k => (double)k), graph.dataCore.graphPoints.Select(p => Math.Round(p.y, 3)));
		}

		/// <summary>Writes the items over the link of the connection GUI the module opened, as one group.</summary>
		private static void writeOverTheModulesLink(CReadWriteParameter[] a_items)
		{
			IRemoteClientConnection link = ((CMonoTrovisView4LogicProvider)CTV4ApplicationControlManager.provider).sdcGUI.remoteClientConnection;
			link.writeGroupAsync("items", a_items);
			CDeviceTestTools.waitFor(a_items);
			link.clearGroup("items");
		}

		/// <summary>
		/// The 5006 connected as its connection GUI connects (the SSP link on the in-process server, the
		/// port leading to the serial device stand-in, the program's folder searched for the device file
		/// that the module's protocol table names): the whole device is written with the test's values
		/// and read back, at the service level, so with the Diagnosis' event log (empty on the stand-in)
		/// and the fill level curve, whose table the test writes over the same link.
		/// </summary>
		[Fact]
		public void trovis5006_writesAndReadsTheWholeDeviceOverItsOwnLink()
		{
			CDeviceTestTools.useLanguageFilesOf(typeof(IXRIRIO.SSP.CSSP));
			CSSPDeviceConnection.device = new CSSPDevice();
			m_nUserLevel = 1;
			// the test's copy drops the root's check before download (CMain.CheckBeforeDownload_210), which opens the module's overview window
			open("Trovis5006Database", "Trovis5006", null, "<Cell>=5()</Cell>", "<Cell></Cell>");
			string[] values = { "2", "4711", "125", "TV5006", "0.5", "1", "3", "12.5", "40", "45", "1", "7.5", "0.75" };
			for (int i = 0; i < values.Length; i++)
			{
				parameter(i + 1).Value = values[i];
			}
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginWriteCompleteDevice(cb, null, false)));
			// the fill level table: point k at k * 100 mm holds k * 10 in 0.1 m³, Intel WORDs
			Func<int, string> points = a_nFactor => BitConverter.ToString(Enumerable.Range(1, 16).SelectMany(k => BitConverter.GetBytes((ushort)(k * a_nFactor))).ToArray()).Replace("-", "");
			CReadWriteParameter[] table = {
				new CReadWriteParameter { id = "FillLevelTableHeights", data = points(100) },
				new CReadWriteParameter { id = "FillLevelTableVolumes", data = points(10) } };
			Guid guid = Guid.NewGuid();
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginConnectToDevice(guid, cb, false, null)));
			writeOverTheModulesLink(table);
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginDisconnectFromDevice(guid, cb, null)));
			for (int i = 0; i < values.Length; i++)
			{
				parameter(i + 1).Value = parameter(i + 1).defaultValue;
			}

			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginReadCompleteDevice(cb, null)));
			Assert.Equal(values, Enumerable.Range(1, values.Length).Select(n => parameter(n).Value));
			assertFillLevelCurveOfTheTestTable();
		}

		/// <summary>
		/// The positioner connected as SdcHARTGUI connects, over the HART link with the device file that
		/// its protocol table names, on a HART device that holds zeros until written: Device > Write
		/// writes its parameters, its diagnosis' items are written over the link, and Device > Read reads
		/// all of them back, the diagnosis' stroke test report and one histogram set too.
		/// </summary>
		[Fact]
		public void trovisPositioner_writesAndReadsItsDeviceOverItsHartLink()
		{
			CDeviceTestTools.useLanguageFilesOf(typeof(IXRIRIO.HART.CHART));
			CHARTDeviceConnection.device = new CHARTDevice();
			open("TrovisPositionerDatabase", "TrovisPositioner", null);
			// the diagnosis is read from the service level on
			m_acm.database.userLevel = 1;
			Guid guid = Guid.NewGuid();
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginConnectToDevice(guid, cb, false, null)));
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginReadCompleteDevice(cb, null)));
			Assert.Equal("0.0", parameter(3).getProcessed());

			string[] values = { "Rotary", "123.4", "56.7", "POS42" };
			for (int i = 0; i < values.Length; i++)
				parameter(i + 1).setProcessed(values[i]);
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginWriteCompleteDevice(cb, null, false)));
			// the first full stroke test report holds 7 (k + 1) in its value k, valid; set 2 of the histogram 3 (k + 1) in its interval k, Intel WORDs
			CReadWriteParameter[] items = {
				new CReadWriteParameter() { id = "$[Write:FSTReportIndex=0]$FSTReportData", data = string.Concat(Enumerable.Range(1, 10).Select(k => (7 * k).ToString("X2") + "00")) },
				new CReadWriteParameter() { id = "FSTValid", data = "01" },
				new CReadWriteParameter() { id = "$[Write:HistogramObjectID=1]$$[Write:HistogramFirstIndex=10]$$[Write:HistogramLastIndex=14]$HistogramReadValues", data = string.Concat(Enumerable.Range(1, 5).Select(k => (3 * k).ToString("X2") + "00")) } };
			writeOverTheModulesLink(items);
			Assert.All(items, item => Assert.False(item.error.hasError, item.error.errorText));

			string[] others = { "Linear", "1.0", "1.0", "TAG" };
			for (int i = 0; i < values.Length; i++)
				parameter(i + 1).setProcessed(others[i]);
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginReadCompleteDevice(cb, null)));
			Assert.Equal(values, new[] { 1, 2, 3, 4 }.Select(n => parameter(n).getProcessed()));
			Assert.Equal(new[] { "7", "14", "70" }, new[] { 1100, 1101, 1109 }.Select(n => parameter(n).getProcessed()));
			Assert.Equal("1", parameter(1114).Value);
			Assert.Equal(new[] { "0", "3", "15", "0" }, new[] { 9, 10, 14, 15 }.Select(n => parameter(1 << 16 | n).getProcessed()));
			Assert.Equal(AsyncCommResult.Succeeded, KernelTests.run(cb => m_acm.beginDisconnectFromDevice(guid, cb, null)));
		}
	}

	/// <summary>
	/// The program's platform provider as DeviceDataTests run it under Mono, where WPF does not exist: an
	/// assembly with WPF views would not load its types (and one that names a WPF attribute breaks the
	/// kernel's later look at the loaded assemblies), so a SIF's classes are looked up in the assembly
	/// files' metadata (System.Reflection.Metadata) by the program's rule: a class of that name
	/// implementing IfSIF4DataCore in the named assembly, else in the one with the "Standard" prefix;
	/// only the data core's assembly is loaded. The SIF's wrapper is the kernel's own, without the WPF GUI.
	/// </summary>
	internal class CMonoTrovisView4LogicProvider : CWindowsTrovisView4LogicProvider, ITrovisView4LogicProvider
	{
		/// <summary>
		/// The full name of the class a_strClass of the assembly when it or a base class implements the
		/// interface of that name, else null.
		/// </summary>
		internal static string findClass(string a_strAssembly, string a_strClass, string a_strInterface)
		{
			string strFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileNameWithoutExtension(a_strAssembly) + ".dll");
			if (!File.Exists(strFile))
				return null;
			using (PEReader pe = new PEReader(File.OpenRead(strFile)))
			{
				MetadataReader md = pe.GetMetadataReader();
				foreach (TypeDefinitionHandle handle in md.TypeDefinitions)
				{
					TypeDefinition type = md.GetTypeDefinition(handle);
					if (md.GetString(type.Name) == a_strClass && (type.Attributes & TypeAttributes.Interface) == 0)
						return implements(md, type, a_strInterface) ? md.GetString(type.Namespace) + "." + a_strClass : null;
				}
			}
			return null;
		}

		private static bool implements(MetadataReader a_md, TypeDefinition a_type, string a_strInterface)
		{
			foreach (InterfaceImplementationHandle handle in a_type.GetInterfaceImplementations())
			{
				if (typeName(a_md, a_md.GetInterfaceImplementation(handle).Interface) == a_strInterface)
					return true;
			}
			if (a_type.BaseType.IsNil)
				return false;
			EntityHandle baseType = a_type.BaseType;
			if (baseType.Kind == HandleKind.TypeSpecification)
			{
				// a generic base: GENERICINST, CLASS, then the generic type's TypeDefOrRef coded index
				BlobReader blob = a_md.GetBlobReader(a_md.GetTypeSpecification((TypeSpecificationHandle)baseType).Signature);
				blob.ReadByte();
				blob.ReadByte();
				baseType = blob.ReadTypeHandle();
			}
			if (baseType.Kind == HandleKind.TypeDefinition)
				return implements(a_md, a_md.GetTypeDefinition((TypeDefinitionHandle)baseType), a_strInterface);
			TypeReference reference = a_md.GetTypeReference((TypeReferenceHandle)baseType);
			if (reference.ResolutionScope.Kind != HandleKind.AssemblyReference)
				return false;
			string strAssembly = a_md.GetString(a_md.GetAssemblyReference((AssemblyReferenceHandle)reference.ResolutionScope).Name);
			return findClass(strAssembly, a_md.GetString(reference.Name), a_strInterface) != null;
		}

		/// <summary>The name of a type handle of the metadata.</summary>
		private static string typeName(MetadataReader a_md, EntityHandle a_handle)
		{
			if (a_handle.Kind == HandleKind.TypeDefinition)
				return a_md.GetString(a_md.GetTypeDefinition((TypeDefinitionHandle)a_handle).Name);
			if (a_handle.Kind == HandleKind.TypeReference)
				return a_md.GetString(a_md.GetTypeReference((TypeReferenceHandle)a_handle).Name);
			return "";
		}

		/// <summary>The connection GUI that the kernel created last.</summary>
		internal ISdcBaseGUI sdcGUI { get; private set; }

		/// <summary>
		/// The shipped connection GUIs are WPF dialogs: in SdcHARTGUI's and SdcSSP5GUI's place the
		/// test's, connected as they connect (the in-process server's HART or SSP module), on the device
		/// stand-in.
		/// </summary>
		ISdcBaseGUI ITrovisView4LogicProvider.createCommunicationInterface(string a_strLibrary)
		{
			sdcGUI = a_strLibrary == "SdcHARTGUI" ? new CDemoSdcGUI("HART", "COM1;ReflectionLoad:SerialDevice:CHARTDeviceConnection")
				: a_strLibrary == "SdcSSP5GUI" ? new CDemoSdcGUI("SSP", "COM1;ReflectionLoad:SerialDevice:CSSPDeviceConnection")
				: createCommunicationInterface(a_strLibrary);
			return sdcGUI;
		}

		IfSIF4DataCore ITrovisView4LogicProvider.createSIFDataCore(string a_strCoreTypeName, string a_strAssemblyName)
		{
			foreach (string strAssembly in new[] { a_strAssemblyName, "Standard" + a_strAssemblyName })
			{
				string strType = findClass(strAssembly, a_strCoreTypeName, "IfSIF4DataCore");
				if (strType != null)
					return (IfSIF4DataCore)Activator.CreateInstance(Assembly.Load(Path.GetFileNameWithoutExtension(strAssembly)).GetType(strType, true));
			}
			throw new Exception("Das SIF " + a_strCoreTypeName + " in " + a_strAssemblyName + " konnte nicht gefunden werden.");
		}

		CSIFWrapper ITrovisView4LogicProvider.createSIFWrapper(IBaseDirectory a_directory, IApplicationInfo a_appInfo)
		{
			return new CSIFWrapper(a_directory, a_appInfo);
		}
	}
}

