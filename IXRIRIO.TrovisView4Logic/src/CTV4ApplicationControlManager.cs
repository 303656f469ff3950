/*
 * Central controller that binds one parameter database to the host user interface, file load and
 * save, device communication, navigation, virtual trees and add-ons. The host sets the static
 * provider and the GUI callback properties, then calls init, which wires database, communication
 * and view-change events, creates the sif of every directory and loads the add-ons through
 * invokeObject. User actions such as opening a directory, editing parameters or switching versions
 * change shared state held here (current directory, selection, modified flag, projectData) and
 * then request a deferred view refresh through fireEvents, which fireEventsTick throttles. Device
 * work goes to a lazily created communication manager. An edit that needs a connection records a
 * pending operation and resumes when the connect command reports success.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using System.Globalization;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4SettingsManager;
using System.Reflection;

namespace IXRIRIO.TrovisView4Logic
{
    public partial class CTV4ApplicationControlManager : IApplicationRemoteControl, IApplicationControlManagerBase, IKernelControlManagerBase, IDisposable
    {
        /// <summary>
        /// Signatures for the callbacks the host assigns in the GUI-callbacks region. For the
        /// bool-returning ask and check delegates, true lets the calling operation go on and false
        /// stops it. For example, checkLoad aborts a load when checkReloadCallback returns false.
        /// </summary>
        public delegate void showHandledExceptionDelegate(Exception a_exception);
        public delegate void printDirectoryDelegate(IBaseDirectoryTreeNode a_treeNode, CTroProjectData a_projectData);
        public delegate void printViewContentDelegate(IBaseDirectoryTreeNode a_treeNode);
        public delegate void printFrameworkElementDelegate(object a_frameworkElement);
        public delegate bool loadFileAskUserDelegate();
        public delegate bool saveFileAskUserDelegate(IBaseDirectoryTreeNode a_directoryTreeNode);
        public delegate bool saveFileAsAskUserDelegate(IBaseDirectoryTreeNode a_directoryTreeNode);
        public delegate bool checkSaveRequiredDelegate();
        public delegate bool checkReloadDelegate();
        public delegate bool inconsistentSaveDatasetDelegate();
        public delegate string showExportDialogDelegate();
        public delegate void newFileDelegate();
        public delegate void doDragNDropDelete(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation);
        public delegate object getGUIElementRectDelegate(string a_strGUIElementName);
        public delegate object getTreeNodeRectDelegate(IBaseTreeNode a_treeNode);
        public delegate void ensureVisibilityOfTreeNodeDelegate(IBaseTreeNode a_treeNode);
        public delegate void focusTreeNodeDelegate(IBaseTreeNode a_treeNode);

        /// <summary>
        /// Static, so every instance of this class shares one provider. It supplies new-file
        /// creation, the online timer period, local file paths, GUI mode and version info, and it
        /// must be set before init runs, because init reads onlineTimerPeriod.
        /// </summary>
        public static ITrovisView4LogicProvider provider { get; set; }
        /// <summary>
        /// Null until setCurrentDirectory first runs. setCurrentDirectory rejects null, so once a
        /// directory is set the field never returns to null.
        /// </summary>
        private ITV4DirectoryTreeNode m_currentDirectory;
        private IBaseTreeNode m_currentHoverTreeNode;
        private string m_strFileName;
        /// <summary>
        /// Local modified flag, set by setModified. isModified ORs it with the tree table's own
        /// flag, and clearModified resets both.
        /// </summary>
        private bool m_bModified;

        private CTV4ContextMenuManager m_contextMenuManager; 

        private CTV4BaseDatabase m_Database;

        /// <summary>
        /// Pending follow-up to a connect request.
        /// communicationThread_communicationCommandDoneEvent and redoLastCommunication read it to
        /// decide what to run once the connection exists.
        /// </summary>
        private enum TOperation
        {
            none = 0,
            connectAndDoEdit = 1,
            connectAndExecuteMENUEntryFunction = 2
        }
        private TOperation m_currentOperation;
        /// <summary>
        /// The menu entry to run after connecting. It is resolved by name in
        /// database.currentMenuTable.names when the connection completes, and nothing runs if the
        /// name is no longer in the table.
        /// </summary>
        private string m_strLastMENUEntryFunctionName;

        private CVirtualTreeManager m_virtualTreeManager;
        private CNavigationManager m_navigationManager;
        /// <summary>
        /// One fixed Guid per instance, used both for the connect started by
        /// editCurrentSelectedTreeNodes and for the disconnect issued after the edit. The two calls
        /// are therefore tagged with the same identity.
        /// </summary>
        private Guid m_EditConnectGuid = Guid.NewGuid();

        /// <summary>
        /// Raises currentSelectedTreeNodesChangedEvent on every add or remove through the handler
        /// attached in the constructor. restoreCurrentSelectionState replaces the whole collection
        /// and moves that handler onto the new instance.
        /// </summary>
        private ObservableCollection<IBaseTreeNode> m_currentSelectedNodesList = new ObservableCollection<IBaseTreeNode>();
        /// <summary>
        /// Nodes the communication side is working on. convertVersion saves them by name and id and
        /// restoreCurrentCommTreeNode rebuilds the list against the new tree.
        /// </summary>
        private List<IBaseTreeNode> m_currentCommunicationNodesList = new List<IBaseTreeNode>();

        /// <summary>
        /// Looks for an installed module key of the form family\module whose second segment equals
        /// the argument, and returns the first full key that matches. For example, "F\M" is
        /// returned for "M". Returns null when no key matches.
        /// </summary>
        public static string getFullModuleKey(string a_strModule)
        {
            foreach (string strFullModuleKey in CSettingsManager.installedModulesKeys)
            {
                string[] astrSplit = strFullModuleKey.Split('\\');
                if (astrSplit[1] == a_strModule)
                {
                    return strFullModuleKey;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as getFullModuleKey, but returns the first segment of the match: "F" for
        /// module "M" when "F\M" is installed. Returns null when nothing matches.
        /// </summary>
        public static string getFamily(string a_strModuleKey)
        {
            foreach (string strFullModuleKey in CSettingsManager.installedModulesKeys)
            {
                string[] astrSplit = strFullModuleKey.Split('\\');
                if (astrSplit[1] == a_strModuleKey)
                {
                    return astrSplit[0];
                }
            }
            return null;
        }

        public CTroProjectData projectData { get; set; }

        public CTV4BaseDatabase database { get { return m_Database; } }
        public CTV4FileOperationManager fileOperationManager { get; private set; }
        public CFilenameManager filenameManager { get; private set; }

        /// <summary>
        /// Throttle state for fireEventsTick. m_bFireEventsWaiting marks a pending refresh, and
        /// m_nFireEventsWaitTime counts the ticks still to skip after each actual fire, starting
        /// from FIRE_EVENT_WAIT_TIME.
        /// </summary>
        private int m_nFireEventsWaitTime;
        private const int FIRE_EVENT_WAIT_TIME = 3;
        private bool m_bFireEventsWaiting;

        /// <summary>
        /// Re-entrancy guard for doEditParameter. A nested call made while an edit is running
        /// returns at once, and the finally block always clears the flag.
        /// </summary>
        private bool m_bEditing;

        /// <summary>
        /// Maps a command name to every callback registered under it. registerCommand and
        /// executeCommand lock on this dictionary.
        /// </summary>
        private Dictionary<string, List<Delegate>> m_commandsDict = new Dictionary<string, List<Delegate>>();

        /// <summary>
        /// Starts with an inconsistent project whose creation and last-modified times come from the
        /// same DateTime.Now read, so the two times are equal. The communication manager is only
        /// declared here; it is built on the first access to communicationManager or
        /// m_communicationManager.Value.
        /// </summary>
        public CTV4ApplicationControlManager()
        {
            projectData = new CTroProjectData();
            projectData.consistentDataSet = false;
            projectData.creationTime = DateTime.Now;
            projectData.lastModifiedTime = projectData.creationTime;
            // The factory passes this instance to the communication manager, so it must run after
            // construction. Dispose checks IsValueCreated so that it does not build the manager
            // only to dispose it.
            m_communicationManager = new Lazy<CTV4CommunicationManager>(() =>
            {
                return new CTV4CommunicationManager(this);
            });
            filenameManager = new CFilenameManager();
            fileOperationManager = new CTV4FileOperationManager();
            m_navigationManager = new CNavigationManager(this);

            // Attached to the initial collection. restoreCurrentSelectionState detaches it and
            // attaches it again whenever it swaps the collection.
            m_currentSelectedNodesList.CollectionChanged += new NotifyCollectionChangedEventHandler(m_selectedNodesList_CollectionChanged);
        }

        #region Initialisation

        /// <summary>
        /// Must run once before most other members. Many of them dereference m_Database,
        /// m_contextMenuManager, m_virtualTreeManager or addOns, and all of those are first
        /// assigned here or in loadAddOns, which init schedules.
        /// </summary>
        public void init(CTV4BaseDatabase a_Database)
        {
            m_Database = a_Database;
            m_Database.applicationControlManager = this;
            database.userLevelChangedEvent += m_Database_userLevelChangedEvent;
            database.languageChangedEvent += m_Database_languageChangedEvent;
            m_contextMenuManager = new CTV4ContextMenuManager(this);
            // Reading communicationManager here creates the lazy communication manager, so the
            // manager exists from this point on.
            communicationManager.communicationThread.communicationCommandDoneEvent += new CTV4CommunicationManager.communicationCommandDoneEventHandler(communicationThread_communicationCommandDoneEvent);
            // Due time 0 with period provider.onlineTimerPeriod, so the first tick comes at once.
            // onlineTimerCallback runs on a thread-pool thread, and Dispose waits for running
            // callbacks before it tears anything down.
            m_onlineTimer = new System.Threading.Timer(onlineTimerCallback, null, 0, provider.onlineTimerPeriod);
            m_virtualTreeManager = new CVirtualTreeManager(m_Database);
            // m_viewChangeManager is built by its field initializer before the constructor runs,
            // so it already exists when init hands it to the database and subscribes to
            // allChangedEvent.
            m_Database.viewChangeManager = m_viewChangeManager;
            m_viewChangeManager.allChangedEvent += viewChangeManager_allChangedEvent;
            m_viewChangeManager.isDatabaseVersion42OrNewer = m_Database.isVersion42OrNewer;
            // When the selected protocol index changes, the communication thread is set up again
            // and a global validate runs. setVersion and convertVersion detach this handler while
            // they change versions.
            database.currentMainTable.sdcCurrentProtocolIndexChanged += currentMainTable_currentProtocolIndexChanged;

            // Pushed action, paired with popTV4Action below. Defaults are loaded and the sif
            // objects are created under the partlyInitialize action.
            m_Database.pushTV4Action(TTV4Action.partlyInitialize);
            database.currentTreeTable.loadDefaults(true);
            m_Database.loadTV4SettingsDatabase();

            //Create all SIFs
            foreach (CTV4Directory directory in database.directoryTable.directories.Values)
            {
                directory.sif.create();
            }
            m_Database.popTV4Action();
            // Add-ons get the database only after defaults and SIFs exist. They build the
            // program's windows and menu items, so they are created on invokeObject's thread.
            invokeObject.invoke(new Action(() => loadAddOns(m_Database.moduleFullKey)));

            filenameManager.init(this);
            // Lets database code poll whether the communication thread has been told to stop. The
            // lambda reads stopCommunication at call time, not when init runs.
            m_Database.isCommunicationAbortedDelegate = () => { return communicationManager.communicationThread.stopCommunication; };
        }

        /// <summary>
        /// Reinitialises communication for the new protocol index and runs executeGlobalValidate
        /// with communicationProtocolChanged. Subscribers to communicationChangedEvent are notified
        /// only after both steps.
        /// </summary>
        void currentMainTable_currentProtocolIndexChanged(object sender, EventArgs e)
        {
            communicationManager.communicationThread.initCommunication(database);
            (new CTV4DatabaseFunctions() { database = m_Database }).executeGlobalValidate(TTV4Action.communicationProtocolChanged);
            if (communicationChangedEvent != null)
            {
                communicationChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// After a full view rebuild, the current directory may have become invisible. The handler
        /// climbs to the nearest visible ancestor and tries to open it. If opening is refused, it
        /// repeats from that ancestor's parent, and it falls back to the root when it runs out of
        /// ancestors.
        /// </summary>
        void viewChangeManager_allChangedEvent(object sender, EventArgs e)
        {
            //it might be possible that e.g. version change makes directory invisible, so make it visible again
            if (m_currentDirectory == null)
            {
                return;
            }
            // If the current directory is still visible, this returns it unchanged and
            // openDirectory returns true at once, because it equals m_currentDirectory. Nothing
            // then changes.
            ITV4DirectoryTreeNode dirToOpen = getNextVisibleParentDirectory(m_currentDirectory);
            while (dirToOpen != null && !openDirectory(dirToOpen))
            {
                dirToOpen = dirToOpen.parentDirectoryTreeNode == null ? null : getNextVisibleParentDirectory((ITV4DirectoryTreeNode)dirToOpen.parentDirectoryTreeNode);
            }

            if (dirToOpen == null)
            {
                //no parent directory is visible, so set current directory to root
                setCurrentDirectory((ITV4DirectoryTreeNode)database.currentTreeTable.rootNode);
            }
        }

        /// <summary>
        /// Returns a_dir itself when it is visible. Otherwise it returns the first visible
        /// ancestor. It returns null only when a_dir is invisible and has no parent. When the climb
        /// reaches an invisible root, that root is returned, and openDirectory then refuses it.
        /// </summary>
        private ITV4DirectoryTreeNode getNextVisibleParentDirectory(ITV4DirectoryTreeNode a_dir)
        {
            if (!a_dir.isItemVisible && a_dir.parentDirectoryTreeNode == null)
            {
                return null;
            }
            while (!a_dir.isItemVisible && a_dir.parentDirectoryTreeNode != null)
            {
                a_dir = (ITV4DirectoryTreeNode)a_dir.parentDirectoryTreeNode;
            }
            return a_dir;
        }

        /// <summary>
        /// Runs on a thread-pool thread, every onlineTimerPeriod, from the timer built in init.
        /// </summary>
        private void onlineTimerCallback(Object o)
        {
            communicationManager.onlineTimerTick();
        }


        /// <summary>
        /// Only a successful connect command continues a pending operation: an edit restarts
        /// editCurrentSelectedTreeNodes, and a menu function runs again by name. An ERROR result
        /// clears the pending operation and raises fatalCommunicationErrorEvent. Any other result
        /// type is ignored here.
        /// </summary>
        void communicationThread_communicationCommandDoneEvent(object a_sender, CCommandDoneEventArgs a_args)
        {
            if (a_args.resultType == CommunicationResultType.SUCCESS)
            {
                if (m_currentOperation == TOperation.connectAndDoEdit && a_sender is CTV4ConnectToDeviceCommunicationCommand)
                {
                    editCurrentSelectedTreeNodesAsync();
                }
                if (m_currentOperation == TOperation.connectAndExecuteMENUEntryFunction && a_sender is CTV4ConnectToDeviceCommunicationCommand)
                {
                    // Array.IndexOf returns -1 when the name is absent, and in that case no menu
                    // function runs. The pending operation is not reset in this branch.
                    int nIndex = Array.IndexOf(database.currentMenuTable.names, m_strLastMENUEntryFunctionName);
                    if (nIndex >= 0)
                    {
                        executeMENUEntryFunctionAsync(nIndex);
                    }
                }
            }
            else if (a_args.resultType == CommunicationResultType.ERROR)
            {
                // Cleared before the event is raised, so a handler that starts a new edit does not
                // find the old connectAndDoEdit state.
                m_currentOperation = TOperation.none;
                if (fatalCommunicationErrorEvent != null)
                {
                    fatalCommunicationErrorEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// QueueUserWorkItem returns at once, so the done-event handler finishes before the edit
        /// starts. The pool thread then hands the call to the invokeObject reached through the
        /// communication manager.
        /// </summary>
        private void editCurrentSelectedTreeNodesAsync()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(
                (b) =>
                {
                    communicationManager.communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
                        (Action)(() =>
                            {
                                editCurrentSelectedTreeNodes();
                            })
                        );
                }
                );
        }

        /// <summary>
        /// Same hand-off as editCurrentSelectedTreeNodesAsync. The index is captured in the
        /// closure, so the value resolved at completion time is the one used.
        /// </summary>
        private void executeMENUEntryFunctionAsync(int a_nIndex)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(
                delegate(object b)
                {
                    communicationManager.communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
                        (Action)(() =>
                        {
                            executeMENUEntryFunction(a_nIndex);
                        })
                        );
                }
                );
        }

        void m_Database_languageChangedEvent(object sender, EventArgs e)
        {
            updateLanguage();
        }

        /// <summary>
        /// Refreshes each distinct sif object for the new language. Then the language manager
        /// switches, and a set-language command is queued on the communication thread. An exception
        /// from one sif goes to showHandledExceptionCallback, and the loop continues with the rest.
        /// </summary>
        public void updateLanguage()
        {
            // Several directories can share one sif object. The set ensures each sif is updated
            // only once per pass.
            HashSet<ISIFDataCoreWrapper> processedSifs = new HashSet<ISIFDataCoreWrapper>();            
            //update SIFs to new language
            foreach (CTV4Directory directory in database.directoryTable.directories.Values)
            {
                if (!processedSifs.Contains(directory.sif))
                {
                    processedSifs.Add(directory.sif);
                    try
                    {
                        directory.sif.updateToSIF();
                    }
                    catch (Exception ex)
                    {
                        showHandledExceptionCallback(ex);
                    }
                }
            }
            CTV4LanguageManager.languageManager.setLanguage(database.language);
            // Queued after the local language switch, so it reaches the device asynchronously on
            // the communication thread.
            communicationManager.communicationThread.addNewCommunicationCommand(new CTV4SetLanguageCommunicationCommand(database.language));
        }

        /// <summary>
        /// Same per-sif refresh as updateLanguage, for a user level change. It ends with a deferred
        /// fireEvents and not with a communication command.
        /// </summary>
        void m_Database_userLevelChangedEvent(object sender, EventArgs e)
        {
            HashSet<ISIFDataCoreWrapper> processedSifs = new HashSet<ISIFDataCoreWrapper>();
            //update SIFs to new user level
            foreach (CTV4Directory directory in database.directoryTable.directories.Values)
            {
                if (!processedSifs.Contains(directory.sif))
                {
                    processedSifs.Add(directory.sif);
                    try
                    {
                        directory.sif.updateToSIF();
                    }
                    catch (Exception ex)
                    {
                        showHandledExceptionCallback(ex);
                    }
                }
            }
            fireEvents();
        }

        #endregion

        #region GUI-callbacks        

        /// <summary>
        /// Set by the host UI. Methods that call the load, save, check and exception callbacks
        /// invoke them without a null check. The print, export, drag-and-drop, visibility and focus
        /// wrappers test for null first.
        /// </summary>
        public loadFileAskUserDelegate loadFileAskUserCallback { get; set; }
        public saveFileAskUserDelegate saveFileAskUserCallback { get; set; }
        public saveFileAsAskUserDelegate saveFileAsAskUserCallback { get; set; }
        public checkSaveRequiredDelegate checkSaveRequiredCallback { get; set; }
        public checkReloadDelegate checkReloadCallback { get; set; }
        public inconsistentSaveDatasetDelegate inconsistentSaveDatasetCallback { get; set; }
        public printDirectoryDelegate printDirectoryCallback { get; set; }
        public printViewContentDelegate printViewContentCallback { get; set; }
        public printFrameworkElementDelegate printFrameworkElementCallback { get; set; }
        public showExportDialogDelegate showExportCallback { get; set; }
        public doDragNDropDelete doDragNDropCallback { get; set; }
        public getGUIElementRectDelegate getGUIElementRectCallback { get; set; }
        public getTreeNodeRectDelegate getTreeNodeRectCallback { get; set; }
        public showHandledExceptionDelegate showHandledExceptionCallback { get; set; }
        public ensureVisibilityOfTreeNodeDelegate ensureVisibilityOfTreeNodeCallback { get; set; }
        public focusTreeNodeDelegate focusTreeNodeCallback { get; set; }

        public bool stopOnlineModeOnError { get; set; }

        #endregion

        #region IApplicationControlManager Members

        //MultiThreading
        public IXRIRIO.PureBaseTools.IInvokeObject invokeObject { get; set; } = new IXRIRIO.PureBaseTools.CDirectExecuteInvokeWrapper();


        #region App

        public event EventHandler appStartedEvent;
        public void appStarted()
        {
            if (appStartedEvent != null)
            {
                appStartedEvent(this, EventArgs.Empty);
            }
        }

        public event EventHandler fileNameChangedEvent;
        private CViewChangeManager m_viewChangeManager = new CViewChangeManager();
        
        /// <summary>
        /// fileNameChangedEvent is raised only when the value actually differs, so setting the same
        /// path again stays silent.
        /// </summary>
        public string fileName
        {
            get
            {
                return m_strFileName;
            }
            set
            {
                if (m_strFileName != value)
                {
                    m_strFileName = value;
                    if (fileNameChangedEvent != null)
                    {
                        fileNameChangedEvent(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new file for the current database's module key. -1 is passed as the version
        /// number, together with no extra command-line arguments.
        /// </summary>
        public void newFile()
        {
            provider.newFile(m_Database.moduleKey, -1, new string[] { });
        }

        public void newFile(string a_strModuleKey, int a_nVersionNr, params string[] a_strAddCommandLineArgs)
        {
            provider.newFile(a_strModuleKey, a_nVersionNr, a_strAddCommandLineArgs);
        }

        /// <summary>
        /// Like every load and save method here, this throws InvalidOperationException while
        /// online. Otherwise the host's dialog callback decides the result.
        /// </summary>
        public bool loadFile()
        {
            if (isOnlineMode)
            {
                throw new InvalidOperationException();
            }
            return loadFileAskUserCallback();
        }

        /// <summary>
        /// checkConsistentDatasetForSave runs first, so the user is warned about an inconsistent
        /// device dataset before the save dialog. A refusal there returns false without calling the
        /// dialog.
        /// </summary>
        public bool saveFile(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            if (isOnlineMode)
            {
                throw new InvalidOperationException();
            }
            if (!checkConsistentDatasetForSave())
            {
                return false;
            }
            return saveFileAskUserCallback(a_directoryTreeNode);
        }

        public bool saveFileAs(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            if (isOnlineMode)
            {
                throw new InvalidOperationException();
            }
            if (!checkConsistentDatasetForSave())
            {
                return false;
            }
            return saveFileAsAskUserCallback(a_directoryTreeNode);
        }

        /// <summary>
        /// Selection is saved by name and id before loading, because the load replaces the tree
        /// nodes. After a successful load the selection is found again in the new tree, the whole
        /// view is marked for rebuild, and a deferred refresh is requested. Any result other than
        /// OK returns false and leaves fileName unchanged.
        /// </summary>
        public bool loadFile(string a_strPath)
        {
            if (isOnlineMode)
            {
                throw new InvalidOperationException();
            }
            List<TTreeNodeFindInfo> currentSelectionList = saveCurrentSelectionState();
            if (fileOperationManager.loadFile(a_strPath, this, new CTV4FileOperationManager.checkLoadDelegate(checkLoad), true) == CTV4FileOperationManager.LoadFileResult.OK)
            {
                fileName = a_strPath;
                bool b;
                // Both out flags go into the same discarded variable, because a plain load has no
                // use for conversion status.
                restoreCurrentSelectionState(currentSelectionList, out b, out b);
                m_viewChangeManager.signalRebuildAll();
                fireEvents();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reloading the file that is already open asks checkReloadCallback. Loading a different
        /// path goes through checkSaveRequired, which only asks the user when unsaved changes
        /// exist. False cancels the load.
        /// </summary>
        private bool checkLoad(string a_strPath)
        {
            if (a_strPath == fileName)
            {
                if (!checkReloadCallback())
                {
                    return false;
                }
            }
            else if (!checkSaveRequired())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This and the other file events are pure forwarders: subscriptions are stored on
        /// fileOperationManager, not on this object.
        /// </summary>
        public event EventHandler<CFileOperationEventArgs> startLoadingFileEvent
        {
            add
            {
                fileOperationManager.startLoadingFileEvent += value;
            }
            remove
            {
                fileOperationManager.startLoadingFileEvent -= value;
            }
        }

        public event EventHandler<CFileOperationEventArgs> finishLoadingFileEvent
        {
            add
            {
                fileOperationManager.finishLoadingFileEvent += value;
            }
            remove
            {
                fileOperationManager.finishLoadingFileEvent -= value;
            }
        }

        /// <summary>
        /// Only a save of the root node renames the document. Saving a subdirectory to another path
        /// writes that file but leaves fileName unchanged.
        /// </summary>
        public void saveFileAs(string a_strPath, IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            if (isOnlineMode)
            {
                throw new InvalidOperationException();
            }
            fileOperationManager.saveFileAs(a_strPath, this, a_directoryTreeNode);
            if (a_directoryTreeNode == m_Database.currentTreeTable.rootNode)
            {
                fileName = a_strPath;
            }
        }

        public event EventHandler<CFileOperationEventArgs> saveFileEvent
        {
            add
            {
                fileOperationManager.saveFileEvent += value;
            }
            remove
            {
                fileOperationManager.saveFileEvent -= value;
            }
        }

        public event EventHandler<CTroFileIDEventArgs> saveTroFileIDEvent
        {
            add
            {
                fileOperationManager.saveTroFileIDEvent += value;
            }
            remove
            {
                fileOperationManager.saveTroFileIDEvent -= value;
            }
        }

        public event EventHandler<CTroFileIDEventArgs> loadTroFileIDEvent
        {
            add
            {
                fileOperationManager.loadTroFileIDEvent += value;
            }
            remove
            {
                fileOperationManager.loadTroFileIDEvent -= value;
            }
        }

        /// <summary>
        /// Returns true without asking when nothing is modified. Otherwise the host callback
        /// decides, so false means the caller should stop.
        /// </summary>
        public bool checkSaveRequired()
        {
            if (isOnlineMode)
            {
                throw new InvalidOperationException();
            }
            if (!isModified())
            {
                return true;
            }
            return checkSaveRequiredCallback();
        }

        /// <summary>
        /// Handlers of appClosingEvent may set cancelClosing. If any of them does,
        /// appNotClosingEvent follows and the method returns false, so the app stays open. It
        /// returns true when closing should proceed.
        /// </summary>
        public bool appClosing()
        {
            CAppClosingEventArgs args = new CAppClosingEventArgs();
            if (appClosingEvent != null)
            {
                appClosingEvent(this, args);
            }
            if (args.cancelClosing)
            {
                if (appNotClosingEvent != null)
                {
                    appNotClosingEvent(this, EventArgs.Empty);
                }
            }
            return !args.cancelClosing;
        }

        public event EventHandler<CAppClosingEventArgs> appClosingEvent;
        public event EventHandler appNotClosingEvent;
        #endregion


        #region Database
        /// <summary>
        /// Uses the non-short-circuit |, so the tree table's isModified is evaluated even when the
        /// local flag is already set.
        /// </summary>
        public bool isModified()
        {
            if (m_Database == null)
            {
                return false;//first be sure that m_Database exists
            }
            return m_bModified | m_Database.currentTreeTable.isModified();
        }

        /// <summary>
        /// Resets both sources that isModified combines. Resetting only one of them would leave
        /// isModified true.
        /// </summary>
        public void clearModified()
        {
            m_Database.currentTreeTable.clearModified();
            m_bModified = false;
        }

        public void setModified()
        {
            m_bModified = true;
        }

        /// <summary>
        /// Marks the project's device dataset as inconsistent. checkConsistentDatasetForSave then
        /// asks the user before saving once any device-read parameter is present.
        /// </summary>
        public void setInconsistentDeviceDataset()
        {
            projectData.consistentDataSet = false;
        }

        #endregion


        #region Communication

        /// <summary>
        /// Created on first access to Value. Each communication member below touches Value, so even
        /// subscribing to a forwarded event builds the manager.
        /// </summary>
        private System.Lazy<CTV4CommunicationManager> m_communicationManager;

        public CTV4CommunicationManager communicationManager
        {
            get
            {
                return m_communicationManager.Value;
            }
        }

        /// <summary>
        /// Parameters, connection string and parameter names are stored on the communication
        /// thread. These members only forward to it.
        /// </summary>
        public void setCommunicationParams(SortedList<string, string> a_communicationParameters)
        {
            m_communicationManager.Value.communicationThread.setCommunicationParameters(a_communicationParameters);
        }

        public string communicationConnection
        {
            get
            {
                return m_communicationManager.Value.communicationThread.communicationConnection;
            }
            set
            {
                m_communicationManager.Value.communicationThread.communicationConnection = value;
            }
        }

        public string getCommunicationParamameter(string a_strParameterName)
        {
            return m_communicationManager.Value.communicationThread.getCommunicationParameter(a_strParameterName);
        }

        public IList<string> getCommunicationParameterNames()
        {
            return m_communicationManager.Value.communicationThread.getCommunicationParameterNames();
        }

        /// <summary>
        /// Each begin method queues a TCommunicationCommand on the communication manager and
        /// returns. The result arrives later through a_callback together with a_tag.
        /// </summary>
        public void beginConnectToDevice(Guid a_guid, asyncCommunicationDelegate a_callback, bool a_bCheckVersionAndStatus, object a_tag)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.connect, a_guid, a_callback, a_bCheckVersionAndStatus, a_tag);
        }

        public void beginDisconnectFromDevice(Guid a_guid, asyncCommunicationDelegate a_callback, object a_tag)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.disconnect, a_guid, a_callback, a_tag);
        }

        public void beginReadCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.readDevice, a_callback, a_tag);
        }

        public void beginWriteCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag, bool a_bAlwaysConfirmCompleteWrite)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.writeDevice, a_callback, a_tag, a_bAlwaysConfirmCompleteWrite);
        }

        public void beginReadCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.readCurrentDirectory, a_callback, a_tag);
        }

        public void beginWriteCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.writeCurrentDirectory, a_callback, a_tag);
        }

        public void beginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, object a_tag)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.readTreeNodes, a_treeNodes, a_bIncludeChildren, a_bShowProgress, a_bCheckStatus, a_bIgnoreCommExceptions, a_callback, a_tag);
        }

        public void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, bool a_bCheckInvalidValues, object a_tag)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.writeTreeNodes, a_treeNodes, a_bIncludeChildren, a_bShowProgress, a_bCheckStatus, a_bIgnoreCommExceptions, a_callback, a_bCheckInvalidValues, a_tag);
        }

        public void beginReadCurrentSelectedTreeNodes(asyncCommunicationDelegate a_callback, object a_tag)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.readSelectedListViewNodes, a_callback, a_tag);
        }

        public void beginWriteCurrentSelectedTreeNodes(asyncCommunicationDelegate a_callback, object a_tag)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.writeSelectedListViewNodes, a_callback, a_tag);
        }

        /// <summary>
        /// Reading this builds the communication manager if it does not exist yet. The file load
        /// and save guards depend on its value.
        /// </summary>
        public bool isOnlineMode
        {
            get
            {
                return m_communicationManager.Value.isOnlineMode;
            }
        }

        public bool isInGUIMode
        {
            get
            {
                return provider.isInGUIMode;
            }
        }

        /// <summary>
        /// Always true for this class.
        /// </summary>
        public bool isUserInterfaceKernel
        {
            get
            {
                return true;
            }
        }

        public new event EventHandler isOnlineModeChangedEvent;

        /// <summary>
        /// If the invoke object reports that marshalling is required, subscribers are called
        /// through it. Otherwise they are called directly. A full view rebuild is signalled either
        /// way, even with no subscribers.
        /// </summary>
        internal void onIsOnlineChanged()
        {
            if (isOnlineModeChangedEvent != null)
            {
                IInvokeObject invoker = communicationManager.communicationThread.communicationManager.applicationControlManager.invokeObject;
                if (invoker.isInvokeRequired)
                {
                    invoker.invoke(new EventHandler(isOnlineModeChangedEvent.Invoke), new object[] { this, EventArgs.Empty });
                }
                else
                {
                    isOnlineModeChangedEvent(this, EventArgs.Empty);
                }
            }
            m_viewChangeManager.signalRebuildAll();
        }

        /// <summary>
        /// goOnline and goOffline only queue the command. The mode change is reported later through
        /// onIsOnlineChanged.
        /// </summary>
        public void goOnline()
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.goOnline);
        }

        public void goOffline()
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.goOffline);
        }

        /// <summary>
        /// doEditParameter pauses database processing around an online edit. It resumes here only
        /// when no parameter write was handed to the communication manager.
        /// </summary>
        public void pauseDatabaseProcessing()
        {
            m_communicationManager.Value.communicationThread.pauseDatabaseProcessing();
        }

        public void resumeDatabaseProcessing()
        {
            m_communicationManager.Value.communicationThread.resumeDatabaseProcessing();
        }

        /// <summary>
        /// Subscriptions live on the communication thread object, so the event is raised on
        /// whatever thread that object uses.
        /// </summary>
        public event EventHandler<COnlineProblemEventArgs> onlineModeProblemEvent
        {
            add
            {
                m_communicationManager.Value.communicationThread.onlineModeProblemEvent += value;
            }
            remove
            {
                m_communicationManager.Value.communicationThread.onlineModeProblemEvent -= value;
            }
        }

        public event EventHandler fatalCommunicationErrorEvent;

        public void addDirectoryToOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            m_communicationManager.Value.addDirectoryToOnlineMode(a_directoryTreeNode);
        }

        public void removeDirectoryFromOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            m_communicationManager.Value.removeDirectoryFromOnlineMode(a_directoryTreeNode);
        }

        /// <summary>
        /// Queues a_method with a_args for execution on the communication thread and returns
        /// without waiting.
        /// </summary>
        public void beginExecuteDelegateInCommunicationThread(Delegate a_method, params object[] a_args)
        {
            m_communicationManager.Value.beginExecuteDelegateInCommunicationThread(a_method, a_args);
        }

        public void beginShowConnectionDialog(asyncCommunicationDelegate a_callback, object a_tag)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.showConnectionDlg, a_callback, a_tag);
        }

        public void beginShowAddressingDialog(asyncCommunicationDelegate a_callback, object a_tag)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.showAddressingDlg, a_callback, a_tag);
        }

        public void beginShowServerDialog(asyncCommunicationDelegate a_callback, object a_tag)
        {
            m_communicationManager.Value.doCommunication(TCommunicationCommand.showServerDlg, a_callback, a_tag);
        }

        public bool isDeviceConnectionOpen
        {
            get
            {
                return m_communicationManager.Value.communicationThread.isDeviceConnectionOpen;
            }
        }

        #endregion

        #region Event forwards

        public event EventHandler<CParameterCommunicationEventArgs> readParametersEvent
        {
            add
            {
                m_communicationManager.Value.readParametersEvent += value;
            }
            remove
            {
                m_communicationManager.Value.readParametersEvent -= value;
            }
        }

        public event EventHandler<CParameterCommunicationEventArgs> writeParametersEvent
        {
            add
            {
                m_communicationManager.Value.writeParametersEvent += value;
            }
            remove
            {
                m_communicationManager.Value.writeParametersEvent -= value;
            }
        }

        public event EventHandler<CParameterCommunicationEventArgs> readOnlineParametersEvent
        {
            add
            {
                m_communicationManager.Value.readOnlineParametersEvent += value;
            }
            remove
            {
                m_communicationManager.Value.readOnlineParametersEvent -= value;
            }
        }

        public event EventHandler isDeviceConnectionOpenChangedEvent
        {
            add
            {
                m_communicationManager.Value.communicationThread.isDeviceConnectionOpenChangedEvent += value;
            }
            remove
            {
                m_communicationManager.Value.communicationThread.isDeviceConnectionOpenChangedEvent -= value;
            }
        }


        #endregion

        #region Navigation and currentDirectory

        /// <summary>
        /// Returns true at once if the directory is already current, without running pre- or
        /// post-edit. It refuses invisible directories. Otherwise the old directory's postEdit and
        /// then the new one's preEdit may each veto, and a veto returns false with the current
        /// directory unchanged.
        /// </summary>
        public bool openDirectory(IBaseDirectoryTreeNode a_directory)
        {
            if (a_directory == m_currentDirectory)
            {
                return true;
            }

            if (!a_directory.isItemVisible)
            {
                return false;
            }

            // Skipped while no directory is current yet, so the first open only runs preEdit.
            if (m_currentDirectory != null)
            {
                if (!m_Database.delayMethodInvoker.invokeActionMethod(m_currentDirectory.treeItemDirectory.postEdit))
                {
                    return false;
                }
            }
            if (!m_Database.delayMethodInvoker.invokeActionMethod(a_directory.treeItemDirectory.preEdit))
            {
                return false;
            }

            setCurrentDirectory((ITV4DirectoryTreeNode)a_directory);
            return true;
        }

        /// <summary>
        /// Only raises previewCurrentDirectoryChangedEvent with empty arguments. The current
        /// directory does not change.
        /// </summary>
        public void previewOpenDirectory(ITV4DirectoryTreeNode a_directory)
        {
            if (previewCurrentDirectoryChangedEvent != null)
            {
                previewCurrentDirectoryChangedEvent(this, EventArgs.Empty);
            }
        }

        public ITV4DirectoryTreeNode currentDirectory
        {
            get
            {
                return m_currentDirectory;
            }
        }

        /// <summary>
        /// The order matters: currentDirectoryChangedEvent runs first, then the directory's sif is
        /// refreshed, and the communication manager is told last. A null argument throws
        /// ArgumentException before any state changes.
        /// </summary>
        public void setCurrentDirectory(ITV4DirectoryTreeNode a_directory)
        {
            if (a_directory == null)
            {
                throw new ArgumentException("Current Directory must be !=null", "a_directory");
            }
            m_currentDirectory = a_directory;
            if (currentDirectoryChangedEvent != null)
            {
                currentDirectoryChangedEvent(this, EventArgs.Empty);
            }
            // A failing sif refresh is reported through showHandledExceptionCallback. The
            // directory stays switched and the communication manager is still notified.
            try
            {
                ((CTV4Directory)currentDirectory.treeItemDirectory).sif.updateToSIF();
            }
            catch (Exception ex)
            {
                showHandledExceptionCallback(ex);
            }
            m_communicationManager.Value.currentDirectoryChanged();
        }

        /// <summary>
        /// If the pending operation is an edit, the edit re-runs only when the selected nodes were
        /// all found again after conversion. Otherwise the pending operation is cleared and the
        /// device is disconnected. A pending menu function re-runs by name, or is dropped when the
        /// name is gone. With no pending operation, the communication manager repeats its last
        /// command.
        /// </summary>
        public void redoLastCommunication(object a_command, bool a_bCurrentDirectoryConverted, bool a_bSelectedTreeNodesConverted, bool a_bCurrentCommTreeNodeConverted)
        {
            CTV4BaseCommunicationCommand command = (CTV4BaseCommunicationCommand)a_command;
            if (m_currentOperation == TOperation.connectAndDoEdit)
            {
                if (a_bSelectedTreeNodesConverted)
                {
                    editCurrentSelectedTreeNodes();
                }
                else
                {
                    m_currentOperation = TOperation.none;
                    beginDisconnectFromDevice(command.guid, command.callback, command.tag);
                }
            }
            else if (m_currentOperation == TOperation.connectAndExecuteMENUEntryFunction)
            {
                int nIndex = -1;
                if (database.currentMenuTable != null)
                {
                    nIndex = Array.IndexOf(database.currentMenuTable.names, m_strLastMENUEntryFunctionName);
                }
                if (nIndex >= 0)
                {
                    executeMENUEntryFunction(nIndex);
                }
                else
                {
                    m_currentOperation = TOperation.none;
                }
            }
            else
            {
                m_communicationManager.Value.redoLastCommunication(command, a_bCurrentDirectoryConverted, a_bSelectedTreeNodesConverted, a_bCurrentCommTreeNodeConverted);
            }
        }

        public new event EventHandler currentDirectoryChangedEvent;

        public new event EventHandler previewCurrentDirectoryChangedEvent;

        /// <summary>
        /// A non-null node is accepted only if its id is in the current tree's node dictionary;
        /// unknown nodes are ignored silently. Null clears the hover. The change event fires only
        /// when the value actually changes.
        /// </summary>
        public IBaseTreeNode currentHoverTreeNode
        {
            get
            {
                return m_currentHoverTreeNode;
            }
            set
            {
                if (m_currentHoverTreeNode != value)
                {
                    if (value != null)
                    {
                        if (!database.currentTreeTable.nodeDictionary.ContainsKey(value.id))
                        {
                            return;//if not in list -> dont set
                        }
                    }
                    m_currentHoverTreeNode = value;
                    if (currentHoverTreeNodeChangedEvent != null)
                    {
                        currentHoverTreeNodeChangedEvent(this, EventArgs.Empty);
                    }
                }
            }
        }

        public new event EventHandler currentHoverTreeNodeChangedEvent;

        /// <summary>
        /// Raises one notification per collection change with empty arguments. Listeners must read
        /// currentSelectedTreeNodes to learn the new selection.
        /// </summary>
        private void m_selectedNodesList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (currentSelectedTreeNodesChangedEvent != null)
            {
                currentSelectedTreeNodesChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns the live collection. After restoreCurrentSelectionState swaps the collection, a
        /// caller holding an earlier reference keeps the old, disconnected instance.
        /// </summary>
        public IList<IBaseTreeNode> currentSelectedTreeNodes
        {
            get
            {
                return m_currentSelectedNodesList;
            }
        }

        public new event EventHandler currentSelectedTreeNodesChangedEvent;

        internal List<IBaseTreeNode> currentCommunicationTreeNodes
        {
            get
            {
                return m_currentCommunicationNodesList;
            }
        }

        /// <summary>
        /// Entry 0 is always the current directory, followed by each selected node. For example, a
        /// directory with two selected nodes gives three entries. The list is empty when no
        /// directory is current, and restoreCurrentSelectionState then does nothing.
        /// </summary>
        private List<TTreeNodeFindInfo> saveCurrentSelectionState()
        {
            List<TTreeNodeFindInfo> currentSelectionList = new List<TTreeNodeFindInfo>(currentSelectedTreeNodes.Count + 1);
            if (currentDirectory == null)
            {
                return currentSelectionList;
            }
            currentSelectionList.Add(new TTreeNodeFindInfo() { fullName = currentDirectory.fullName, id = currentDirectory.id, });
            foreach (ITV4TreeNode node in currentSelectedTreeNodes)
            {
                currentSelectionList.Add(new TTreeNodeFindInfo() { fullName = node.fullName, id = node.id, });
            }
            return currentSelectionList;

        }

        /// <summary>
        /// Unlike the selection state, this has no directory entry. Every entry is a communication
        /// node, and restoreCurrentCommTreeNode starts at index 0.
        /// </summary>
        private List<TTreeNodeFindInfo> saveCurrentCommunicationTreeNodesState()
        {
            List<TTreeNodeFindInfo> currentList = new List<TTreeNodeFindInfo>(currentCommunicationTreeNodes.Count);
            foreach (ITV4TreeNode node in currentCommunicationTreeNodes)
            {
                currentList.Add(new TTreeNodeFindInfo() { fullName = node.fullName, id = node.id, });
            }
            return currentList;
        }

        /// <summary>
        /// Both out flags stay false when the saved directory cannot be found; the root becomes
        /// current instead. When it is found, each selected node that is missing sets the selection
        /// flag to false and is left out.
        /// </summary>
        private void restoreCurrentSelectionState(List<TTreeNodeFindInfo> a_currentSelectionList, out bool a_bCurrentDirectoryConverted, out bool a_bSelectedTreeNodesConverted)
        {
            a_bCurrentDirectoryConverted = false;
            a_bSelectedTreeNodesConverted = false;
            if (a_currentSelectionList.Count == 0)
            {
                return;
            }
            // The as-cast means a match that is not a directory node counts as not found.
            ITV4DirectoryTreeNode currentDirectory = findTreeNode(a_currentSelectionList[0]) as ITV4DirectoryTreeNode;
            if (currentDirectory == null)
            {
                setCurrentDirectory((ITV4DirectoryTreeNode)database.currentTreeTable.rootNode);
                return;
            }
            a_bCurrentDirectoryConverted = true;
            a_bSelectedTreeNodesConverted = true;
            setCurrentDirectory(currentDirectory);//Set current directory before finding selected nodes because it has virtual nodes.
            ObservableCollection<IBaseTreeNode> selectedNodeList = new ObservableCollection<IBaseTreeNode>();
            for (int i = 1; i < a_currentSelectionList.Count; i++)
            {
                IBaseTreeNode node = findTreeNode(a_currentSelectionList[i]);
                if (node != null)
                {
                    selectedNodeList.Add(node);
                }
                else
                {
                    a_bSelectedTreeNodesConverted = false;
                }
            }
            // The new collection is filled before the handler is attached, so listeners get one
            // change event below rather than one per node. The `-=` works with a fresh delegate
            // because delegates compare equal by target and method.
            m_currentSelectedNodesList.CollectionChanged -= new NotifyCollectionChangedEventHandler(m_selectedNodesList_CollectionChanged);
            m_currentSelectedNodesList = selectedNodeList;
            m_currentSelectedNodesList.CollectionChanged += new NotifyCollectionChangedEventHandler(m_selectedNodesList_CollectionChanged);

            if (currentSelectedTreeNodesChangedEvent != null)
            {
                currentSelectedTreeNodesChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The flag starts true and turns false as soon as any saved node is missing. Found nodes
        /// still replace the list in either case.
        /// </summary>
        private void restoreCurrentCommTreeNode(List<TTreeNodeFindInfo> a_currentCommList, out bool a_bCurrentCommTreeNodesConverted)
        {
            a_bCurrentCommTreeNodesConverted = true;
            List<IBaseTreeNode> currentCommunicationTreeNodeList = new List<IBaseTreeNode>();
            for (int i = 0; i < a_currentCommList.Count; i++)
            {
                IBaseTreeNode node = findTreeNode(a_currentCommList[i]);
                if (node != null)
                {
                    currentCommunicationTreeNodeList.Add(node);
                }
                else
                {
                    a_bCurrentCommTreeNodesConverted = false;
                }
            }
            m_currentCommunicationNodesList = currentCommunicationTreeNodeList;
        }

        /// <summary>
        /// Single pass over nodeList. The first node whose fullName or id matches wins. A node that
        /// matches only by id can therefore be returned before a later node with the exact name.
        /// </summary>
        private IBaseTreeNode findTreeNode(TTreeNodeFindInfo a_TreeNodeFindInfo)
        {
            foreach (ITV4TreeNode node in database.currentTreeTable.nodeList)
            {
                if (node.fullName == a_TreeNodeFindInfo.fullName)
                {
                    return node;
                }
                else if (node.id == a_TreeNodeFindInfo.id)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Lookup key for finding a node again after the tree is rebuilt. findTreeNode prefers
        /// neither field, so either one can identify the node.
        /// </summary>
        private struct TTreeNodeFindInfo
        {
            public string fullName;
            public int id;
        }

        /// <summary>
        /// Back and forward history is kept by m_navigationManager. These members only forward to
        /// it.
        /// </summary>
        public void goBack()
        {
            m_navigationManager.goBack();
        }

        public void goForeward()
        {
            m_navigationManager.goForeward();
        }

        public bool isGoBackPossible
        {
            get
            {
                return m_navigationManager.isGoBackPossible;
            }
        }

        public bool isGoForwardPossible
        {
            get
            {
                return m_navigationManager.isGoForwardPossible;
            }
        }

        #endregion

        #region Edit treeNodes

        /// <summary>
        /// Returns true without asking when no readable parameter has Device as its source with an
        /// empty error message, or when the project dataset is still consistent. Only the remaining
        /// case reaches inconsistentSaveDatasetCallback.
        /// </summary>
        private bool checkConsistentDatasetForSave()
        {
            bool bParameterWrittenOrRead = false;
            foreach (IBaseTreeNode freeTreeNode in database.currentTreeTable.nodeList)
            {
                if (freeTreeNode.treeItemType == TTreeItemTypes.Parameter)
                {
                    ITV4Parameter parameter = freeTreeNode.treeItemParameter as ITV4Parameter;
                    if (freeTreeNode.isItemReadable)
                    {
                        if (parameter.parameterSource == TParameterDataSource.Device)
                        {
                            if (String.IsNullOrEmpty(parameter.errorMessage))
                            {
                                bParameterWrittenOrRead = true;
                                break;
                            }
                        }
                    }
                }
            }
            // The scan above stops at the first qualifying parameter, so a single device-read
            // value is enough to reach the consistency check.
            if (!bParameterWrittenOrRead)
            {
                return true;
            }

            if (projectData.consistentDataSet)
            {
                return true;
            }
            return inconsistentSaveDatasetCallback();
        }
        

        /// <summary>
        /// Works on an array snapshot of the selection, so changes to the selection collection
        /// during the edits do not alter which nodes are edited.
        /// </summary>
        public void editCurrentSelectedTreeNodes()
        {
            IBaseTreeNode[] selectedNodes = new IBaseTreeNode[this.currentSelectedTreeNodes.Count];
            this.currentSelectedTreeNodes.CopyTo(selectedNodes, 0);
            //try to connect before edit
            if (!communicationManager.communicationThread.isServerConnected ||
                !communicationManager.communicationThread.isDeviceConnectionOpen)
            {
                // If any selected parameter has communicationFlag set, a connect is started and
                // the method returns. The completion handler calls editCurrentSelectedTreeNodes
                // again, and because the connection is then open the edits run.
                foreach (IBaseTreeNode node in selectedNodes)
                {
                    if (node.treeItemType == TTreeItemTypes.Parameter && node.treeItemParameter.communicationFlag)
                    {
                        m_currentOperation = TOperation.connectAndDoEdit;
                        communicationManager.doCommunication(TCommunicationCommand.connect, m_EditConnectGuid);
                        return;
                    }
                }
            }
            foreach (IBaseTreeNode node in selectedNodes)
            {
                doEdit(node);
            }
            // connectAndDoEdit is still set only when this run continues an earlier connect
            // request. The connection opened for the edit is closed again with the same Guid.
            if (m_currentOperation == TOperation.connectAndDoEdit)
            {
                m_currentOperation = TOperation.none;
                beginDisconnectFromDevice(m_EditConnectGuid, null, null);
            }
        }

        /// <summary>
        /// Online, each selected parameter is edited one by one through doEditParameter with its
        /// default value, so online write-back applies. Offline, the database sets all the nodes in
        /// one call. Either way a deferred refresh follows.
        /// </summary>
        public void setCurrentSelectedTreeNodesToDefault()
        {
            if (isOnlineMode)
            {
                IBaseTreeNode[] selectedNodes = new IBaseTreeNode[this.currentSelectedTreeNodes.Count];
                this.currentSelectedTreeNodes.CopyTo(selectedNodes, 0);
                foreach (IBaseTreeNode node in selectedNodes)
                {
                    if (node.treeItemType == TTreeItemTypes.Parameter)
                    {
                        doEditParameter(node, node.treeItemParameter.defaultValue);
                    }
                }
            }
            else
            {
                m_Database.setTreeNodesToSpecialValue(currentSelectedTreeNodes, CTV4BaseDatabase.TSpecialParameterValue.defaultValue);
            }
            fireEvents();
        }

        public void setCurrentSelectedTreeNodesToMin()
        {
            if (isOnlineMode)
            {
                IBaseTreeNode[] selectedNodes = new IBaseTreeNode[this.currentSelectedTreeNodes.Count];
                this.currentSelectedTreeNodes.CopyTo(selectedNodes, 0);
                foreach (IBaseTreeNode node in selectedNodes)
                {
                    if (node.treeItemType == TTreeItemTypes.Parameter)
                    {
                        // Formatted with "r" and the invariant culture, so the double round-trips
                        // exactly whatever the UI culture. For example, 0.1 becomes "0.1" and
                        // never "0,1".
                        doEditParameter(node, node.treeItemParameter.minValue.ToString("r", CultureInfo.InvariantCulture));
                    }
                }
            }
            else
            {
                m_Database.setTreeNodesToSpecialValue(currentSelectedTreeNodes, CTV4BaseDatabase.TSpecialParameterValue.minValue);
            }
            fireEvents();
        }

       
        public void setCurrentSelectedTreeNodesToMax()
        {
            if (isOnlineMode)
            {
                IBaseTreeNode[] selectedNodes = new IBaseTreeNode[this.currentSelectedTreeNodes.Count];
                this.currentSelectedTreeNodes.CopyTo(selectedNodes, 0);
                foreach (IBaseTreeNode node in selectedNodes)
                {
                    if (node.treeItemType == TTreeItemTypes.Parameter)
                    {
                        doEditParameter(node, node.treeItemParameter.maxValue.ToString("r", CultureInfo.InvariantCulture));
                    }
                }
            }
            else
            {
                m_Database.setTreeNodesToSpecialValue(currentSelectedTreeNodes, CTV4BaseDatabase.TSpecialParameterValue.maxValue);
            }
            fireEvents();
        }

        public void setCurrentDirectoryToDefault()
        {
            if (isOnlineMode)
            {
                throw new NotImplementedException();
            }
            m_Database.setTreeNodesToSpecialValue(new IBaseTreeNode[] { currentDirectory }, CTV4BaseDatabase.TSpecialParameterValue.defaultValue);
            fireEvents();
        }

        /// <summary>
        /// Offline, the database applies the special value to every node in the list in one call,
        /// followed by a deferred view refresh. setTreeNodesToMax and setTreeNodesToMin follow the
        /// same pattern.
        /// </summary>
        public void setTreeNodesToDefault(IList<IBaseTreeNode> a_treeNodes)
        {
            if (isOnlineMode)
            {
                throw new NotImplementedException();
            }
            m_Database.setTreeNodesToSpecialValue(a_treeNodes, CTV4BaseDatabase.TSpecialParameterValue.defaultValue);
            fireEvents();
        }

        public void setTreeNodesToMax(IList<IBaseTreeNode> a_treeNodes)
        {
            if (isOnlineMode)
            {
                throw new NotImplementedException();
            }
            m_Database.setTreeNodesToSpecialValue(a_treeNodes, CTV4BaseDatabase.TSpecialParameterValue.maxValue);
            fireEvents();
        }

        public void setTreeNodesToMin(IList<IBaseTreeNode> a_treeNodes)
        {
            if (isOnlineMode)
            {
                throw new NotImplementedException();
            }
            m_Database.setTreeNodesToSpecialValue(a_treeNodes, CTV4BaseDatabase.TSpecialParameterValue.minValue);
            fireEvents();
        }

        /// <summary>
        /// Directories are opened and parameters are edited interactively, because null means no
        /// preset value. A veto from openDirectory is ignored here. Exceptions go to
        /// showHandledExceptionCallback, so one failing node does not stop
        /// editCurrentSelectedTreeNodes.
        /// </summary>
        private void doEdit(IBaseTreeNode a_node)
        {
            try
            {
                if (a_node.treeItemType == TTreeItemTypes.Directory)
                {
                    openDirectory(a_node as ITV4DirectoryTreeNode);
                }
                if (a_node.treeItemType == TTreeItemTypes.Parameter)
                {
                    doEditParameter(a_node, null);
                }
            }
            catch (Exception ex)
            {
                showHandledExceptionCallback(ex);
            }
        }

        /// <summary>
        /// a_strNewValue null means the parameter's own doEdit supplies the value. Otherwise the
        /// value is written first and doEdit confirms it. preEdit and postEdit can veto. A rejected
        /// edit restores the old value, and online writable parameters are sent to the device after
        /// a successful edit.
        /// </summary>
        private void doEditParameter(IBaseTreeNode a_ParameterTreeNode, string a_strNewValue)
        {
            // Nested calls return without effect, for example when a pre-, post- or doEdit
            // callback leads back into an edit.
            if (m_bEditing)
            {
                return;
            }
            try
            {
                m_bEditing = true;
                // These early exits come before pushTV4Action, so no action is left pushed on the
                // stack. The finally block still clears m_bEditing.
                if (!a_ParameterTreeNode.isItemVisible)
                {
                    return;
                }
                // Online, only parameters in directories with individualFlag set are editable.
                // Parameters that are readable but neither writeable nor locked are skipped too.
                if (isOnlineMode)
                {
                    if (!a_ParameterTreeNode.parentDirectoryTreeNode.treeItemDirectory.individualFlag)
                    {
                        return;
                    }
                    if (a_ParameterTreeNode.isItemReadable && !a_ParameterTreeNode.isItemWriteable && !a_ParameterTreeNode.isItemLocked)
                    {
                        return;
                    }
                }
                ITV4Parameter parameter = a_ParameterTreeNode.treeItemParameter as ITV4Parameter;
                string strOldValue = parameter.Value;

                // Everything up to popTV4Action runs under recalculateEdit, including the
                // globalValidate at the end.
                m_Database.pushTV4Action(TTV4Action.recalculateEdit);
                // A locked parameter is never changed here. Online, a writeable one with
                // executeFlag set is only written to the device as it is, after processing is
                // paused.
                if (a_ParameterTreeNode.isItemLocked)
                {
                    if (isOnlineMode && a_ParameterTreeNode.isItemWriteable)
                    {
                        if (parameter.executeFlag)
                        {
                            pauseDatabaseProcessing();
                            communicationManager.writeParameterNodeInOnlineMode(a_ParameterTreeNode);
                        }
                    }
                }
                else
                {
                    // A false result from preEdit skips the whole edit. Validation and the
                    // deferred refresh below still run.
                    if (m_Database.delayMethodInvoker.invokeActionMethod(parameter.preEdit))
                    {
                        bool bResumeNeeded = false;
                        if (isOnlineMode)
                        {
                            pauseDatabaseProcessing();
                            bResumeNeeded = true;
                        }
                        // Toggle combo parameters accept the preset value without calling doEdit.
                        // Every other parameter must get TResult.OK from doEdit.
                        bool bForceEdit = false;
                        if (a_strNewValue != null)
                        {
                            parameter.Value = a_strNewValue;
                            if (parameter is IBaseComboParameter && (parameter as IBaseComboParameter).isToggle)
                            {
                                bForceEdit = true;
                            }
                        }
                        // For example, setCurrentSelectedTreeNodesToMax on a parameter with
                        // maxValue 100 presets "100". If doEdit returns anything but OK, the
                        // else-branch below restores the previous value.
                        if (bForceEdit || m_Database.delayMethodInvoker.invokeEditActionMethod(parameter.doEdit, a_ParameterTreeNode).result == TResult.OK)
                        {
                            if (!m_Database.delayMethodInvoker.invokeActionMethod(parameter.postEdit))
                            {
                                // postEdit vetoed, so the value returns to strOldValue, and the
                                // dataset is not marked inconsistent.
                                parameter.Value = strOldValue;
                            }
                            else
                            {
                                // A successful edit makes the project dataset inconsistent with
                                // the device and clears any stale error message on the parameter.
                                setInconsistentDeviceDataset();
                                parameter.errorMessage = null;
                                if (isOnlineMode && a_ParameterTreeNode.isItemWriteable)
                                {
                                    bResumeNeeded = false;
                                    communicationManager.writeParameterNodeInOnlineMode(a_ParameterTreeNode);
                                }
                            }
                        }
                        else if (a_strNewValue != null)
                        {
                            // Only a preset value needs rolling back. With null, doEdit itself
                            // decided whether the value changed.
                            parameter.Value = strOldValue;
                        }
                        // Processing is resumed only if it was paused and no write was handed to
                        // the communication manager.
                        if (bResumeNeeded)
                        {
                            resumeDatabaseProcessing();
                            bResumeNeeded = false;
                        }
                    }
                }
                // Runs after every edit path, including a vetoed preEdit, before the action is
                // popped and a refresh is requested.
                m_Database.currentMainTable.globalValidate();
                m_Database.popTV4Action();
                fireEvents();
            }
            finally
            {
                m_bEditing = false;
            }
        }

        #endregion

        #region AddOns

        /// <summary>
        /// Assigned in loadAddOns, which init runs through invokeObject. Until then these are null,
        /// and members that iterate addOns, such as exportFile and Dispose, need init to have
        /// completed.
        /// </summary>
        public List<ITV4AddOn> addOns { get; private set; }
        public Dictionary<ITV4AddOn, int[]> addOnUserLevelFilterDict { get; private set; }
        public Dictionary<ITV4AddOn, int[]> addOnVersionFilterDict { get; private set; }

        /// <summary>
        /// Each add-on description names an assembly and a type. The type is instantiated with its
        /// parameterless constructor, and objects that are not ITV4AddOn are dropped. Filter
        /// entries exist only for non-empty filter strings. Settings are applied before the
        /// database is handed over.
        /// </summary>
        private void loadAddOns(string a_strFullModulePath)
        {
            addOns = new List<ITV4AddOn>();
            addOnUserLevelFilterDict = new Dictionary<ITV4AddOn, int[]>();
            addOnVersionFilterDict = new Dictionary<ITV4AddOn, int[]>();
            foreach (CAddOnDesc addOnDesc in CSettingsManager.getInstalledAddOns(a_strFullModulePath))
            {
                // Assembly.Load, GetType and Activator throw on a missing assembly, type or
                // constructor. Nothing here catches that, so the exception leaves loadAddOns and
                // stops loading the remaining add-ons.
                ITV4AddOn addOn = Activator.CreateInstance(Assembly.Load(addOnDesc.assembly).GetType(addOnDesc.type)) as ITV4AddOn;
                if (addOn != null)
                {
                    addOns.Add(addOn);
                    {
                        int[] arrFilter = parseFilter(addOnDesc.userLevelFilter);
                        if (arrFilter != null)
                        {
                            addOnUserLevelFilterDict.Add(addOn, arrFilter);
                        }
                    }
                    {
                        int[] arrFilter = parseFilter(addOnDesc.versionFilter);
                        if (arrFilter != null)
                        {
                            addOnVersionFilterDict.Add(addOn, arrFilter);
                        }
                    }
                    // The add-on receives its settings before the database, so it can read them
                    // during setDatabase.
                    addOn.setOtherSettings(addOnDesc.otherSettings);
                    addOn.setDatabase(database);
                }
            }
        }
        /// <summary>
        /// Returns null for null or empty input, which means no filter. Spaces are removed and the
        /// text is split on commas. For example, "1, 2,3" becomes [1, 2, 3]. An empty token such as
        /// in "1,,2", or any non-numeric token, makes int.Parse throw FormatException.
        /// </summary>
        private static int[] parseFilter(string a_strFilterString)
        {
            if (string.IsNullOrEmpty(a_strFilterString))
            {
                return null;
            }
            string[] filterTokens = a_strFilterString.Replace(" ", "").Split(',');
            int[] arrFilter = new int[filterTokens.Length];
            for (int j = 0; j < arrFilter.Length; j++)
            {
                arrFilter[j] = int.Parse(filterTokens[j]);
            }
            return arrFilter;
        }
        #endregion

        #region VersionManagement and Switch

        public new event EventHandler versionChangingEvent;
        public event EventHandler versionChangedEvent;
        public new event EventHandler communicationChangedEvent;
        public event EventHandler versionNotChangedEvent;
        public event EventHandler compatibilityRangeUsedEvent;

        /// <summary>
        /// Switches to another version index without converting data. Defaults are reloaded, the
        /// clipboard and virtual trees are cleared, each distinct sif is reinitialised, and the
        /// project dataset is marked inconsistent. Calling it with the current index returns before
        /// any event is raised.
        /// </summary>
        public void setVersion(int a_nVersionIndex)
        {
            if (m_Database.versionTable.currentVersionIndex == a_nVersionIndex)
            {
                return;
            }
            if (versionChangingEvent != null)
            {
                versionChangingEvent(this, EventArgs.Empty);
            }
            // The protocol handler is detached while the version index changes and the protocol
            // index is reset to 0, so those steps do not trigger the communication setup and
            // validation in currentMainTable_currentProtocolIndexChanged.
            database.currentMainTable.sdcCurrentProtocolIndexChanged -= currentMainTable_currentProtocolIndexChanged;
            ((CTV4VersionTable)m_Database.versionTable).setCurrentVersionIndex(a_nVersionIndex);
            m_Database.currentMainTable.sdcCurrentProtocolIndex = 0;
            database.currentMainTable.sdcCurrentProtocolIndexChanged += currentMainTable_currentProtocolIndexChanged;
            // Defaults are reloaded under partlyInitialize, matching init. The protocol index is
            // set to 0 again afterwards, this time with the handler attached.
            m_Database.pushTV4Action(TTV4Action.partlyInitialize);
            m_Database.currentTreeTable.loadDefaults(true);
            m_Database.currentMainTable.sdcCurrentProtocolIndex = 0;
            CTV4Clipboard.clipboard.data.Clear();
            m_virtualTreeManager.clearAll();
            // Same per-sif deduplication as in updateLanguage, but each sif is reinitialised
            // instead of only refreshed.
            HashSet<ISIFDataCoreWrapper> processedSifs = new HashSet<ISIFDataCoreWrapper>();
            foreach (CTV4Directory directory in database.directoryTable.directories.Values)
            {
                if (!processedSifs.Contains(directory.sif))
                {
                    processedSifs.Add(directory.sif);
                    try
                    {
                        directory.sif.reinitialize();
                    }
                    catch (Exception ex)
                    {
                        showHandledExceptionCallback(ex);
                    }
                }
            }
            m_Database.popTV4Action();
            // The filename manager is initialised again because the version, and with it the
            // module data it reads, has changed.
            filenameManager.init(this);
            setInconsistentDeviceDataset();
            onVersionChanged();
        }

        /// <summary>
        /// Converts existing data to another version number. The return value is bURLChanged, not
        /// the compatibility result. The out flags report whether the directory, the selection and
        /// the communication nodes were found again. They stay false when the conversion is
        /// incompatible, because restoration is then skipped.
        /// </summary>
        public bool convertVersion(int a_nVersionNr, out bool a_bCurrentDirectoryConverted, out bool a_bSelectedTreeNodesConverted, out bool a_bCurrentCommTreeNodesConverted)
        {
            a_bCurrentDirectoryConverted = false;
            a_bSelectedTreeNodesConverted = false;
            a_bCurrentCommTreeNodesConverted = false;

            //Save current Selection
            List<TTreeNodeFindInfo> currentSelectionList = saveCurrentSelectionState();
            List<TTreeNodeFindInfo> currentCommList = saveCurrentCommunicationTreeNodesState();

            // versionChangingEvent is raised after the selection is saved, so handlers that change
            // the selection do not alter what gets restored.
            if (versionChangingEvent != null)
            {
                versionChangingEvent(this, EventArgs.Empty);
            }
            database.currentMainTable.sdcCurrentProtocolIndexChanged -= currentMainTable_currentProtocolIndexChanged;
            // The protocol is found again by name, because its index in the new protocol table
            // list can differ. For example, a protocol at index 1 before the conversion may sit at
            // index 2 afterwards.
            string oldSdcProtocolMame = database.currentMainTable.currentSdcProtocolTable.protocolName;
            bool bURLChanged;
            // The target version number is mapped to an index first. bURLChanged decides the
            // post-processing and the return value; bCompatible decides whether the selection is
            // restored.
            bool bCompatible = ((CTV4VersionTable)database.versionTable).convertVersion(m_Database.versionTable.getVersionIndexForVersionNr(a_nVersionNr), out bURLChanged);
            database.currentMainTable.sdcCurrentProtocolIndexChanged += currentMainTable_currentProtocolIndexChanged;
            int nSdcIndex = 0;
            bool bFound = false;
            // nSdcIndex counts positions in sdcProtcolTables, so the first table whose
            // protocolName matches becomes the current protocol index.
            foreach (IBaseSdcTable sdcTable in database.currentMainTable.sdcProtcolTables)
            {
                if (sdcTable.protocolName == oldSdcProtocolMame)
                {
                    database.currentMainTable.sdcCurrentProtocolIndex = nSdcIndex;
                    bFound = true;
                    break;
                }
                nSdcIndex++;
            }
            // When the old protocol is missing, the index falls back to 0 and the method throws.
            // Clipboard clearing, events, selection restoration and fireEvents are then all
            // skipped.
            if (!bFound)
            {
                database.currentMainTable.sdcCurrentProtocolIndex = 0;
                throw new Exception("Unable to find the current communication protocol in the new _MAIN table.");
            }

            //PostProcessing
            if (bURLChanged)
            {
                setInconsistentDeviceDataset();
                CTV4Clipboard.clipboard.data.Clear();//remove all old data in clipboard as they may not work with new version
                m_virtualTreeManager.clearAll();
            }

            filenameManager.init(this);

            if (bURLChanged)
            {
                onVersionChanged();
            }
            else if (versionNotChangedEvent != null)
            {
                versionNotChangedEvent(this, EventArgs.Empty);
            }

            // Restoration matches saved nodes by name or id in the converted tree. The version
            // change events above have already run by then.
            if (bCompatible)
            {
                restoreCurrentSelectionState(currentSelectionList, out a_bCurrentDirectoryConverted, out a_bSelectedTreeNodesConverted);
                restoreCurrentCommTreeNode(currentCommList, out a_bCurrentCommTreeNodesConverted);
            }
            fireEvents();
            // True when the version's URL changed, the same condition that raised
            // versionChangedEvent instead of versionNotChangedEvent.
            return bURLChanged;
        }

        /// <summary>
        /// Notifies subscribers, then records the module as
        /// "&lt;moduleFullKey&gt;:&lt;currentVersionNr&gt;" in provider.lastUsedModule.
        /// </summary>
        void onVersionChanged()
        {
            if (versionChangedEvent != null)
            {
                versionChangedEvent(this, EventArgs.Empty);
            }
            provider.lastUsedModule = database.moduleFullKey + ":" + database.versionTable.currentVersionNr.ToString();
        }

        /// <summary>
        /// Raised only when called from elsewhere in the class; nothing in this method body decides
        /// when the compatibility range applies.
        /// </summary>
        internal void onCompatibilityRangeUsed()
        {
            if (compatibilityRangeUsedEvent != null)
            {
                compatibilityRangeUsedEvent(this, EventArgs.Empty);
            }
        }

        public event EventHandler defaultsLoadedEvent;
        /// <summary>
        /// Resets the tree to defaults under partlyInitialize. Unlike init and setVersion, it
        /// passes false to loadDefaults and finds sif objects by walking directory nodes in
        /// nodeList instead of directoryTable. The dataset is marked inconsistent, a refresh is
        /// requested, and defaultsLoadedEvent is raised last.
        /// </summary>
        public void loadDefaults()
        {
            m_Database.pushTV4Action(TTV4Action.partlyInitialize);
            database.currentTreeTable.loadDefaults(false);
            CTV4Clipboard.clipboard.data.Clear();//remove all old data in clipboard as they may not work with new version
            HashSet<ISIFDataCoreWrapper> processedSifs = new HashSet<ISIFDataCoreWrapper>();
            // Each distinct sif is reinitialised once. An exception is reported and the walk
            // continues with the next directory.
            foreach (IBaseTreeNode node in database.currentTreeTable.nodeList)
            {
                if (node.treeItemType == TTreeItemTypes.Directory)
                {
                    CTV4Directory directory = node.treeItemDirectory as CTV4Directory;
                    if (!processedSifs.Contains(directory.sif))
                    {
                        processedSifs.Add(directory.sif);
                        try
                        {
                            directory.sif.reinitialize();
                        }
                        catch (Exception ex)
                        {
                            showHandledExceptionCallback(ex);
                        }
                    }
                }
            }
            m_Database.popTV4Action();
            setInconsistentDeviceDataset();
            fireEvents();
            // The fireEvents call before this only marks a refresh as pending, so subscribers run
            // before the view refresh actually happens.
            if (defaultsLoadedEvent != null)
            {
                defaultsLoadedEvent(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Printing Support

        /// <summary>
        /// The print methods throw NotSupportedException when the host has not set the matching
        /// callback, for example when it has no printing UI. printDirectory also passes projectData
        /// along.
        /// </summary>
        public void printDirectory(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            if (printDirectoryCallback == null)
            {
                throw new NotSupportedException();
            }
            printDirectoryCallback(a_directoryTreeNode, projectData);
        }

        public void printViewContent(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            if (printViewContentCallback == null)
            {
                throw new NotSupportedException();
            }
            printViewContentCallback(a_directoryTreeNode);
        }

        public void printFrameworkElement(object a_frameworkElement)
        {
            if (printFrameworkElementCallback == null)
            {
                throw new NotSupportedException();
            }
            printFrameworkElementCallback(a_frameworkElement);
        }

        #endregion

        #region ExportSupport

        /// <summary>
        /// Does nothing when no export dialog callback is set, or when the dialog returns a null or
        /// empty filename.
        /// </summary>
        public void exportFileDialog(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            if (showExportCallback != null)
            {
                string strFilename = showExportCallback();

                if (!String.IsNullOrEmpty(strFilename))
                {
                    exportFile(strFilename, a_directoryTreeNode);
                }
            }
        }

        /// <summary>
        /// Builds a PARAMETER table with eight fixed columns, followed by every add-on column
        /// flagged includeInExport. It fills one row per visible parameter or directory under the
        /// given node, adds each distinct sif's own data, and saves the dataset as XML to
        /// a_strFilename.
        /// </summary>
        public void exportFile(string a_strFilename, IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            CTurboDataSet dataSet = new CTurboDataSet();
            CTurboDataTable parameterTable = new CTurboDataTable("PARAMETER");
            parameterTable.addColumn("ID#");
            parameterTable.addColumn("Name");
            parameterTable.addColumn("ShortName");
            parameterTable.addColumn("ProcessedValue");
            parameterTable.addColumn("Unit");
            parameterTable.addColumn("Comment");
            parameterTable.addColumn("Origin");
            parameterTable.addColumn("HelpText");
            // The add-ons and their columns are iterated in the same order and with the same
            // includeInExport test as in exportTreeNode. That keeps the row value at index 8 + k
            // in line with the k-th extra column.
            foreach (ITV4AddOn addOn in addOns)
            {
                if (addOn.addOnListViewColumns != null)
                {
                    foreach (IAddOnListViewColumn addOnListViewColumn in addOn.addOnListViewColumns)
                    {
                        if (addOnListViewColumn.includeInExport)
                        {
                            parameterTable.addColumn(addOnListViewColumn.columnExportName);
                        }
                    }
                }
            }

            // Rows are added before the table is attached to the dataset. The sif data is exported
            // into the dataset before the table is added.
            exportTreeNode(parameterTable, a_directoryTreeNode);

            // Several directories can share one sif object. The set ensures each sif writes its
            // data to the dataset only once.
            HashSet<ISIFDataCoreWrapper> processedSifs = new HashSet<ISIFDataCoreWrapper>();
            exportSifs(dataSet, a_directoryTreeNode, processedSifs);

            dataSet.addTable(parameterTable);
            dataSet.saveXml(a_strFilename);
        }

        /// <summary>
        /// Depth-first over the whole subtree. Unlike exportTreeNode, this does not check
        /// visibility, so a sif under an invisible directory is still exported.
        /// </summary>
        private void exportSifs(CTurboDataSet a_ds, IBaseTreeNode a_treeNode, HashSet<ISIFDataCoreWrapper> a_sifHashSet)
        {
            if (a_treeNode.treeItemType == TTreeItemTypes.Directory)
            {
                if (a_treeNode.treeItemDirectory.hasSIF)
                {
                    CTV4Directory directory = a_treeNode.treeItemDirectory as CTV4Directory;
                    if (!a_sifHashSet.Contains(directory.sif))
                    {
                        directory.sif.exportToDataSet(a_ds);
                        a_sifHashSet.Add(directory.sif);
                    }
                }
            }
            foreach (IBaseTreeNode node in a_treeNode.childNodes)
            {
                exportSifs(a_ds, node, a_sifHashSet);
            }
        }

        /// <summary>
        /// An invisible node contributes no row, but its children are still visited. A visible
        /// parameter below an invisible directory is therefore exported without the directory's
        /// row.
        /// </summary>
        private void exportTreeNode(CTurboDataTable a_parameterTable, IBaseTreeNode a_treeNode)
        {
            // Separators add nothing. Any item type other than parameter, directory or separator
            // throws ArgumentOutOfRangeException.
            if (a_treeNode.isItemVisible)
            {
                switch (a_treeNode.treeItemType)
                {
                    case TTreeItemTypes.Parameter:
                        {
                            string[] astrRow = new string[a_parameterTable.columnCount];
                            astrRow[0] = a_treeNode.treeItemParameter.id.ToString();
                            astrRow[1] = a_treeNode.treeItemParameter.name;
                            astrRow[2] = a_treeNode.treeItemParameter.shortName;
                            astrRow[3] = a_treeNode.treeItemParameter.getProcessed();
                            astrRow[4] = a_treeNode.treeItemParameter.unit;
                            astrRow[5] = a_treeNode.treeItemParameter.comment;
                            string strToolTip = CParameterDataSourceToolTipTextProvider.getParameterDataSourceToolTipText(a_treeNode);
                            astrRow[6] = strToolTip;
                            astrRow[7] = a_treeNode.help;//unfortunately Rich Edit Control has no export functionality
                            // Add-on values start after the eight fixed columns. For example, with
                            // two add-ons exporting one and two columns, columnCount is 11 and the
                            // add-on values go to indexes 8, 9 and 10.
                            int i = 8;
                            foreach (ITV4AddOn addOn in addOns)
                            {
                                if (addOn.addOnListViewColumns != null)
                                {
                                    foreach (IAddOnListViewColumn addOnListViewColumn in addOn.addOnListViewColumns)
                                    {
                                        if (addOnListViewColumn.includeInExport)
                                        {
                                            astrRow[i] = addOnListViewColumn.getColumnExportValue((ITV4TreeNode)a_treeNode);
                                            i++;
                                        }
                                    }
                                }
                            }
                            a_parameterTable.addRow(astrRow);
                        }
                        break;
                    case TTreeItemTypes.Directory:
                        {
                            // Directory rows put the literal "Directory" in the ID# column and the
                            // name in Name. Only the help text is filled besides.
                            string[] astrRow = new string[] { "Directory", a_treeNode.treeItemDirectory.name, "", "", "", "", "", a_treeNode.help };
                            a_parameterTable.addRow(astrRow);
                        }
                        break;
                    case TTreeItemTypes.Separator:
                        {
                            //ignore Separators
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            foreach (IBaseTreeNode child in a_treeNode.childNodes)
            {
                exportTreeNode(a_parameterTable, child);
            }
        }

        #endregion

        #region VirtualTreeManager

        /// <summary>
        /// The local file paths come from the provider. The family and module paths are keyed by
        /// the database's full module key.
        /// </summary>
        public string localFilesPath
        {
            get
            {
                return provider.localFilesPath;
            }
        }

        public string localFamilyFilesPath
        {
            get
            {
                return provider.getLocalFamilyFilesPath(m_Database.moduleFullKey);
            }
        }

        public string localModuleFilesPath
        {
            get
            {
                return provider.getLocalModuleFilesPath(m_Database.moduleFullKey);
            }
        }

        /// <summary>
        /// New virtual directories and separators get the localized "unnamed" text as their name.
        /// Tree flags are rebuilt at once, so the node is usable as soon as it is returned.
        /// </summary>
        public ITV4DirectoryTreeNode createVirtualDirectory(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode, IDirectoryType a_directoryType)
        {
            CVirtualDirectoryTreeNode virtualDirectory = m_virtualTreeManager.createVirtualDirectory(CTV4LanguageManager.languageManager.getString("strUnnamedFolder"), (ITV4DirectoryTreeNode)a_ParentDirectoryTreeNode, a_directoryType);
            m_virtualTreeManager.rebuildTreeFlags();
            return virtualDirectory;
        }

        public ITV4TreeNode createVirtualSeparator(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode)
        {
            CVirtualSeparatorTreeNode virtualSeparator = m_virtualTreeManager.createVirtualSeparator(CTV4LanguageManager.languageManager.getString("strUnnamedSeparator"), (ITV4DirectoryTreeNode)a_ParentDirectoryTreeNode);
            m_virtualTreeManager.rebuildTreeFlags();
            return virtualSeparator;
        }


        /// <summary>
        /// Arguments pass straight through, except that the desired parameter id moves ahead of the
        /// communication id in the manager's parameter order. Tree flags are rebuilt afterwards.
        /// </summary>
        public ITV4TreeNode createVirtualValueParameter(string a_strName, IBaseTreeNode a_ParentTreeNode, TTreeItemFlags a_treeItemFlags, string a_strShortName, string a_strComment,
            string a_strEdit, string a_strUnit, double a_fMinValue, double a_fMaxValue, double a_fDefaultValue, string a_strCommunicationID, int a_nDesiredParameterID = 0)
        {
            ITV4TreeNode node = m_virtualTreeManager.createVirtualValueParameter(a_strName, a_ParentTreeNode, a_treeItemFlags, a_strShortName, a_strComment,
                        a_strEdit, a_strUnit, a_fMinValue, a_fMaxValue, a_fDefaultValue, a_nDesiredParameterID, a_strCommunicationID);
            m_virtualTreeManager.rebuildTreeFlags();
            return node;
        }

        /// <summary>
        /// Adds a copy of a_OriginalTreeNode under a_ParentTreeNode. Linked nodes are first
        /// followed to what they link to, so a new link always points at a real node and never at
        /// another link. Purely virtual directories and separators are copied with their language
        /// texts; everything else becomes a link. a_bCommit false leaves the tree-flag rebuild to
        /// the caller.
        /// </summary>
        public ITV4TreeNode addVirtualTreeNode(IBaseTreeNode a_ParentTreeNode, IBaseTreeNode a_OriginalTreeNode, IDirectoryType a_directoryType, bool a_bCommit)
        {
            switch (a_OriginalTreeNode.treeItemType)
            {
                case TTreeItemTypes.Parameter:
                    // Follows link chains of any length. For example, a link to a link to
                    // parameter P ends at P, and the new link targets P directly.
                    while (a_OriginalTreeNode is CVirtualLinkedParameterTreeNode)
                    {
                        a_OriginalTreeNode = ((CVirtualLinkedParameterTreeNode)a_OriginalTreeNode).linkedTreeNode;
                    }
                    ITV4TreeNode linkedParameter = m_virtualTreeManager.addVirtualLinkedParameter(a_ParentTreeNode, (CTV4ParameterTreeNode)a_OriginalTreeNode);
                    if (a_bCommit)
                    {
                        m_virtualTreeManager.rebuildTreeFlags();
                    }
                    return linkedParameter;
                case TTreeItemTypes.Directory:
                    while (a_OriginalTreeNode is CVirtualLinkedDirectoryTreeNode)
                    {
                        a_OriginalTreeNode = ((CVirtualLinkedDirectoryTreeNode)a_OriginalTreeNode).linkedTreeNode;
                    }
                    ITV4TreeNode directory;
                    // A purely virtual directory has no real node to link to, so a new virtual
                    // directory is created, and its language dictionary is replaced entry by entry
                    // with the original's.
                    if (a_OriginalTreeNode is CVirtualDirectoryTreeNode)
                    {
                        directory = m_virtualTreeManager.createVirtualDirectory(a_OriginalTreeNode.treeItemDirectory.name, (ITV4DirectoryTreeNode)a_ParentTreeNode, a_directoryType);
                        (directory.treeItemDirectory as CVirtualDirectory).languageDict.Clear();
                        // The target dictionary was cleared just before, so Add cannot hit an
                        // existing key unless the source has duplicate keys, which a dictionary
                        // cannot hold.
                        foreach (KeyValuePair<string, string> kvPair in (a_OriginalTreeNode.treeItemDirectory as CVirtualDirectory).languageDict)
                        {
                            (directory.treeItemDirectory as CVirtualDirectory).languageDict.Add(kvPair.Key, kvPair.Value);
                        }
                    }
                    else
                    {
                        directory = m_virtualTreeManager.addVirtualLinkedDirectory((ITV4DirectoryTreeNode)a_ParentTreeNode, (ITV4DirectoryTreeNode)a_OriginalTreeNode, a_directoryType);
                    }

                    if (a_bCommit)
                    {
                        m_virtualTreeManager.rebuildTreeFlags();
                    }
                    return directory;
                case TTreeItemTypes.Separator:
                    while (a_OriginalTreeNode is CVirtualLinkedSeparatorTreeNode)
                    {
                        a_OriginalTreeNode = ((CVirtualLinkedSeparatorTreeNode)a_OriginalTreeNode).linkedTreeNode;
                    }
                    ITV4TreeNode separator;
                    // Same rule as for directories: a purely virtual separator is copied together
                    // with its language texts, and any other separator is linked.
                    if (a_OriginalTreeNode is CVirtualSeparatorTreeNode)
                    {
                        separator = m_virtualTreeManager.createVirtualSeparator(a_OriginalTreeNode.treeItemSeparator.name, (ITV4DirectoryTreeNode)a_ParentTreeNode);
                        (separator.treeItemSeparator as CVirtualSeparator).languageDict.Clear();
                        foreach (KeyValuePair<string, string> kvPair in (a_OriginalTreeNode.treeItemSeparator as CVirtualSeparator).languageDict)
                        {
                            (separator.treeItemSeparator as CVirtualSeparator).languageDict.Add(kvPair.Key, kvPair.Value);
                        }
                    }
                    else
                    {
                        separator = m_virtualTreeManager.addVirtualLinkedSeparator((ITV4DirectoryTreeNode)a_ParentTreeNode, a_OriginalTreeNode);
                    }
                    if (a_bCommit)
                    {
                        m_virtualTreeManager.rebuildTreeFlags();
                    }
                    return separator;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Copies the given parameters and directories, including each directory's full contents,
        /// under one target. Top-level nodes of other types are skipped. Every node in the
        /// flattened list is copied with commit false, and tree flags are rebuilt once at the end.
        /// </summary>
        public IList<ITV4TreeNode> addVirtualTreeNodesWithSubParameters(ITV4DirectoryTreeNode a_ParentDirectoryTreeNode, IList<IBaseTreeNode> a_OriginalTreeNodes, IDirectoryType a_directoryType)
        {
            List<ITV4TreeNode> resultNodes = new List<ITV4TreeNode>(a_OriginalTreeNodes.Count);
            Dictionary<IBaseTreeNode, IBaseTreeNode> originalNodeDict = new Dictionary<IBaseTreeNode, IBaseTreeNode>(a_OriginalTreeNodes.Count);
            List<IBaseTreeNode> totalOriginalNodes = new List<IBaseTreeNode>(a_OriginalTreeNodes.Count);
            //order all Nodes to put directories in the front
            foreach (IBaseTreeNode node in a_OriginalTreeNodes)
            {
                // A directory is followed by all of its contents, so a parent always comes before
                // its children in totalOriginalNodes. The lookup in the loop below depends on that
                // order.
                if (node.treeItemType == TTreeItemTypes.Parameter)
                {
                    totalOriginalNodes.Add(node);
                }
                if (node.treeItemType == TTreeItemTypes.Directory)
                {
                    totalOriginalNodes.Add(node);
                    totalOriginalNodes.AddRange(((IBaseDirectoryTreeNode)node).getAllTreeNodesInDirectory(true));
                }
            }
            // For example, given directory D containing parameter P, the list is [D, P]. D is
            // copied under the target as D', and P's parent D is found in the dictionary, so P is
            // copied under D'. Nodes whose parent was not copied go directly under the target.
            foreach (ITV4TreeNode originalNode in totalOriginalNodes)
            {
                ITV4TreeNode newVirtualNode;
                if (originalNode.parentTreeNode != null && originalNodeDict.ContainsKey(originalNode.parentTreeNode))
                {
                    newVirtualNode = addVirtualTreeNode(originalNodeDict[originalNode.parentTreeNode], originalNode, a_directoryType, false);
                }
                else
                {
                    newVirtualNode = addVirtualTreeNode(a_ParentDirectoryTreeNode, originalNode, a_directoryType, false);
                }
                // Dictionary.Add throws ArgumentException if the same node appears twice, for
                // example a parameter that is selected and also inside a selected directory.
                originalNodeDict.Add(originalNode, newVirtualNode);
                resultNodes.Add(newVirtualNode);
            }
            // One rebuild covers every node added with commit false above.
            m_virtualTreeManager.rebuildTreeFlags();
            return resultNodes;
        }

        /// <summary>
        /// Dispatches on item type to the virtual tree manager. Any other type throws
        /// ArgumentException.
        /// </summary>
        public void deleteVirtualTreeNode(IBaseTreeNode a_TreeNodeToDelete)
        {
            switch (a_TreeNodeToDelete.treeItemType)
            {
                case TTreeItemTypes.Parameter:
                    m_virtualTreeManager.deleteOrRemoveVirtualParameter(a_TreeNodeToDelete);
                    break;
                case TTreeItemTypes.Directory:
                    m_virtualTreeManager.deleteOrRemoveVirtualDirectory(a_TreeNodeToDelete as ITV4DirectoryTreeNode);
                    break;
                case TTreeItemTypes.Separator:
                    m_virtualTreeManager.deleteOrRemoveVirtualSeparator(a_TreeNodeToDelete);
                    break;
                default:
                    throw new ArgumentException();
            }
        }

        public void reorderVirtualTreeNodes(IList<IBaseTreeNode> a_VirtualTreeNodes, IBaseTreeNode a_InsertAtVirtualTreeNode)
        {
            m_virtualTreeManager.reorderVirtualTreeNodes(a_VirtualTreeNodes, a_InsertAtVirtualTreeNode);
        }

        public void saveVirtualTreeToDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType)
        {
            m_virtualTreeManager.saveVirtualTreeToDataset(a_dataset, a_dirType);
        }

        public void loadVirtualTreeFromDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType)
        {
            m_virtualTreeManager.loadVirtualTreeFromDataset(a_dataset, a_dirType);
        }

        /// <summary>
        /// Silently ignored when the host has set no drag-and-drop callback.
        /// </summary>
        public void doDragNDrop(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation)
        {
            if (doDragNDropCallback != null)
            {
                doDragNDropCallback(a_source, a_nodes, a_operation);
            }
        }

        /// <summary>
        /// Returns the shared static clipboard list itself. setVersion, convertVersion and
        /// loadDefaults clear this same list.
        /// </summary>
        public List<IBaseTreeNode> clipboardData
        {
            get
            {
                return CTV4Clipboard.clipboard.data;
            }
        }

        #endregion

        #region Headless support

        /// <summary>
        /// The headless events are pure forwarders. Subscriptions are kept by m_viewChangeManager,
        /// which raises them when events are fired.
        /// </summary>
        public new event EventHandler parametersRebuildAndTreeVisualsEvent
        {
            add
            {
                m_viewChangeManager.parametersRebuildAndTreeVisualsEvent += value;
            }
            remove
            {
                m_viewChangeManager.parametersRebuildAndTreeVisualsEvent -= value;
            }
        }

        public new event EventHandler<CRebuildAllEventArgs> allChangedEvent
        {
            add
            {
                m_viewChangeManager.allChangedEvent += value;
            }
            remove
            {
                m_viewChangeManager.allChangedEvent -= value;
            }
        }

        public new event EventHandler rebuildNothingEvent
        {
            add
            {
                m_viewChangeManager.rebuildNothingEvent += value;
            }
            remove
            {
                m_viewChangeManager.rebuildNothingEvent -= value;
            }
        }

        /// <summary>
        /// Only marks a refresh as pending. The view change manager is called later from
        /// fireEventsTick.
        /// </summary>
        public void fireEvents()
        {
            fireEvents(false);
        }

        /// <summary>
        /// a_bForce fires immediately, drops any pending request and restarts the quiet period, so
        /// the next tick-driven fire waits FIRE_EVENT_WAIT_TIME ticks.
        /// </summary>
        public void fireEvents(bool a_bForce)
        {
            if (a_bForce)
            {
                m_bFireEventsWaiting = false;
                m_nFireEventsWaitTime = FIRE_EVENT_WAIT_TIME;
                m_viewChangeManager.fireEvents(a_bForce);
            }
            else
            {
                m_bFireEventsWaiting = true;
            }
        }

        /// <summary>
        /// Suspension and resumption are handled entirely by m_viewChangeManager.
        /// </summary>
        public void suspendEventSystem()
        {
            m_viewChangeManager.suspendEventSystem();
        }

        public void resumeEventSystem()
        {
            m_viewChangeManager.resumeEventSystem();
        }

        public void invalidateAll()
        {
            m_viewChangeManager.signalRebuildAll();
        }

        /// <summary>
        /// Meant to be called on a regular tick by the host. After each fire, the next three ticks
        /// only count down from 3 to 0, and the fourth tick fires if a request is pending.
        /// Refreshes therefore happen at most once every four ticks, and requests in between are
        /// merged. The counter starts at 0, so the first pending request fires on the first tick.
        /// </summary>
        public void fireEventsTick(object sender, EventArgs args)
        {
            if (m_nFireEventsWaitTime > 0)
            {
                m_nFireEventsWaitTime--;
                return;
            }
            // Several fireEvents calls between ticks leave a single true flag, so they produce
            // only one view update.
            if (m_bFireEventsWaiting)
            {
                m_bFireEventsWaiting = false;
                m_nFireEventsWaitTime = FIRE_EVENT_WAIT_TIME;
                m_viewChangeManager.fireEvents(false);
            }
        }

        #endregion

        #region contextMenu

        /// <summary>
        /// The items are built and stored in m_contextMenuManager. Callers read them through
        /// treeViewContextMenuItems.
        /// </summary>
        public void createTreeViewContextMenuItems(ITV4DirectoryTreeNode a_Node,  bool a_bOnline)
        {
            m_contextMenuManager.createTreeViewContextMenuItems(a_Node, a_bOnline);
        }

        public IList<CTV4ContextMenuItem> treeViewContextMenuItems
        {
            get
            {
                return m_contextMenuManager.treeViewContextMenuItems;
            }
        }

        /// <summary>
        /// Builds the items and returns the manager's list. That list is the manager's own, so the
        /// next call can change it.
        /// </summary>
        public IList<CTV4ContextMenuItem> createListViewContextMenuItems(IList<IBaseTreeNode> a_NodeList, bool a_bOnline)
        {
            m_contextMenuManager.createListViewContextMenuItems(a_NodeList, a_bOnline);
            return m_contextMenuManager.listViewContextMenuItems;
        }
        #endregion

        #region flash

        /// <summary>
        /// Raises flashItemsEvent through invokeObject when one is set, otherwise directly on the
        /// calling thread.
        /// </summary>
        public void flashTreeNodes(IEnumerable<CFlashInfo> a_ItemsToFlash, Guid a_callerGUID)
        {

            IXRIRIO.PureBaseTools.MethodInvoker function = new IXRIRIO.PureBaseTools.MethodInvoker(() =>
            {
                if (flashItemsEvent != null)
                {
                    flashItemsEvent(this, new CFlashItemsEventArgs() { flashTreeNodes = a_ItemsToFlash, callerGUID = a_callerGUID });
                }
            });

            if (invokeObject == null)
            {
                function();
            }
            else
            {
                invokeObject.invoke(function);
            }            
        }

        public event EventHandler<CFlashItemsEventArgs> flashItemsEvent;

        /// <summary>
        /// Unlike flashTreeNodes, this has no null check and always goes through invokeObject.
        /// </summary>
        public void flashGUIElements(IList<string> a_GUIElementsToFlash)
        {
            IXRIRIO.PureBaseTools.MethodInvoker function = () =>
            {
                if (flashGUIElementsEvent != null)
                {
                    flashGUIElementsEvent(this, new CFlashGUIElementsEventArgs() { flashGUIElements = a_GUIElementsToFlash });
                }
            };

            invokeObject.invoke(function);
        }

        public event EventHandler<CFlashGUIElementsEventArgs> flashGUIElementsEvent;

        /// <summary>
        /// The callback runs through invokeObject, and its result is passed back to the caller.
        /// </summary>
        public object getGUIElementRect(string a_strGUIElementName)
        {
            return invokeObject.invoke(getGUIElementRectCallback, a_strGUIElementName);
        }

        public object getTreeNodeRect(IBaseTreeNode a_treeNode)
        {
            return invokeObject.invoke(getTreeNodeRectCallback, a_treeNode);
        }
        #endregion

        #region resetLayout

        /// <summary>
        /// Only raises resetLayoutEvent; the host's handlers carry out the reset.
        /// </summary>
        public void resetLayout()
        {
            if (resetLayoutEvent != null)
            {
                resetLayoutEvent(this, EventArgs.Empty);
            }
        }

        public event EventHandler resetLayoutEvent;

        #endregion
            
        #region Commands
        /// <summary>
        /// Several callbacks can share one name. Registering the same delegate twice makes it run
        /// twice. The lock makes registration and lookup safe across threads.
        /// </summary>
        public void registerCommand(string a_strCommandName, Delegate a_ExecuteCallback)
        {
            lock (m_commandsDict)
            {
                if (!m_commandsDict.ContainsKey(a_strCommandName))
                {
                    m_commandsDict.Add(a_strCommandName, new List<Delegate>());
                }
                m_commandsDict[a_strCommandName].Add(a_ExecuteCallback);
            }
        }

        /// <summary>
        /// Unknown names are ignored. The callbacks are copied under the lock and invoked after it
        /// is released, so a registration made during execution only affects later calls.
        /// </summary>
        public void executeCommand(string a_strCommandName, params object[] a_args)
        {
            Delegate[] commandsArray = null;
            lock (m_commandsDict)
            {
                if (!m_commandsDict.ContainsKey(a_strCommandName))
                {
                    return;
                }
                commandsArray = m_commandsDict[a_strCommandName]?.ToArray();
            }
            if (commandsArray != null)
            {
                foreach (Delegate d in commandsArray)
                {
                    // DynamicInvoke checks a_args against each delegate's parameters at run time.
                    // An exception thrown inside a callback arrives wrapped in
                    // TargetInvocationException, and the remaining callbacks for the name do not
                    // run.
                    d.DynamicInvoke(a_args);
                }
            }
        }

        #endregion

        #region GUI refrences
        /// <summary>
        /// These GUI wrappers do nothing when the host has not assigned the matching callback or
        /// has no handler for the event.
        /// </summary>
        public void ensureVisibilityOfTreeNode(IBaseTreeNode a_treeNode)
        {
            if (ensureVisibilityOfTreeNodeCallback != null)
            {
                ensureVisibilityOfTreeNodeCallback(a_treeNode);
            }
        }

        public void focusTreeNode(IBaseTreeNode a_treeNode)
        {
            if (focusTreeNodeCallback != null)
            {
                focusTreeNodeCallback(a_treeNode);
            }
        }

        public void onContextMenuPopup(object a_sender, CContextMenuPopupEventArgs a_args)
        {
            if (contextMenuPopupEvent != null)
            {
                contextMenuPopupEvent(a_sender, a_args);
            }
        }

        public event EventHandler<CContextMenuPopupEventArgs> contextMenuPopupEvent;
        #endregion
        #endregion

        #region IDisposable Member

        /// <summary>
        /// Signalled by Timer.Dispose when no online timer callback is still running. Dispose
        /// blocks on it.
        /// </summary>
        private readonly ManualResetEvent m_onlineTimerDisposed = new ManualResetEvent(false);
        private System.Threading.Timer m_onlineTimer;

        /// <summary>
        /// Order matters: the online timer is stopped and awaited first, so no onlineTimerTick runs
        /// during teardown. Then add-ons that implement IDisposable are disposed, then every
        /// directory's sif, and last the communication manager, but only if it was ever created.
        /// </summary>
        public void Dispose()
        {
            // Dispose(WaitHandle) signals m_onlineTimerDisposed only after any callback still in
            // progress has finished. WaitOne waits for that.
            m_onlineTimer.Dispose(m_onlineTimerDisposed);
            m_onlineTimerDisposed.WaitOne();
            m_onlineTimerDisposed.Dispose();
            // addOns is assigned by loadAddOns, which init schedules, so this loop needs init to
            // have completed.
            foreach (ITV4AddOn addOn in addOns)
            {
                if (addOn is IDisposable)
                {
                    ((IDisposable)addOn).Dispose();
                }
            }
            foreach (CTV4Directory directory in database.directoryTable.directories.Values)
            {
                ((IDisposable)directory.sif).Dispose();
            }
            // Checking IsValueCreated avoids building a communication manager only to dispose it.
            if (m_communicationManager.IsValueCreated)
            {
                m_communicationManager.Value.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Version information comes from the provider for this instance's database.
        /// </summary>
        public CTV4VersionInfo getVersionInfo()
        {
            return provider.getVersionInfo(m_Database);
        }
    }
}
