/*
 * Starts the WPF program by parsing the command line into a CCommandLineParser kept in
 * CProgramm.commandLine, installing the Windows providers for the settings and logic layers, and
 * then choosing between the normal windowed start and a windowless job run. The parser turns each
 * recognised switch into a lowercased dictionary key. Switches that take a value store the
 * following argument, plain flags store null, and the last argument that is not a switch is kept
 * as the file name. Its properties only read that dictionary, so it must be built before any
 * property is read, which OnStartup does first.
 */
using Divelements.SandDock;
using IXRIRIO.BaseTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Application = System.Windows.Application;

namespace IXRIRIO.View4 {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        /// <summary>
        /// The handlers are attached here because the constructor runs before OnStartup, so errors
        /// raised while starting up already reach the crash dialog.
        /// </summary>
        public App() {
            DockSite.ActivateProduct("SANDDOCK_LICENSE_KEY_PLACEHOLDER");
            // The program's unhandled exceptions go to the crash dialog. One from the window's
            // thread is handled there and WPF goes on; any other ends the process as the dialog closes.
            DispatcherUnhandledException += (s, a) => { new CUnhandeldExceptionForm(a.Exception, true).ShowDialog(); a.Handled = true; };
            AppDomain.CurrentDomain.UnhandledException += (s, a) => new CUnhandeldExceptionForm((Exception)a.ExceptionObject).ShowDialog();
        }

        /// <summary>
        /// Reads the command line. With /s or /e the jobs it names run without a window, and the
        /// program ends with them (exit code 1 when one failed).
        /// </summary>
        protected override void OnStartup(StartupEventArgs e) {
            // This is stored first because the code below reads its properties through
            // CProgramm.commandLine.
            CProgramm.commandLine = new CCommandLineParser(e.Args);
            // The kernel and the settings take the platform's files, registry and dialogs.
            IXRIRIO.TrovisView4SettingsManager.CSettingsManager.provider = new IXRIRIO.TrovisView4SettingsManager.CWindowsSettingsManagerProvider();
            IXRIRIO.TrovisView4Logic.CTV4ApplicationControlManager.provider = new IXRIRIO.TrovisView4Logic.CWindowsTrovisView4LogicProvider();
            // ProcessRenderMode applies to the whole process, so it is set before base.OnStartup
            // and StartupUri create the first window.
            if (CProgramm.commandLine.forceSoftwareRendering) {
                System.Windows.Media.RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            // This runs before the windowless branch and before base.OnStartup, so it comes ahead
            // of any job and any window.
            CCommandLineJobs.waitForProcessExit(CProgramm.commandLine);
            if (CProgramm.commandLine.invisible) {
                // A null StartupUri stops App.xaml from opening a main window, and
                // OnExplicitShutdown keeps the process alive with no window until Shutdown is
                // called.
                StartupUri = null;
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
                // The jobs run on a thread-pool task, and the print callback is marshalled back to
                // the UI thread with Dispatcher.Invoke. The exit code is 0 only when the task ran
                // to completion and returned true. A faulted or cancelled task gives 1.
                System.Threading.Tasks.Task.Run(() => CCommandLineJobs.runInvisible(CProgramm.commandLine, (a_directory, a_projectData) => Dispatcher.Invoke(() => CMainWindow.print(a_directory, a_projectData, CProgramm.database, null)), new IXRIRIO.CommonWPFControls.CWPFInvokeWrapper(this))).ContinueWith(a_task => Dispatcher.Invoke(() => Shutdown(a_task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && a_task.Result ? 0 : 1)));
            }
            base.OnStartup(e);
        }
    }

    /// <summary>
    /// analyzes given arguments for commandline parameters
    /// </summary>
    class CCommandLineParser {
        private string[] m_strArgs;
        /// <summary>
        /// Each bare argument overwrites the previous one, so with "a.x b.x" the file name is
        /// "b.x". It stays null when no bare argument is given.
        /// </summary>
        private string m_strFileName;
        /// <summary>
        /// Keys are the lowercased, trimmed switch. A repeated switch keeps its last value.
        /// </summary>
        private Dictionary<string, string> m_argDict = new Dictionary<string, string>();

        public CCommandLineParser(string[] a_strArgs) {
            m_strArgs = a_strArgs;
            // iArg is also advanced inside the loop when a switch consumes the next argument as
            // its value.
            for (int iArg = 0; iArg < a_strArgs.Length; ++iArg)         {
                // Lowercasing makes switch matching case-insensitive. Unknown switches fall
                // through the switch and are ignored.
                string strArg = a_strArgs[iArg].ToLowerInvariant().Trim();
                // switch
                if (strArg.StartsWith("/")) {
                    switch (strArg) {
                        case "/db":
                        case "/u":
                        case "/export":
                        case "/save":
                        case "/a":
                        case "/cdkey":
                        case "/l":
                        case "/waitforprocessexit":
                        case "/converttoversion":
                            // A value switch given as the last argument is dropped entirely, so
                            // hasArgument is false for it.
                            if (iArg + 1 == a_strArgs.Length) {
                                // do nothing; illegal commandline
                            } else {
                                // The value is taken verbatim, with its case kept, even when it
                                // starts with "/". With "/db /s", "/s" becomes the database value
                                // and windowless mode is not set.
                                m_argDict[a_strArgs[iArg].ToLowerInvariant().Trim()] = a_strArgs[iArg + 1];
                                ++iArg;
                            }
                            break;
                        case "/r":
                        case "/w":
                        case "/p":
                        case "/pdlg":
                        case "/s":
                        case "/e":
                        case "/im":
                        case "/compiledatabaseinmain":
                        case "/deleteloadedfile":
                        case "/exception":
                        case "/nosplash":
                        case "/removedatabaseinmain":
                        case "/forcesoftwarerendering":
                            // A null value marks a flag, so hasArgument can still see it while
                            // getArgument returns null for it.
                            m_argDict[a_strArgs[iArg].ToLowerInvariant().Trim()] = null;
                            break;
                    }
                } else {
                    m_strFileName = a_strArgs[iArg];
                }
            }
        }

