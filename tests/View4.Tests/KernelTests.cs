using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreSCS;
using IXRIRIO.TroDatabaseCompiler;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4;
using IXRIRIO.View4.FileCompareAddOn;
using Xunit;

namespace View4.Tests
{
	/// <summary>
	/// The kernel as the program creates it: the platform provider, the module's compiled database
	/// (its classes derive from the kernel's, TrovisView4Logic), loaded by a CDatabaseLoader for
	/// the module key the settings install (Test\KernelModule), with the device link that the
	/// database's _SDC table names (CDemoSdcGUI below: CoreSCS in-process with DemoSCM2).
	/// </summary>
	public class KernelTests : IDisposable
	{
		private static readonly Lazy<Type> s_databaseType = new Lazy<Type>(compileDatabase);
		internal static Type databaseType { get { return s_databaseType.Value; } }
		private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "kernel_" + Guid.NewGuid().ToString("N"));
		private CTV4ApplicationControlManager m_acm;
		private static string s_strUserInput;

		private static Type compileDatabase()
		{
			string strDir = Path.Combine(Path.GetTempPath(), "kerneldb_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strDir);
			CCompiler compiler = new CCompiler(CCompiler.TargetPlatform.TROVIS_VIEW);
			compiler.loadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "KernelDatabase.xml"));
			compiler.generateSourceCode(Path.Combine(strDir, "KernelDatabase.cs"), new[] { "TrovisView4Logic" }, "1.0.0.0");
			compiler.compileToFile(false);
			return Assembly.LoadFrom(Path.Combine(strDir, "KernelDatabase.dll")).GetTypes().Single(t => t.Name == "CDatabase");
		}

		public KernelTests()
		{
			Directory.CreateDirectory(m_strDir);
			CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
			CTV4ApplicationControlManager.provider = new CWindowsTrovisView4LogicProvider();
			CCoreSCS.provider = new CWindowsCoreSCSProvider();
			// The main window's edit dialog: the user enters 7.0 %, or with nothing to enter accepts the value shown.
			s_strUserInput = "7.0";
			CTV4ValueParameter.editDelegate = (a_parameter, a_node, a_delayed) =>
			{
				if (s_strUserInput != null)
				{
					a_parameter.setProcessed(s_strUserInput);
				}
				return (CSimpleEditActionResult)true;
			};
			ITrovisView4DatabaseLoader loader = (ITrovisView4DatabaseLoader)Activator.CreateInstance(
				typeof(CTestDatabaseLoader<>).MakeGenericType(s_databaseType.Value), "KernelModule", "eng", -1, 0, 0);
			loader.beginLoad();
			// A failed load faults the task; applicationControlManager then throws the same exception.
			Assert.True(loader.waitForLoadCompletedAsync().Wait(30000));
			m_acm = loader.applicationControlManager;
		}

		public void Dispose()
		{
			m_acm.Dispose();
			try { Directory.Delete(m_strDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}

		private IBaseTreeNode node(int a_nId)
		{
			return m_acm.database.currentTreeTable.nodeDictionary[a_nId];
		}

		/// <summary>
		/// A new file for a module: the kernel's newFile starts the program again with "/db module"
		/// (followed through the code: it starts the WPF program), whose start is this load.
		/// </summary>
		[Fact]
		public void newFileForModule_hasItsTreeAndDefaults()
		{
			Assert.Equal("KernelModule", m_acm.database.moduleKey);
			Assert.Equal("Test\\KernelModule", m_acm.database.moduleFullKey);
			Assert.Equal(200, m_acm.database.versionTable.currentVersionNr);
			Assert.Same(m_acm.database.currentTreeTable.rootNode, m_acm.currentDirectory);
			Assert.Equal("5.0", node(1).treeItemParameter.getProcessed());
			Assert.False(m_acm.isModified());
		}

		/// <summary>Starts a communication job and waits for its result.</summary>
		internal static AsyncCommResult run(Action<asyncCommunicationDelegate> a_job)
		{
			AsyncCommResult result = AsyncCommResult.Error;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				a_job((a_result, a_bConverted, a_tag) => { result = a_result; done.Set(); });
				Assert.True(done.WaitOne(20000));
			}
			return result;
		}

		[Fact]
		public void editParameter_marksItModified()
		{
			m_acm.currentSelectedTreeNodes.Add(node(1));
			m_acm.editCurrentSelectedTreeNodes();

			Assert.Equal("7.0", node(1).treeItemParameter.getProcessed());
			Assert.True(m_acm.isModified());
			// the upper limit's default and range follow the setpoint
			Assert.Equal(70.0, node(3).treeItemParameter.minValue);
		}

		[Fact]
		public void saveLoadAndSaveAs()
		{
			string strFile = Path.Combine(m_strDir, "first.tro");
			string strCopy = Path.Combine(m_strDir, "copy.tro");
			node(1).treeItemParameter.setProcessed("7.0");
			m_acm.saveFileAs(strFile, (IBaseDirectoryTreeNode)m_acm.database.currentTreeTable.rootNode);
			Assert.Equal(strFile, m_acm.fileName);
			Assert.False(m_acm.isModified());

			node(1).treeItemParameter.setProcessed("9.0");
			m_acm.checkSaveRequiredCallback = () => true;
			m_acm.checkReloadCallback = () => true;
			Assert.True(m_acm.loadFile(strFile));
			Assert.Equal("7.0", node(1).treeItemParameter.getProcessed());

			m_acm.saveFileAs(strCopy, (IBaseDirectoryTreeNode)m_acm.database.currentTreeTable.rootNode);
			Assert.Equal(strCopy, m_acm.fileName);
			node(1).treeItemParameter.setProcessed("9.0");
			Assert.True(m_acm.loadFile(strCopy));
			Assert.Equal("7.0", node(1).treeItemParameter.getProcessed());
		}

		/// <summary>An add-on's start-loading handler cancels the load: the open values stay.</summary>
		[Fact]
		public void loadCancelledAtStart_keepsTheCurrentValues()
		{
			string strFile = Path.Combine(m_strDir, "cancelled.tro");
			m_acm.saveFileAs(strFile, (IBaseDirectoryTreeNode)m_acm.database.currentTreeTable.rootNode);
			node(1).treeItemParameter.setProcessed("9.0");
			m_acm.checkSaveRequiredCallback = () => true;
			m_acm.checkReloadCallback = () => true;
			m_acm.startLoadingFileEvent += (a_sender, a_args) => a_args.cancel = true;

			Assert.False(m_acm.loadFile(strFile));
			Assert.Equal("9.0", node(1).treeItemParameter.getProcessed());
		}

		[Fact]
		public void fileOfTheOtherVersion_isLoadedInItsVersion()
		{
			string strFile = Path.Combine(m_strDir, "v100.tro");
			bool bDirectory, bSelection, bCommunication;
			m_acm.convertVersion(100, out bDirectory, out bSelection, out bCommunication);
			node(1).treeItemParameter.setProcessed("7.0");
			m_acm.saveFileAs(strFile, (IBaseDirectoryTreeNode)m_acm.database.currentTreeTable.rootNode);
			m_acm.convertVersion(200, out bDirectory, out bSelection, out bCommunication);
			node(1).treeItemParameter.setProcessed("9.0");

			m_acm.checkSaveRequiredCallback = () => true;
			m_acm.checkReloadCallback = () => true;
			Assert.True(m_acm.loadFile(strFile));
			Assert.Equal(100, m_acm.database.versionTable.currentVersionNr);
			Assert.Equal("7.0", node(1).treeItemParameter.getProcessed());
		}

		[Fact]
		public void selectionToDefaultMinimumAndMaximum()
		{
			m_acm.currentSelectedTreeNodes.Add(node(1));
			s_strUserInput = null;
			m_acm.setCurrentSelectedTreeNodesToMax();
			Assert.Equal("10.0", node(1).treeItemParameter.getProcessed());
			m_acm.setCurrentSelectedTreeNodesToMin();
			Assert.Equal("0.0", node(1).treeItemParameter.getProcessed());
			m_acm.setCurrentSelectedTreeNodesToDefault();
			Assert.Equal("5.0", node(1).treeItemParameter.getProcessed());
		}

		/// <summary>The list's context menu of a parameter, as the main window asks for it: a separator stands before the default entries.</summary>
		[Fact]
		public void parameterContextMenu_separatesTheDefaultEntries()
		{
			m_acm.currentSelectedTreeNodes.Add(node(1));
			List<CTV4ContextMenuItem.TContextMenuEntryType> types = m_acm.createListViewContextMenuItems(m_acm.currentSelectedTreeNodes, false).Select(a_item => a_item.contextMenuType).ToList();
			Assert.Equal(CTV4ContextMenuItem.TContextMenuEntryType.SeparatorMenu, types[types.IndexOf(CTV4ContextMenuItem.TContextMenuEntryType.SetDefaultValueMenu) - 1]);
		}

		/// <summary>The main window's list of the root, which holds a separator, while a saved file is compared.</summary>
		[Fact]
		public void comparedFile_listsTheSeparatorWithoutValue()
		{
			IBaseDirectoryTreeNode root = (IBaseDirectoryTreeNode)m_acm.database.currentTreeTable.rootNode;
			string strFile = Path.Combine(m_strDir, "saved.tro");
			m_acm.saveFileAs(strFile, root);
			CTroFileComparer comparer = new CTroFileComparer(m_acm.database);
			comparer.loadCompareFiles(new[] { strFile }, false);

			List<CParameterListRow> rows = CParameterListRow.createRows(root, new IAddOnListViewColumn[] { comparer });
			Assert.Equal("", rows.Single(r => r.treeNode.treeItemType == TTreeItemTypes.Separator).addOnColumns[comparer.bindingIndexerName]);
		}

		[Fact]
		public void navigateToDirectory_backAndForward()
		{
			IBaseTreeNode root = m_acm.database.currentTreeTable.rootNode;
			Assert.True(m_acm.openDirectory((IBaseDirectoryTreeNode)node(4)));
			Assert.Same(node(4), m_acm.currentDirectory);
			Assert.True(m_acm.isGoBackPossible);

			m_acm.goBack();
			Assert.Same(root, m_acm.currentDirectory);
			Assert.True(m_acm.isGoForwardPossible);
			m_acm.goForeward();
			Assert.Same(node(4), m_acm.currentDirectory);
		}

		[Fact]
		public void convertToOtherVersion_keepsValues()
		{
			node(1).treeItemParameter.setProcessed("7.0");
			bool bDirectory, bSelection, bCommunication;
			Assert.True(m_acm.convertVersion(100, out bDirectory, out bSelection, out bCommunication));

			Assert.Equal(100, m_acm.database.versionTable.currentVersionNr);
			Assert.Equal("7.0", node(1).treeItemParameter.getProcessed());
		}

		[Fact]
		public void connectReadWriteOnlineAndDisconnect()
		{
			Guid guid = Guid.NewGuid();
			Assert.Equal(AsyncCommResult.Succeeded, run(cb => m_acm.beginConnectToDevice(guid, cb, false, null)));
			Assert.True(m_acm.isDeviceConnectionOpen);

			node(1).treeItemParameter.setProcessed("7.0");
			node(5).treeItemParameter.setProcessed("Automatic");
			Assert.Equal(AsyncCommResult.Succeeded, run(cb => m_acm.beginWriteCompleteDevice(cb, null, false)));

			node(1).treeItemParameter.setProcessed("1.0");
			node(5).treeItemParameter.setProcessed("Off");
			Assert.Equal(AsyncCommResult.Succeeded, run(cb => m_acm.beginReadCompleteDevice(cb, null)));
			Assert.Equal("7.0", node(1).treeItemParameter.getProcessed());
			Assert.Equal("Automatic", node(5).treeItemParameter.getProcessed());
			Assert.Equal(TParameterDataSource.Device, ((ITV4Parameter)node(1).treeItemParameter).parameterSource);

			// online, the current directory's parameters are read cyclically
			node(1).treeItemParameter.setProcessed("1.0");
			m_acm.goOnline();
			Assert.True(SpinWait.SpinUntil(() => m_acm.isOnlineMode, 20000));
			Assert.True(SpinWait.SpinUntil(() => node(1).treeItemParameter.getProcessed() == "7.0", 20000));
			// files stay as they are while online; an edit goes to the device at once
			Assert.Throws<InvalidOperationException>(() => m_acm.saveFileAs(Path.Combine(m_strDir, "online.tro"), (IBaseDirectoryTreeNode)m_acm.database.currentTreeTable.rootNode));
			m_acm.currentSelectedTreeNodes.Add(node(1));
			s_strUserInput = null;
			m_acm.setCurrentSelectedTreeNodesToMax();
			m_acm.goOffline();
			Assert.True(SpinWait.SpinUntil(() => !m_acm.isOnlineMode, 20000));

			Assert.Equal(AsyncCommResult.Succeeded, run(cb => m_acm.beginDisconnectFromDevice(guid, cb, null)));
			Assert.False(m_acm.isDeviceConnectionOpen);

			// the maximum set online is in the device
			node(1).treeItemParameter.setProcessed("1.0");
			Assert.Equal(AsyncCommResult.Succeeded, run(cb => m_acm.beginConnectToDevice(guid, cb, false, null)));
			Assert.Equal(AsyncCommResult.Succeeded, run(cb => m_acm.beginReadCompleteDevice(cb, null)));
			Assert.Equal("10.0", node(1).treeItemParameter.getProcessed());
			Assert.Equal(AsyncCommResult.Succeeded, run(cb => m_acm.beginDisconnectFromDevice(guid, cb, null)));
		}

		/// <summary>A value that changes while the device is written (as a pre-write function sets it) is the device's.</summary>
		[Fact]
		public void valueChangedWhileWriting_isFromTheDevice()
		{
			m_acm.database.pushTV4Action(TTV4Action.WRITE);
			node(1).treeItemParameter.setProcessed("7.0");
			m_acm.database.popTV4Action();

			Assert.Equal(TParameterDataSource.Device, ((ITV4Parameter)node(1).treeItemParameter).parameterSource);
		}

		[Fact]
		public void addOnsOfTheModule_getSettingsAndDatabase()
		{
			// Search is listed for all modules and disabled by this one; the recorder is the module's own.
			CRecorderAddOn addOn = (CRecorderAddOn)Assert.Single(m_acm.addOns);
			Assert.Equal("Right", addOn.otherSettings["Dock"]);
			Assert.Same(m_acm.database, addOn.database);
			Assert.Equal(new[] { 0, 1 }, m_acm.addOnUserLevelFilterDict[addOn]);
			Assert.False(m_acm.addOnVersionFilterDict.ContainsKey(addOn));
		}

		/// <summary>Answers every question with OK or Yes.</summary>
		public class CTestMessageBoxProvider : IMessageBoxProvider
		{
			public ProviderMessageBoxResultEx Show(string a_strText) { return ProviderMessageBoxResultEx.OK; }
			public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption) { return ProviderMessageBoxResultEx.OK; }
			public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons) { return answer(a_buttons); }
			public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon) { return answer(a_buttons); }
			public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton) { return answer(a_buttons); }
			public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton) { return answer(a_buttons); }
			public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc = null, ICollection<KeyValuePair<string, string>> a_translatedDesc = null) { return ProviderMessageBoxResultEx.Button1; }
			public void Show(Exception a_exception) { }
			public void Show(string a_strError, Exception a_exception) { }
			public void setLanguage(string a_strLanguage) { }

			private static ProviderMessageBoxResultEx answer(ProviderMessageBoxButtons a_buttons)
			{
				return a_buttons == ProviderMessageBoxButtons.YesNo || a_buttons == ProviderMessageBoxButtons.YesNoCancel ? ProviderMessageBoxResultEx.Yes : ProviderMessageBoxResultEx.OK;
			}
		}

		/// <summary>The main window's loader, with the test's message boxes.</summary>
		public class CTestDatabaseLoader<TDatabase> : CDatabaseLoader<TDatabase> where TDatabase : CTV4BaseDatabase, new()
		{
			public CTestDatabaseLoader(string a_strModuleKey, string a_strLanguage, int a_nVersionIndex, int a_nSdcProtocolIndex, int a_nUserLevel)
				: base(a_strModuleKey, a_strLanguage, a_nVersionIndex, a_nSdcProtocolIndex, a_nUserLevel)
			{
			}

			protected override IMessageBoxProvider createMessageboxProvider()
			{
				return new CTestMessageBoxProvider();
			}
		}
	}

	/// <summary>
	/// Test add-on (the shipped ones are WPF windows): keeps what the kernel hands it and the
	/// threads that create it and give it the database.
	/// </summary>
	public class CRecorderAddOn : ITV4AddOn
	{
		public IBaseDatabase database;
		public Dictionary<string, string> otherSettings;
		public readonly Thread createThread = Thread.CurrentThread;
		public Thread setDatabaseThread;

		public IList<IAddOnWindow> addOnWindows { get { return null; } }
		public IList<IAddOnMenuItem> addOnMenuItems { get { return null; } }
		public IList<IAddOnToolBarItem> addOnToolBarItems { get { return null; } }
		public IList<IAddOnListViewColumn> addOnListViewColumns { get { return null; } }
		public void setDatabase(IBaseDatabase a_database) { database = a_database; setDatabaseThread = Thread.CurrentThread; }
		public void setOtherSettings(Dictionary<string, string> a_otherSettings) { otherSettings = a_otherSettings; }
		public void startAddOn() { }
		public void startAddOnsCompleted() { }
	}

	/// <summary>
	/// Test stand-in for a connection GUI (the SDC library the test database names): the shipped
	/// ones are WPF dialogs; this one opens CoreSCS in-process, as CSdcBaseGUI does for a local
	/// server, with DemoSCM2 as the device module, or with the module and port that a shipped GUI
	/// sets up after connecting (its setupConnection).
	/// </summary>
	public class CDemoSdcGUI : ISdcBaseGUI, IDisposable
	{
		private IRemoteClientConnection m_connection;
		private readonly string m_strScmTypeName = "IXRIRIO.DemoSCM2.CDemoSCM2, DemoSCM2";
		private readonly string m_strConnection;

		public CDemoSdcGUI()
		{
		}

		/// <summary>
		/// As a shipped GUI sets up its connection: the SCM and port, and the program's folder as the
		/// folder the device files are looked for in.
		/// </summary>
		public CDemoSdcGUI(string a_strScmTypeName, string a_strConnection)
		{
			m_strScmTypeName = a_strScmTypeName;
			m_strConnection = a_strConnection;
		}

		public bool hasAddressingDialog { get { return false; } }
		public bool hasConnectionDialog { get { return false; } }
		public string addressingDialogName { get { return ""; } }
		public string connectionDialogName { get { return ""; } }
		public string[] otherDialogNames { get { return new string[0]; } }
		public IRemoteClientConnection remoteClientConnection { get { return m_connection; } }
		public string serverDialogName { get { return ""; } }
		public string language { get; set; }

		public void showServerDialog(bool a_bShowAlways)
		{
			showServerDialog(a_bShowAlways, "");
		}

		public void showServerDialog(bool a_bShowAlways, string a_strLocalStartReg)
		{
			m_connection = new CDirectConnectionWrapper(2);
			m_connection.connectToServer(null);
			m_connection.setScmTypeName(m_strScmTypeName);
			if (m_strConnection != null)
			{
				m_connection.connection = m_strConnection;
				m_connection.setCommunicationParameters(new SortedList<string, string>() { { "additionalCommDBSearchPath", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) } });
			}
		}

		public void showConnectionDialog() { }
		public string showAddressingDialog(string a_strCurrentAddress) { return a_strCurrentAddress; }
		public void showOtherDeviceDialog(int a_nIndex) { }

		public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
		{
			if (m_connection != null && m_connection.isServerConnected)
			{
				m_connection.setCommunicationParameters(a_communicationParameters);
			}
		}

		/// <summary>Without a connected server empty, as the SDC GUIs' base gives it.</summary>
		public string getCommunicationParameter(string a_strParameterName)
		{
			return m_connection != null && m_connection.isServerConnected ? m_connection.getCommunicationParameter(a_strParameterName) : "";
		}

		public IList<string> getCommunicationParameterNames() { return m_connection.getCommunicationParameterNames(); }
		public string getParameterErrorEnumText(RWParameterErrorEnum a_error) { return a_error.ToString(); }
		public string getParameterErrorText(CReadWriteParameter a_readWriteParameter) { return a_readWriteParameter.error.errorText; }

		public void Dispose()
		{
			if (m_connection != null && m_connection.isServerConnected)
			{
				m_connection.disconnectFromServer();
			}
		}
	}
}
