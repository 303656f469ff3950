using System;
using System.IO;
using System.Threading;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreSCS;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4;
using Xunit;

namespace View4.Tests
{
	/// <summary>
	/// The program's start: the command line as App reads it, and the jobs it names run on the
	/// kernel as the program runs them without a window (/s).
	/// </summary>
	public class View4StartTests : IDisposable
	{
		private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "start_" + Guid.NewGuid().ToString("N"));
		private CTV4ApplicationControlManager m_acm;

		public void Dispose()
		{
			if (m_acm != null)
			{
				m_acm.Dispose();
			}
			try { Directory.Delete(m_strDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}

		[Fact]
		public void commandLine_givesFileModuleUserAndJobs()
		{
			CCommandLineParser parser = new CCommandLineParser(new[] { "/DB", "Mod:3", "/u", "admin:pa:ss", "/l", "deu", "/r", "/w", "/save", "Out.tro", "/export", "Out.xml", "/s", "/im", "In.tro" });
			Assert.Equal("In.tro", parser.fileName);
			Assert.Equal("Mod", parser.moduleKey);
			Assert.Equal("3", parser.version);
			Assert.Equal("admin", parser.userLevel);
			Assert.Equal("pa:ss", parser.userLevelPassword);
			Assert.Equal("deu", parser.language);
			Assert.True(parser.read && parser.write && parser.invisible && parser.invisibleMessages);
			Assert.Equal("Out.tro", parser.saveFileName);
			Assert.Equal("Out.xml", parser.exportFileName);
			Assert.False(parser.print);
		}

		[Fact]
		public void commandLine_rulesOfSwitches()
		{
			// a value switch at the end has no value; /im counts only with /s or /e; /pdlg prints too
			CCommandLineParser parser = new CCommandLineParser(new[] { "/im", "/pdlg", "/converttoversion", "x", "/db" });
			Assert.Null(parser.moduleKey);
			Assert.False(parser.invisibleMessages);
			Assert.True(parser.print && parser.printWithDialog);
			Assert.Equal(0, parser.convertToVersion);
			Assert.Null(parser.version);
			Assert.Null(parser.fileName);
		}

		private void loadKernel()
		{
			Directory.CreateDirectory(m_strDir);
			CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
			CTV4ApplicationControlManager.provider = new CWindowsTrovisView4LogicProvider();
			CCoreSCS.provider = new CWindowsCoreSCSProvider();
			ITrovisView4DatabaseLoader loader = (ITrovisView4DatabaseLoader)Activator.CreateInstance(
				typeof(KernelTests.CTestDatabaseLoader<>).MakeGenericType(KernelTests.databaseType), "KernelModule", "eng", -1, 0, 0);
			loader.beginLoad();
			Assert.True(loader.waitForLoadCompletedAsync().Wait(30000));
			m_acm = loader.applicationControlManager;
		}

		private IBaseParameter parameter(int a_nId)
		{
			return m_acm.database.currentTreeTable.nodeDictionary[a_nId].treeItemParameter;
		}

		[Fact]
		public void silentRun_loadsReadsSavesAndExports()
		{
			loadKernel();
			IBaseDirectoryTreeNode root = (IBaseDirectoryTreeNode)m_acm.database.currentTreeTable.rootNode;
			// the device holds 7.0, the file 9.0
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				m_acm.beginConnectToDevice(Guid.NewGuid(), (r, c, t) => done.Set(), false, null);
				Assert.True(done.WaitOne(20000));
				done.Reset();
				parameter(1).setProcessed("7.0");
				m_acm.beginWriteCompleteDevice((r, c, t) => done.Set(), null, false);
				Assert.True(done.WaitOne(20000));
			}
			string strIn = Path.Combine(m_strDir, "in.tro"), strOut = Path.Combine(m_strDir, "out.tro"), strExport = Path.Combine(m_strDir, "out.xml");
			parameter(1).setProcessed("9.0");
			m_acm.saveFileAs(strIn, root);
			parameter(1).setProcessed("1.0");
			m_acm.checkSaveRequiredCallback = () => true;
			m_acm.checkReloadCallback = () => true;

			CCommandLineParser commandLine = new CCommandLineParser(new[] { "/db", "KernelModule", "/u", "Service", "/r", "/save", strOut, "/export", strExport, "/s", strIn });
			Assert.True(CCommandLineJobs.setUserLevel(m_acm.database, "Test\\KernelModule", commandLine));
			Assert.True(new CCommandLineJobs(m_acm, commandLine).run());

			Assert.Equal(1, m_acm.database.userLevel);
			Assert.Equal(strOut, m_acm.fileName);
			Assert.Equal("7.0", parameter(1).getProcessed());
			CTurboDataSet export = new CTurboDataSet();
			export.readXml(strExport);
			CTurboDataTable table = export.getTable("PARAMETER");
			Assert.Equal("7.0", table.getItem("ProcessedValue", table.findRowIndex("ID#", "1")));
			parameter(1).setProcessed("1.0");
			Assert.True(m_acm.loadFile(strOut));
			Assert.Equal("7.0", parameter(1).getProcessed());
		}

		[Fact]
		public void invisibleRun_loadsTheNamedModuleAndRunsItsJobs()
		{
			Directory.CreateDirectory(m_strDir);
			CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
			CTV4ApplicationControlManager.provider = new CWindowsTrovisView4LogicProvider();
			CCoreSCS.provider = new CWindowsCoreSCSProvider();
			string strExport = Path.Combine(m_strDir, "out.xml");

			Assert.True(CCommandLineJobs.runInvisible(new CCommandLineParser(new[] { "/db", "KernelModule", "/export", strExport, "/s", "/im" }), null));
			Assert.Equal("Test\\KernelModule", CProgramm.moduleFullKey);
			// the window's title and every print's: the module's name as its settings give it
			Assert.Equal("Kernel test device", CProgramm.database.applicationTitle);
			CTurboDataSet export = new CTurboDataSet();
			export.readXml(strExport);
			CTurboDataTable table = export.getTable("PARAMETER");
			Assert.Equal("5.0", table.getItem("ProcessedValue", table.findRowIndex("ID#", "1")));

			Assert.False(CCommandLineJobs.runInvisible(new CCommandLineParser(new[] { "/db", "NoSuchModule", "/s" }), null));
		}

		/// <summary>
		/// The add-ons build the window's docked windows, menu and tool bar items: the program's
		/// loader creates them and hands them the database on the thread whose invoke object it
		/// is given (the window's, or App's without a window).
		/// </summary>
		[Fact]
		public void loader_startsTheAddOnsOnTheProgramsThread()
		{
			CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
			CTV4ApplicationControlManager.provider = new CWindowsTrovisView4LogicProvider();
			CCoreSCS.provider = new CWindowsCoreSCSProvider();
			CDispatcher dispatcher = new CDispatcher();
			Thread programThread = new Thread(() => { for (;;) { dispatcher.dispatch(); dispatcher.waitForDispatch(); } }) { IsBackground = true };
			programThread.Start();
			IInvokeObject invokeObject = null;
			dispatcher.send(a_state => invokeObject = new CSyncronisationContextInvokeWrapper(new CDispatcherSynchronisationContext(dispatcher)), null);

			ITrovisView4DatabaseLoader loader = CView4DatabaseLoader.create("Test\\KernelModule", "eng", -1, true, invokeObject);
			loader.beginLoad();
			Assert.True(loader.waitForLoadCompletedAsync().Wait(30000));
			m_acm = loader.applicationControlManager;

			CRecorderAddOn addOn = (CRecorderAddOn)Assert.Single(m_acm.addOns);
			Assert.Same(programThread, addOn.createThread);
			Assert.Same(programThread, addOn.setDatabaseThread);
		}

		[Fact]
		public void silentRun_unknownUserLevelIsRefused()
		{
			loadKernel();
			int nLevel = m_acm.database.userLevel;
			Assert.False(CCommandLineJobs.setUserLevel(m_acm.database, "Test\\KernelModule", new CCommandLineParser(new[] { "/u", "Nobody" })));
			Assert.Equal(nLevel, m_acm.database.userLevel);
		}
	}
}