        /// <summary>
        /// key of module or database version is specified; it consists of moduleKey [:databaseVersion]
        /// </summary>
        public string moduleKey {
            // The value is split at the first colon. "MOD:12:3" gives "MOD" here and "12:3" from
            // version, and "MOD" alone gives "MOD" here and null from version.
            get {
                string strArg = getArgument("/db");
                if (strArg == null) {
                    return null;
                }
                if (strArg.Contains(':')) {
                    return strArg.Substring(0, strArg.IndexOf(':'));
                } else {
                    return strArg;
                }
            }
        }

        public string version {
            get {
                string strArg = getArgument("/db");
                if (strArg == null) {
                    return null;
                }
                if (strArg.Contains(':')) {
                    return strArg.Substring(strArg.IndexOf(':') + 1);
                } else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Absent and non-numeric values both give 0, so 0 cannot be told apart from an explicit
        /// "0".
        /// </summary>
        public int convertToVersion {
            get {
                string strArg = getArgument("/converttoversion");
                if (strArg == null) {
                    return 0;
                }
                int integerValue;
                if (!int.TryParse(strArg, out integerValue)) {
                    return 0;
                }
                return integerValue;
            }
        }

        public bool invisible {
            get {
                // When this is true, OnStartup takes the windowless path.
                return this.hasArgument("/s") || this.hasArgument("/e");
            }
        }

        public bool invisibleMessages {
            get {
                // /im has no effect unless /s or /e is also present.
                return this.hasArgument("/im") && this.invisible;
            }
        }

        public bool read {
            get {
                return this.hasArgument("/r");
            }
        }

        public bool exception {
            get {
                return this.hasArgument("/exception");
            }
        }

        public bool write {
            get {
                return this.hasArgument("/w");
            }
        }

        /// <summary>
        /// a user name (level) is specified; it consists of userName [:userPassword]
        /// </summary>
        public string userLevel {
            // The value is split at the first colon, as with /db. "admin:pw" gives "admin" here
            // and "pw" from userLevelPassword.
            get {
                string strArg = getArgument("/u");
                if (strArg == null) {
                    return null;
                }
                if (strArg.Contains(':')) {
                    return strArg.Substring(0, strArg.IndexOf(':'));
                } else {
                    return strArg;
                }
            }
        }

        public string userLevelPassword {
            get {
                string strArg = getArgument("/u");
                if (strArg == null) {
                    return null;
                }
                if (strArg.Contains(':')) {
                    return strArg.Substring(strArg.IndexOf(':') + 1);
                } else {
                    return null;
                }
            }
        }

        public string exportFileName {
            get {
                return getArgument("/export");
            }
        }

        public string saveFileName {
            get {
                return getArgument("/save");
            }
        }

        public string language {
            get {
                return getArgument("/l");
            }
        }

        public bool print {
            get {
                // /pdlg alone turns on both print and printWithDialog.
                return this.hasArgument("/p") || this.hasArgument("/pdlg");
            }
        }

        public bool printWithDialog {
            get {
                return this.hasArgument("/pdlg");
            }
        }

        public bool compileDatabaseInMain {
            get {
                return this.hasArgument("/compiledatabaseinmain");
            }
        }

        public bool noSplash {
            get {
                return this.hasArgument("/nosplash");
            }
        }

        public bool deleteLoadedFile {
            get {
                return this.hasArgument("/deleteloadedfile");
            }
        }

        public bool removeDatabaseInMain {
            get {
                return this.hasArgument("/removedatabaseinmain");
            }
        }

        public bool forceSoftwareRendering {
            get {
                return this.hasArgument("/forcesoftwarerendering");
            }
        }

        public string waitForProcessExit {
            get {
                return getArgument("/waitforprocessexit");
            }
        }

        public string cdkey {
            get {
                return getArgument("/cdkey");
            }
        }

        public bool deleteAll {
            get {
                // The comparison is case-sensitive against the stored original-case value, so "/a
                // deleteall" gives false.
                return this.getArgument("/a") == "deleteAll";
            }
        }

        public string fileName {
            get {
                return m_strFileName;
            }
        }

        #region private methods

        /// <summary>
        /// This returns null both for an absent switch and for a flag switch, so hasArgument is
        /// needed to tell those cases apart.
        /// </summary>
        private string getArgument(string a_strParameterName) {
            if (m_argDict.ContainsKey(a_strParameterName)) {
                return m_argDict[a_strParameterName];
            } else {
                return null;
            }
        }

        private bool hasArgument(string a_strParameterName) {
            return m_argDict.ContainsKey(a_strParameterName);
        }

        #endregion
    }
}
