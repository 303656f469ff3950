using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
	/// <summary>
	/// The jobs the command line asks of the kernel, run in the order load, convert, read, write,
	/// save, export, print. Each waits for the one before; the first that fails ends the run.
	/// Runs on any thread but the kernel's logic thread, as it waits for the device jobs.
	/// </summary>
	class CCommandLineJobs
	{
		private readonly CTV4ApplicationControlManager m_applicationControlManager;
		private readonly CCommandLineParser m_commandLine;

		public CCommandLineJobs(CTV4ApplicationControlManager a_applicationControlManager, CCommandLineParser a_commandLine)
		{
			m_applicationControlManager = a_applicationControlManager;
			m_commandLine = a_commandLine;
		}

		/// <summary>
		/// Waits for the process named by /waitforprocessexit (its id) to end, so a program that
		/// restarts this one can let it go on once the old one is gone.
		/// </summary>
		public static void waitForProcessExit(CCommandLineParser a_commandLine)
		{
			int nProcessId;
			if (a_commandLine.waitForProcessExit == null || !int.TryParse(a_commandLine.waitForProcessExit, out nProcessId))
			{
				return;
			}
			try
			{
				Process.GetProcessById(nProcessId).WaitForExit();
			}
			catch (ArgumentException)
			{
				// the process has ended already
			}
		}

		/// <summary>
		/// Sets the user level named by /u (its name in the level table) when the password given
		/// with it is the level's password. Returns false when the name is unknown or the password
		/// does not match; the level is then left as it was.
		/// </summary>
		public static bool setUserLevel(CBaseDatabase a_database, string a_strModuleFullKey, CCommandLineParser a_commandLine)
		{
			if (a_commandLine.userLevel == null)
			{
				return true;
			}
			CBaseLevelTable levelTable = a_database.currentLevelTable;
			int nIndex = Array.FindIndex(levelTable.names, strName => string.Equals(strName, a_commandLine.userLevel, StringComparison.OrdinalIgnoreCase));
			if (nIndex < 0)
			{
				return false;
			}
			int nLevel = levelTable.ids[nIndex];
			string strPassword = CWindowsSettingsManagerProvider.getUserLevelPassword(a_strModuleFullKey, nLevel);
			if (!string.IsNullOrEmpty(strPassword) && strPassword != a_commandLine.userLevelPassword)
			{
				return false;
			}
			a_database.userLevel = nLevel;
			return true;
		}

		/// <summary>
		/// The run without a window (/s, /e): the kernel for the module named by /db (on the thread
		/// of the given invoke object, the program's, where the jobs then run too; else on the
		/// loader's own, with the jobs on the caller's); printing goes to the given printer call.
		/// False when no installed module has that name or a job failed.
		/// </summary>
		public static bool runInvisible(CCommandLineParser a_commandLine, CTV4ApplicationControlManager.printDirectoryDelegate a_printDirectory, IInvokeObject a_invokeObject = null)
		{
			string strModuleFullKey = a_commandLine.moduleKey == null ? null : CTV4ApplicationControlManager.getFullModuleKey(a_commandLine.moduleKey);
			if (strModuleFullKey == null)
			{
				return false;
			}
			string strLanguage = a_commandLine.language ?? CWindowsSettingsManagerProvider.languageDefault ?? "eng";
			ITrovisView4DatabaseLoader loader = CView4DatabaseLoader.create(strModuleFullKey, strLanguage, CView4DatabaseLoader.getVersionIndex(strModuleFullKey, strLanguage, a_commandLine.version), a_commandLine.invisibleMessages, a_invokeObject);
			loader.beginLoad();
			// A failed load leaves the kernel unset: its task hands on the fault.
			loader.waitForLoadCompletedAsync().Wait();
			CProgramm.moduleFullKey = strModuleFullKey;
			CProgramm.applicationControlManager = loader.applicationControlManager;
			CProgramm.applicationControlManager.printDirectoryCallback = a_printDirectory;
			// Without a window the kernel's handled exceptions go to the program's message boxes (hidden with /im).
			CProgramm.applicationControlManager.showHandledExceptionCallback = CProgramm.database.messageBoxProvider.Show;
			try
			{
				Func<bool> jobs = () => setUserLevel(CProgramm.database, strModuleFullKey, a_commandLine) && new CCommandLineJobs(CProgramm.applicationControlManager, a_commandLine).run();
				// The loader's own logic thread cannot be pumped while a job waits there for the device.
				return a_invokeObject == null ? jobs() : (bool)a_invokeObject.invoke(jobs);
			}
			finally
			{
				CProgramm.applicationControlManager.Dispose();
			}
		}

		public bool run()
		{
			IBaseDirectoryTreeNode root = (IBaseDirectoryTreeNode)m_applicationControlManager.database.currentTreeTable.rootNode;
			if (m_commandLine.fileName != null)
			{
				if (!m_applicationControlManager.loadFile(m_commandLine.fileName))
				{
					return false;
				}
				if (m_commandLine.deleteLoadedFile)
				{
					File.Delete(m_commandLine.fileName);
				}
			}
			if (m_commandLine.convertToVersion != 0)
			{
				bool b;
				if (!m_applicationControlManager.convertVersion(m_commandLine.convertToVersion, out b, out b, out b))
				{
					return false;
				}
			}
			if (m_commandLine.read && communicate(a_done => m_applicationControlManager.beginReadCompleteDevice(a_done, null)) != AsyncCommResult.Succeeded)
			{
				return false;
			}
			if (m_commandLine.write && communicate(a_done => m_applicationControlManager.beginWriteCompleteDevice(a_done, null, false)) != AsyncCommResult.Succeeded)
			{
				return false;
			}
			if (m_commandLine.saveFileName != null)
			{
				m_applicationControlManager.saveFileAs(m_commandLine.saveFileName, root);
			}
			if (m_commandLine.exportFileName != null)
			{
				m_applicationControlManager.exportFile(m_commandLine.exportFileName, root);
			}
			if (m_commandLine.print)
			{
				m_applicationControlManager.printDirectory(root);
			}
			return true;
		}

		/// <summary>
		/// Starts a device job and waits until the kernel calls back with its result; on the
		/// kernel's own thread (the main window's) the wait pumps its invokes, as the kernel's own
		/// synchronous commands do, so that the call back can arrive.
		/// </summary>
		private AsyncCommResult communicate(Action<asyncCommunicationDelegate> a_begin)
		{
			AsyncCommResult result = AsyncCommResult.Error;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				a_begin((a_result, a_bVersionConverted, a_tag) =>
				{
					result = a_result;
					done.Set();
				});
				while (!done.WaitOne(10))
				{
					m_applicationControlManager.invokeObject.pumpInvokes();
				}
			}
			return result;
		}
	}
}
