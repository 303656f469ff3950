/*
 * Provides a WPF tree control in which the user builds a tree of their own folders over the
 * database tree, using virtual directories of type CUserTreeDirectoryType.singelton. The user tree
 * is kept per version. It is written to a version-named default file when the window closes or the
 * version changes, and it is read back at start-up, after a version change, or from the module
 * directory when no user file exists. Users can open, save and replace trees through buttons, a
 * context menu, and a combobox that lists the fixed trees for the current version followed by up
 * to three recent files. Folders can be added, renamed, deleted, cut and pasted, or dragged in.
 * The flag m_bInProgramInternalRecentTreeComboboxSelectionChanged is raised around every
 * programmatic combobox change so that the selection handlers do not reload a tree or clear the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.CommonTreeAddOn;

namespace IXRIRIO.View4.UserTreeAddOn {
    /// <summary>
    /// Das UserTree AddOn
    /// </summary>
    public partial class CUserTreeControl : CCommonBaseTreeControl {
        /// <summary>
        /// Eindeutige GUID des AddOns
        /// </summary>
        private static readonly Guid GUID = new Guid("B86C19F6-7CE2-45c8-9D55-7FDEF2BDBF1C");
        /// <summary>
        /// Resource manager built from the _Language table of the fixed tree configuration and
        /// passed to every fixed entry. It stays null when no configuration file was read, and the
        /// language handler checks for that.
        /// </summary>
        CWPFLanguageResourceManager m_fixedTreeEntryRM = null;

        /// <summary>
        /// Upper bound of the recent file list. When a fourth file is added,
        /// updateRecentFileListWithNewFile drops the entry at index 0, which is the oldest.
        /// </summary>
        private const int MAX_RECENT_FILES_COUNT = 3;
        /// <summary>
        /// In-memory snapshot of the user tree taken when a version change starts. A cancelled
        /// change restores the tree from it, and a completed change discards it.
        /// </summary>
        CTurboDataSet m_versionChangingBackupDataSet = null;
        /// <summary>
        /// Collapsed tree item with children that the cursor is hovering over during a drag.
        /// directoryChangedTimerCallback expands it once the hover has lasted long enough.
        /// </summary>
        TreeViewItem m_DragDropExpandItem = null;
        /// <summary>
        /// Item whose background currently shows the drag highlight, so that removeHoverItem can
        /// reset it before another item is highlighted.
        /// </summary>
        TreeViewItem m_hoverTreeViewItem = null;
        /// <summary>
        /// Hover time in milliseconds before a collapsed item expands under a dragged object.
        /// </summary>
        private const int EXPEND_SUB_DIRECTORY_TIME = 1000;// 1sec
        /// <summary>
        /// Height in device-independent pixels of the strips at the top and bottom edges of the
        /// tree where a drag scrolls the view.
        /// </summary>
        private const int SCROLL_AREA_SIZE = 20;

        /// <summary>
        /// Exposes the combined collection of fixed entries, an optional Separator and recent
        /// entries. Because it is an ObservableCollection, bound controls see every Clear and Add.
        /// </summary>
        public IList<object> combinedRecentTreesList {
            get { return m_combinedRecentTreesList; }
        }
        /// <summary>
        /// The flag is raised for the whole rebuild, so that clearing the collection and nulling
        /// the selection do not make the selection handler load a tree or prompt for saving.
        /// </summary>
        private void rebuildCombinedRecentTreeList() {
            m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
            m_combinedRecentTreesList.Clear();
            foreach(CFileNameEntry treeEntry in m_fixedTreeFileNames) {
                // Only fixed trees configured for the current version are listed. Entries for
                // other versions stay in m_fixedTreeFileNames and reappear after a version change
                // triggers a rebuild.
                if(treeEntry.version == m_database.versionTable.currentVersionNr) {
                    m_combinedRecentTreesList.Add(treeEntry);
                }
            }
            // The separator goes in only when both groups have entries. For example, two fixed
            // entries and one recent file give four items: two fixed, the separator, then the
            // recent file.
            if(m_combinedRecentTreesList.Count > 0 && m_rectentTreeFileNames.Count > 0){
                m_combinedRecentTreesList.Add(new Separator());
            }
            // Recent files are appended in list order, oldest first, because new files are added
            // at the end of m_rectentTreeFileNames.
            foreach(CFileNameEntry recentTreeFileEntry in m_rectentTreeFileNames) {
                m_combinedRecentTreesList.Add(recentTreeFileEntry);
            }
            // The rebuild leaves nothing selected. Callers such as updateRecentFileListWithNewFile
            // or restoreRecentTreeComboboxSelection select an entry afterwards under the same
            // flag.
            m_ctrlRecentTreeCombobox.SelectedItem = null;
            m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
        }
        ObservableCollection<object> m_combinedRecentTreesList = new ObservableCollection<object>();
        List<CFileNameEntry> m_fixedTreeFileNames = new List<CFileNameEntry>();
        List<CFileNameEntry> m_rectentTreeFileNames = new List<CFileNameEntry>();
        /// <summary>
        /// Maps a version number to the fixed entry whose Default column is "True". If several rows
        /// mark a default for the same version, the last row read wins.
        /// </summary>
        Dictionary<int, CFileNameEntry> m_defaultFixedTreeFileNameEntry = new Dictionary<int, CFileNameEntry>();
        /// <summary>
        /// DateTime.MinValue means that no drag-hover expansion is pending.
        /// </summary>
        DateTime m_DragDropExpandTime = DateTime.MinValue;
        /// <summary>
        /// Time of the last click on the item that is already the current directory, used for
        /// slow-click renaming. DateTime.MinValue means that no click is armed.
        /// </summary>
        DateTime m_LastClickTime = DateTime.MinValue;

        /// <summary>
        /// Creates an instance of the CUserTreeControl class
        /// </summary>
        public CUserTreeControl() {
            // InitializeComponent has to run first, because it creates m_ctrlUserTree, which is
            // assigned to m_ctrlTree. The command bindings and drag handlers below are attached to
            // m_ctrlTree.
            InitializeComponent();
            Focusable = true;

            // Setup Language
            m_rm = new CWPFLanguageResourceManager("UserTreeAddOnLanguages.xml");
            m_rm.translateControl(this);

            // Assign the right treeviews
            m_ctrlTree = m_ctrlUserTree;
            // The user tree starts collapsed. The flag is set before init() so that init() already
            // sees the value.
            m_bExpandTreeAtStart = false;

            init();

            // initialize cut copy paste commands
            m_ctrlTree.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut,
                                                              CutCommandBinding_Executed,
                                                              CutCommandBinding_CanExecute));
            m_ctrlTree.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste,
                                                              PasteCommandBinding_Executed,
                                                              PasteCommandBinding_CanExecute));

            // initialize drag and drop
            m_ctrlTree.DragEnter += new DragEventHandler(m_ctrlTree_Dragging);
            m_ctrlTree.DragOver += new DragEventHandler(m_ctrlTree_Dragging);
            m_ctrlTree.Drop += new DragEventHandler(m_ctrlTree_Drop);

            // Initialize the directory types
            CUserTreeDirectoryType.singelton.closedFolderImage = this.FindResource("closedUserFolderImage") as ImageSource;
            CUserTreeDirectoryType.singelton.openFolderImage = this.FindResource("openUserFolderImage") as ImageSource;
        }

        /// <summary>
        /// The base class is set up first, then this control subscribes to the version life-cycle
        /// events, start-up, online-mode and rebuild events, and the database language change.
        /// These handlers drive all loading and saving of the user tree.
        /// </summary>
        public override void setDatabase(IBaseDatabase a_database) {
            base.setDatabase(a_database);

            // Add events to track version changes
            m_applicationRemoteControl.versionChangingEvent += new EventHandler(m_applicationRemoteControl_versionChangingEvent);
            m_applicationRemoteControl.versionNotChangedEvent += new EventHandler(m_applicationRemoteControl_versionNotChangedEvent);
            m_applicationRemoteControl.versionChangedEvent += new EventHandler(m_applicationRemoteControl_versionChangedEvent);
            m_applicationRemoteControl.appStartedEvent += new EventHandler(m_applicationRemoteControl_appStartedEvent);
            m_applicationRemoteControl.isOnlineModeChangedEvent += new EventHandler(m_applicationRemoteControl_isOnlineModeChangedEvent);
            m_applicationRemoteControl.allChangedEvent += new EventHandler<CRebuildAllEventArgs>(m_applicationRemoteControl_allChangedEvent);
            // Track Language changes
            m_database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);
        }

        /// <summary>
        /// The order matters. The recent list and the fixed configuration fill the combobox
        /// collection before the default tree loads, and restoreRecentTreeComboboxSelection at the
        /// end of that load searches that collection.
        /// </summary>
        void m_applicationRemoteControl_appStartedEvent(object sender, EventArgs e) {
            loadRecentFileList();
            loadFixTreeConfig();
            loadDefaultUserTreeForCurrentVersion(true);
        }
        /// <summary>
        /// Keeps the names of the fixed entries in the database language. The resource manager is
        /// null when no fixed tree configuration was loaded.
        /// </summary>
        void m_database_languageChangedEvent(object sender, EventArgs e) {
            if(m_fixedTreeEntryRM != null) {
                m_fixedTreeEntryRM.setLanguage(m_database.language);
            }
        }
        /// <summary>
        /// Reads "&lt;moduleName&gt;_fixedTreeConfig.xml" from the module directory. For example,
        /// module "M" gives "M_fixedTreeConfig.xml". If the file is missing, the method returns
        /// without rebuilding the combobox list. A missing table or column throws before any row is
        /// read, and the exception is shown through CHandledExceptionDlg.
        /// </summary>
        void loadFixTreeConfig() {
            string configFileName = m_database.getAdditionalValue("ModuleDirectory") as string;
            configFileName = Path.Combine(configFileName, m_database.moduleName + "_fixedTreeConfig.xml");
            if(!File.Exists(configFileName)) {
                return;
            }
            try {
                CTurboDataSet fixedTreeConfigFileDataSet = new CTurboDataSet();
                fixedTreeConfigFileDataSet.readXml(configFileName);

                CTurboDataTable languageTable = fixedTreeConfigFileDataSet.getTable("_Language");
                if(languageTable == null) {
                    throw new Exception("Missing Table _Language in " + configFileName);
                }
                m_fixedTreeEntryRM = new CWPFLanguageResourceManager(languageTable);
                m_fixedTreeEntryRM.setLanguage(m_database.language);

                CTurboDataTable treesTable = fixedTreeConfigFileDataSet.getTable("FixedTrees");
                if(treesTable == null) {
                    throw new Exception("Missing Table FixedTrees in " + configFileName);
                }
                if(!treesTable.containsColumn("ID")) {
                    throw new Exception("Missing ID column in " + configFileName);
                }
                if(!treesTable.containsColumn("FileName")) {
                    throw new Exception("Missing FileName column in " + configFileName);
                }
                if(!treesTable.containsColumn("Default")) {
                    throw new Exception("Missing Default column in " + configFileName);
                }
                if(!treesTable.containsColumn("Version")) {
                    throw new Exception("Missing Version column in " + configFileName);
                }


                // Each row becomes a non-recent entry whose FileName is relative to the module
                // directory. A Version that Int32.Parse rejects throws into the catch, and the
                // rows read before it stay in the list.
                for(int row = 0; row < treesTable.rowCount; row++) {
                    CFileNameEntry fileEntry = new CFileNameEntry(m_fixedTreeEntryRM);
                    fileEntry.isRecentFileNameEntry = false;
                    fileEntry.fullFileName = treesTable.getItem("FileName", row);
                    fileEntry.version = Int32.Parse(treesTable.getItem("Version", row));
                    // The comparison is exact and case-sensitive, so only the string "True" marks
                    // a default. A value such as "true" leaves the row as an ordinary fixed entry.
                    if(treesTable.getItem("Default", row) == "True") {
                        m_defaultFixedTreeFileNameEntry[fileEntry.version] = fileEntry;
                    }
                    m_fixedTreeFileNames.Add(fileEntry);
                }
            }
            catch(Exception e) {
                CHandledExceptionDlg.show(e);
            }
            // Runs after both success and failure, so whatever rows were read are shown in the
            // combobox.
            rebuildCombinedRecentTreeList();
        }

        /// <summary>
        /// In online mode New, Open and Save As are disabled. The other editing paths, such as drag
        /// and drop, folder creation, rename and delete, check isOnlineMode themselves.
        /// </summary>
        void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e) {
            m_ctrlNewButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
            m_ctrlOpenButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
            m_ctrlSaveAsButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
        }

        /// <summary>
        /// Saves the current tree into the version dependent default file
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        protected override void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // closing was cancelled, so there is nothing to save
            if(e.Cancel) {
                return;
            }

            // The tree is written to the same per-version file in the user folder that
            // loadDefaultUserTreeForCurrentVersion(true) reads at the next start. An IOException
            // is ignored, and any other exception leaves the handler.
            CTurboDataSet dataset = new CTurboDataSet();
            m_applicationRemoteControl.saveVirtualTreeToDataset(dataset, CUserTreeDirectoryType.singelton);

            // get the filename and save it
            string filename = Path.Combine(getUserFolderPath(), getDefaultFileName());
            try {
                dataset.saveXml(filename);
            }
            catch(IOException) {
                // the file could not be written, ignore it
            }
            // The combobox selection and the recent list are stored even when the tree file could
            // not be written.
            saveRecentTreeComboboxSelection();
            saveRecentFileList();
        }

        /// <summary>
        /// After a completed version change the snapshot is no longer needed. The recent list is
        /// reloaded because its isolated storage file name contains the version number. The
        /// combobox list is rebuilt, and the user's own file for the new version is loaded.
        /// </summary>
        void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e) {
            m_versionChangingBackupDataSet = null;
            loadRecentFileList();
            rebuildCombinedRecentTreeList();
            loadDefaultUserTreeForCurrentVersion(true);
        }

        private string getUserFolderPath() {
            return m_applicationRemoteControl.localModuleFilesPath;
        }
        /// <summary>
        /// Loads the usertree version dependent from the store.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        private void loadDefaultMenuItem_Click(object sender, RoutedEventArgs e) {
            // checkSave(false) asks about saving only when the user tree is not empty and no
            // combobox entry is selected. If the user cancels, or Save As fails, the current tree
            // stays in place.
            if(checkSave(false)) {
                deleteUserTree();

                // load tro file for current version
                loadDefaultUserTreeForCurrentVersion(false);
            }
        }
        /// <summary>
        /// Loads the default usertree for the current version.
        /// </summary>
        /// <param name="a_bLoadOwnFile">Describes if its load own file or module defined file</param>
        void loadDefaultUserTreeForCurrentVersion(bool a_bLoadOwnFile) {
            // Picks the file in order: the user-folder default file when a_bLoadOwnFile is true
            // and that file exists, otherwise the fixed default entry for the current version,
            // otherwise the module-directory file named by getDefaultFileName. It loads that file
            // if it exists and fires events in every case.
            string fileName = "";
            // This flag becomes true as soon as the own file is requested, not when reading
            // succeeds. It decides whether the registry-stored combobox selection is restored at
            // the end.
            bool bSuccessfullyLoadedRestoreFile = false;
            if(a_bLoadOwnFile) {
                bSuccessfullyLoadedRestoreFile = true;
                // load tro file for copy version saved by user
                fileName = Path.Combine(getUserFolderPath(), getDefaultFileName());
            }
            CFileNameEntry fileToLoad = null;
            // Example: no user file exists and version 2 has a default fixed entry "A.xml", so
            // ModuleDirectory\A.xml is chosen. Without such an entry, module "M" gives
            // ModuleDirectory\M_v2_UserTree.TroUserTree.
            if(!File.Exists(fileName)) {
                if(m_defaultFixedTreeFileNameEntry.ContainsKey(m_database.versionTable.currentVersionNr)) {
                    fileToLoad = m_defaultFixedTreeFileNameEntry[m_database.versionTable.currentVersionNr];
                    fileName = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, fileToLoad.fullFileName);
                }
                else {
                    fileName = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, getDefaultFileName());
                }
            }
            // When none of the candidate files exists, nothing is loaded, but fireEvents still
            // runs.
            if(File.Exists(fileName)) {
                try {
                    // Loads the old usertree
                    CTurboDataSet oldTree = new CTurboDataSet();
                    oldTree.readXml(fileName, false);
                    m_applicationRemoteControl.loadVirtualTreeFromDataset(oldTree, CUserTreeDirectoryType.singelton);
                }
                catch(Exception exp) {
                    (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(exp);
                }
            }
            m_applicationRemoteControl.fireEvents();

            // fileToLoad is set only when the fixed default entry was used. Selecting it under the
            // flag shows it in the combobox without SelectionChanged loading it a second time.
            if(fileToLoad != null) {
                m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
                m_ctrlRecentTreeCombobox.SelectedItem = fileToLoad;
                m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
            }
            // The registry selection is restored after the fixed default selection, so it takes
            // precedence when both apply.
            if(bSuccessfullyLoadedRestoreFile) {
                restoreRecentTreeComboboxSelection();
            }
        }
        /// <summary>
        /// returns version related tree file name
        /// </summary>
        System.String getDefaultFileName() {
            // Example: moduleName "M" and current version 3 give "M_v3_UserTree.TroUserTree". The
            // same name serves for the user-folder file, the module fallback and the Save As
            // suggestion.
            return m_database.moduleName + "_v" + m_database.versionTable.currentVersionNr.ToString() + "_UserTree.TroUserTree";
        }

        /// <summary>
        /// Restore the Tree if the Version was not changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>

        void m_applicationRemoteControl_versionNotChangedEvent(object sender, EventArgs e) {
            // versionChangingEvent deleted the user tree, so a cancelled version change must
            // reload it from the snapshot. The snapshot is then dropped.
            m_applicationRemoteControl.loadVirtualTreeFromDataset(m_versionChangingBackupDataSet, CUserTreeDirectoryType.singelton);
            m_versionChangingBackupDataSet = null;
        }

        /// <summary>
        /// We save the Virtual Usertree in a temporaly UserTree file and delete the tree!
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        void m_applicationRemoteControl_versionChangingEvent(object sender, EventArgs e) {

            // First save the Tree to the temporal dataset
            m_versionChangingBackupDataSet = new CTurboDataSet();
            m_applicationRemoteControl.saveVirtualTreeToDataset(m_versionChangingBackupDataSet, CUserTreeDirectoryType.singelton);

            // get the filename and save it
            string filename = Path.Combine(getUserFolderPath(), getDefaultFileName());
            // Unlike MainWindow_Closing, this save has no catch, so a write error leaves the
            // handler before the selection is saved and the tree is deleted.
            m_versionChangingBackupDataSet.saveXml(filename);
            saveRecentTreeComboboxSelection();
            saveRecentFileList();
            deleteUserTree();
        }

        /// <summary>
        /// The base class's periodic timer also drives the drag-hover expansion. Example: hovering
        /// starts at t=0 and a tick at t=1.2 s finds more than 1000 ms elapsed, so the item expands
        /// and the pending state is cleared.
        /// </summary>
        protected override void directoryChangedTimerCallback(object a_sender, EventArgs a_args) {
            base.directoryChangedTimerCallback(a_sender, a_args);
            if(m_DragDropExpandItem != null) {
                if((DateTime.Now - m_DragDropExpandTime).TotalMilliseconds > EXPEND_SUB_DIRECTORY_TIME) {
                    m_DragDropExpandTime = DateTime.MinValue;
                    m_DragDropExpandItem.IsExpanded = true;
                    m_DragDropExpandItem = null;
                }
            }
        }

        #region Drag&Drop

        /// <summary>
        /// The drag data is read from the first offered format as a list of tree nodes. Copy is
        /// allowed only offline and only if every node is a directory that has a parent; one file
        /// or root node rejects the whole drag. An empty list passes with Copy. Scrolling is
        /// checked whatever the effect is.
        /// </summary>
        void m_ctrlTree_Dragging(object sender, DragEventArgs e) {
            e.Effects = DragDropEffects.None;
            List<IBaseTreeNode> droppedNodes = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            if(droppedNodes != null && !m_applicationRemoteControl.isOnlineMode) {
                e.Effects = DragDropEffects.Copy;
                foreach(IBaseTreeNode droppedNode in droppedNodes) {
                    if(droppedNode.treeItemType != TTreeItemTypes.Directory) {
                        e.Effects = DragDropEffects.None;
                        break;
                    }
                    // Nicht, wenn direkt das Root-Verzeichnis gezogen wird
                    if(droppedNode.parentTreeNode == null) {
                        e.Effects = DragDropEffects.None;
                        break;
                    }
                }
            }
            checkTreeDraggingScrolling(e);
            e.Handled = true;
        }

        /// <summary>
        /// Handles a drag over a single item. The previous highlight is cleared first. A new item
        /// under the cursor that has collapsed children starts the expansion timer, and any other
        /// new item cancels it. A directory that is the target, or one of the target's ancestors,
        /// is rejected to keep a folder from being dropped into itself.
        /// </summary>
        void TreeViewItem_Dragging(object sender, DragEventArgs e) {
            removeHoverItem();
            List<IBaseTreeNode> droppedNodes = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            if(droppedNodes != null && !m_applicationRemoteControl.isOnlineMode) {
                e.Effects = DragDropEffects.Copy;
                TreeViewItem treeViewItem = findTreeViewItem(e.Source as DependencyObject);
                if(treeViewItem != null) {
                    // A repeated DragOver on the same item keeps the original start time. Without
                    // this check the timer would restart on every mouse move and the item would
                    // not expand.
                    if(treeViewItem != m_DragDropExpandItem) {
                        if(treeViewItem.HasItems && !treeViewItem.IsExpanded) {
                            m_DragDropExpandItem = treeViewItem;
                            m_DragDropExpandTime = DateTime.Now;
                        }
                        else {
                            m_DragDropExpandItem = null;
                            m_DragDropExpandTime = DateTime.MinValue;
                        }
                    }

                    foreach(IBaseTreeNode droppedNode in droppedNodes) {
                        ITV4DirectoryTreeNode dropTargetNode = treeViewItem.Tag as ITV4DirectoryTreeNode;
                        if(droppedNode.treeItemType == TTreeItemTypes.Directory && dropTargetIsInSource(dropTargetNode, droppedNode as ITV4DirectoryTreeNode)) {
                            e.Effects = DragDropEffects.None;
                            break;
                        }
                    }
                    // The highlight is a vertical gradient from bottom (0,1) to top (0,0): window
                    // color at both ends and a light blue band between 45% and 55%.
                    m_hoverTreeViewItem = treeViewItem;
                    treeViewItem.Background = new LinearGradientBrush(new GradientStopCollection(new GradientStop[] {
                        new GradientStop(SystemColors.WindowColor, 0),
                        new GradientStop(Colors.LightBlue, 0.45),
                        new GradientStop(Colors.LightBlue,0.55),
                        new GradientStop(SystemColors.WindowColor, 1)
                    })) {
                        StartPoint = new Point(0, 1),
                        EndPoint = new Point(0, 0)
                    };
                }
            }
            else {
                e.Effects = DragDropEffects.None;
            }
            checkTreeDraggingScrolling(e);
            e.Handled = true;
        }
        /// <summary>
        /// Scrolls while dragging near an edge by the distance the cursor has entered the edge
        /// strip. Example: ActualHeight 300 with no horizontal scroll bar puts the bottom threshold
        /// at 280, so pos.Y 295 scrolls down by 15. At the top, pos.Y 5 scrolls up by 15.
        /// </summary>
        private void checkTreeDraggingScrolling(DragEventArgs a_args) {
            Point pos = a_args.GetPosition(m_ctrlTree);
            ScrollViewer scrollViewer = CVisualExtention.getVisualChildByType(m_ctrlTree, typeof(ScrollViewer)) as ScrollViewer;
            int heightExtention = 0;
            // When the horizontal scroll bar is shown, the bottom strip is moved up by 18 so that
            // the scroll bar area is not counted as content.
            if(scrollViewer.ComputedHorizontalScrollBarVisibility != Visibility.Collapsed) {
                heightExtention = 18;
            }
            if(pos.Y > m_ctrlTree.ActualHeight - SCROLL_AREA_SIZE - heightExtention
                && scrollViewer != null) {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + (pos.Y - m_ctrlTree.ActualHeight + SCROLL_AREA_SIZE + heightExtention));
                // The 50 ms pause after each step limits the scroll speed, because drag-over
                // events keep arriving while the cursor stays in the strip.
                Thread.Sleep(50);
            }
            if(pos.Y < SCROLL_AREA_SIZE && scrollViewer != null) {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - (SCROLL_AREA_SIZE - pos.Y));
                Thread.Sleep(50);
            }
        }
        /// <summary>
        /// Example: source A and target A/B/C. C is not A, then B is not A, then A matches, so the
        /// result is true. For an unrelated target the walk ends at the root and returns false.
        /// </summary>
        private bool dropTargetIsInSource(ITV4DirectoryTreeNode a_dropTargetNode, ITV4DirectoryTreeNode a_dropSourceNode) {
            // This compares the target itself, then walks up from the target to the root and
            // compares each ancestor with the source.
            if(a_dropTargetNode == a_dropSourceNode) {
                return true;
            }
            while(a_dropTargetNode.parentTreeNode != null) {
                a_dropTargetNode = a_dropTargetNode.parentDirectoryTreeNode as ITV4DirectoryTreeNode;
                if(a_dropTargetNode == a_dropSourceNode) {
                    // dropTarget is contained in dropSourceNode-tree!
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Leaving an item removes its highlight and cancels any pending expansion, so a collapsed
        /// item is not opened after the cursor has moved away.
        /// </summary>
        void TreeViewItem_PreviewDragLeave(object sender, DragEventArgs e) {
            removeHoverItem();
            m_DragDropExpandTime = DateTime.MinValue;
            m_DragDropExpandItem = null;
            e.Handled = true;
        }
        /// <summary>
        /// ClearValue drops the local background so that the item falls back to its style's value
        /// instead of a fixed color.
        /// </summary>
        private void removeHoverItem() {
            if(m_hoverTreeViewItem != null) {
                m_hoverTreeViewItem.ClearValue(BackgroundProperty);
                m_hoverTreeViewItem = null;
            }
        }

        /// <summary>
        /// Drops onto an item add the nodes under that item's directory only if the directory has
        /// individualFlag set. Otherwise nothing is added, but events are still fired. Setting
        /// Handled stops further processing by handlers that ignore handled events.
        /// </summary>
        void TreeViewItem_Drop(object sender, DragEventArgs e) {
            removeHoverItem();
            List<IBaseTreeNode> dragObjects = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            TreeViewItem dropParentTVItem = findTreeViewItem(e.Source as DependencyObject);
            if(dropParentTVItem == null) {
                return;
            }
            ITV4DirectoryTreeNode dropParent = dropParentTVItem.Tag as ITV4DirectoryTreeNode;

            if(dropParent.treeItemDirectory.individualFlag) {
                m_applicationRemoteControl.addVirtualTreeNodesWithSubParameters(dropParent, dragObjects, CUserTreeDirectoryType.singelton);
            }
            m_applicationRemoteControl.fireEvents();
            e.Handled = true;
        }

        /// <summary>
        /// A drop on the tree outside any item adds the dragged nodes as user folders under the
        /// root of the current tree table.
        /// </summary>
        void m_ctrlTree_Drop(object sender, DragEventArgs e) {
            List<IBaseTreeNode> dragObjects = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            m_applicationRemoteControl.addVirtualTreeNodesWithSubParameters(m_database.currentTreeTable.rootNode as ITV4DirectoryTreeNode, dragObjects, CUserTreeDirectoryType.singelton);
            m_applicationRemoteControl.fireEvents();
            e.Handled = true;
        }

        #endregion

        /// <summary>
        /// After the base class updates its texts, this control retranslates its own XAML texts
        /// through its resource manager.
        /// </summary>
        protected override void updatedLanguage() {
            base.updatedLanguage();
            m_rm.translateControl(this);
        }

        /// <summary>
        /// Filters what this control shows. Directories count only if they are of the user
        /// directory type, and parameters count only if their parent directory is. Every other item
        /// type is accepted.
        /// </summary>
        protected override bool isItemPartOfTree(IBaseTreeNode a_Node) {
            if(a_Node.treeItemType == TTreeItemTypes.Directory && (a_Node as ITV4DirectoryTreeNode).directoryType != CUserTreeDirectoryType.singelton) {
                return false;
            }
            if(a_Node.treeItemType == TTreeItemTypes.Parameter && (a_Node.parentDirectoryTreeNode as ITV4DirectoryTreeNode).directoryType != CUserTreeDirectoryType.singelton) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the GUID of the addon
        /// </summary>
        /// <returns>GUID of the addon</returns>
        public override Guid guid {
            get {
                return GUID;
            }
        }

        /// <summary>
        /// Gets the order of the addon
        /// </summary>
        /// <returns>Stack order</returns>
        public override int order {
            get {
                return 110;
            }
        }


        /// <summary>
        /// Used to add functions to the Context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ContextMenu_Opened(object sender, RoutedEventArgs e) {
            // After the base items comes a separator, then Add Folder (enabled only offline and
            // when the parent has individualFlag), Delete and Rename. Delete and Rename are
            // enabled through their command CanExecute handlers. The application's popup hook can
            // inspect the menu, but a request to cancel it is rejected with an exception.
            base.ContextMenu_Opened(sender, e);
            // Get Items from Context menu
            ContextMenu mnu = (ContextMenu)e.Source;
            // retrieve CTreeViewEntry of the datacontext
            ITV4DirectoryTreeNode parent = ((CTreeViewEntry)mnu.DataContext).treeNode;

            // Add a line between Base Menu items and the new ones...
            mnu.Items.Add(new Separator());

            // Create a new Menu item
            MenuItem m_ctrlDeleteMenuItem = new MenuItem();
            m_ctrlDeleteMenuItem.Header = m_rm.getString("strDeleteFolderMenuItem");
            m_ctrlDeleteMenuItem.Command = ApplicationCommands.Delete;

            MenuItem m_ctrlAddFolderMenuItem = new MenuItem();
            m_ctrlAddFolderMenuItem.Header = m_rm.getString("m_ctrlAddRootMenuItem.Header");
            m_ctrlAddFolderMenuItem.Click += new RoutedEventHandler(addFolderMenuItem_Click);
            // The Tag carries the clicked node so that addFolderMenuItem_Click knows under which
            // directory to create the folder.
            m_ctrlAddFolderMenuItem.Tag = parent; // Reference to the owning node
            m_ctrlAddFolderMenuItem.IsEnabled = false;
            if(!m_applicationRemoteControl.isOnlineMode && parent.treeItemDirectory.individualFlag) {
                m_ctrlAddFolderMenuItem.IsEnabled = true;
            }

            MenuItem m_ctrlRenameMenuItem = new MenuItem();
            m_ctrlRenameMenuItem.Header = m_rm.getString("strRenameFolderMenuItem");
            m_ctrlRenameMenuItem.Command = CEditableTextBlock.renameCommand;


            // Enter all items to the contextmenu
            mnu.Items.Add(m_ctrlAddFolderMenuItem);
            mnu.Items.Add(m_ctrlDeleteMenuItem);
            mnu.Items.Add(m_ctrlRenameMenuItem);

            // Call application ContextMenuPopupEvents
            CContextMenuPopupEventArgs cancelArgs = new CContextMenuPopupEventArgs(mnu, TContextMenuPopupSource.standardTree);
            cancelArgs.cancelPopup = false;
            cancelArgs.addOnName = "UserTreeAddOn";
            cancelArgs.popupSituation = parent;
            m_applicationRemoteControl.onContextMenuPopup(this, cancelArgs);
            if(cancelArgs.cancelPopup) {
                // cancelling the popup is not supported
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// The root menu is rebuilt on every opening, which is why Items is cleared first. Add
        /// Folder is enabled offline. Load Default is enabled offline only when the file it would
        /// load exists, using the same fixed-entry-then-default-name lookup as
        /// loadDefaultUserTreeForCurrentVersion(false).
        /// </summary>
        void RootContextMenu_Opened(object sender, RoutedEventArgs e) {
            ContextMenu mnu = (ContextMenu)e.Source;
            mnu.Items.Clear();

            MenuItem addFolderMenuItem = new MenuItem();
            addFolderMenuItem.Header = m_rm.getString("m_ctrlAddRootMenuItem.Header");
            addFolderMenuItem.Click += new RoutedEventHandler(m_ctrlAddRootMenuItem_Click);
            addFolderMenuItem.IsEnabled = false;
            if(!m_applicationRemoteControl.isOnlineMode) {
                addFolderMenuItem.IsEnabled = true;
            }


            MenuItem loadDefaultMenuItem = new MenuItem();
            loadDefaultMenuItem.Header = m_rm.getString("m_ctrlLoadDefaultMenuItem.Header");
            loadDefaultMenuItem.Click += new RoutedEventHandler(loadDefaultMenuItem_Click);
            loadDefaultMenuItem.IsEnabled = false;
            if(!m_applicationRemoteControl.isOnlineMode) {
                string strFileName;
                if(m_defaultFixedTreeFileNameEntry.ContainsKey(m_database.versionTable.currentVersionNr)) {
                    strFileName = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, m_defaultFixedTreeFileNameEntry[m_database.versionTable.currentVersionNr].fullFileName);
                }
                else {
                    strFileName = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, getDefaultFileName());
                }
                if(File.Exists(strFileName)) {
                    loadDefaultMenuItem.IsEnabled = true;
                }
            }

            // Enter all items to the contextmenu
            mnu.Items.Add(addFolderMenuItem);
            mnu.Items.Add(new Separator());
            mnu.Items.Add(loadDefaultMenuItem);

            // Call application ContextMenuPopupEvents
            CContextMenuPopupEventArgs cancelArgs = new CContextMenuPopupEventArgs(mnu, TContextMenuPopupSource.standardTree);
            cancelArgs.cancelPopup = false;
            cancelArgs.addOnName = "UserTreeAddOn";
            // A null popupSituation tells the application hook that the menu belongs to the tree
            // background rather than to a node.
            cancelArgs.popupSituation = null;
            m_applicationRemoteControl.onContextMenuPopup(this, cancelArgs);
            if(cancelArgs.cancelPopup) {
                // cancelling the popup is not supported
                throw new System.NotSupportedException();
            }
        }

        private void addFolderMenuItem_Click(object sender, RoutedEventArgs e) {
            IBaseDirectoryTreeNode dirNode = ((MenuItem)e.Source).Tag as IBaseDirectoryTreeNode;
            addSubFolder(dirNode);
        }
        /// <summary>
        /// Creates a user folder only under a directory with individualFlag, and only offline. The
        /// new directory is remembered so that CEditableTextBlock_Loaded can switch its label into
        /// edit mode once its item is created. Events are fired before the new directory is opened.
        /// </summary>
        private void addSubFolder(IBaseDirectoryTreeNode a_directoryTreeNode) {
            if(a_directoryTreeNode.treeItemDirectory.individualFlag && !m_applicationRemoteControl.isOnlineMode) {
                m_lastCreatedDirectory = m_applicationRemoteControl.createVirtualDirectory(a_directoryTreeNode, CUserTreeDirectoryType.singelton);
                m_applicationRemoteControl.fireEvents();
                m_applicationRemoteControl.openDirectory(m_lastCreatedDirectory);
            }
        }

        private void m_ctrlAddRootMenuItem_Click(object sender, RoutedEventArgs e) {
            addRootFolder();
        }
        /// <summary>
        /// Root folders need only offline mode; the root's individualFlag is not checked.
        /// </summary>
        private void addRootFolder() {
            if(!m_applicationRemoteControl.isOnlineMode) {
                m_lastCreatedDirectory = m_applicationRemoteControl.createVirtualDirectory(m_database.currentTreeTable.rootNode, CUserTreeDirectoryType.singelton);
                m_applicationRemoteControl.fireEvents();
                m_applicationRemoteControl.openDirectory(m_lastCreatedDirectory);
            }
        }

        /// <summary>
        /// Walks up the visual tree until it finds a TreeViewItem, and returns null when the top is
        /// reached without one. An argument that is already a TreeViewItem is returned as is.
        /// </summary>
        private TreeViewItem findTreeViewItem(DependencyObject a_depObject) {
            while(!(a_depObject is TreeViewItem)) {
                a_depObject = VisualTreeHelper.GetParent(a_depObject);
                if(a_depObject == null) {
                    return null;
                }
            }
            return a_depObject as TreeViewItem;
        }

        /// <summary>
        /// Set by addSubFolder and addRootFolder. It is used once by CEditableTextBlock_Loaded and
        /// then reset to null.
        /// </summary>
        ITV4DirectoryTreeNode m_lastCreatedDirectory = null;

        /// <summary>
        /// Each editable label that loads is checked against the folder created last. Only that
        /// folder's label enters edit mode, so the user can type a name straight away. The field is
        /// then cleared so that later loads do nothing.
        /// </summary>
        private void CEditableTextBlock_Loaded(object sender, RoutedEventArgs e) {
            if(m_lastCreatedDirectory == null) {
                return;
            }

            TreeViewItem tvi = findTreeViewItem((DependencyObject)sender);
            if(tvi == null) {
                return;
            }

            if(tvi.Tag == m_lastCreatedDirectory) {
                (sender as CEditableTextBlock).isInEditMode = true;
                m_lastCreatedDirectory = null;
            }
        }

        /// <summary>
        /// While a label is being edited its key-up events are marked handled, so Insert typed
        /// during editing does not reach the tree's own handler. Outside edit mode, Insert adds a
        /// subfolder to this label's directory and is marked handled, so only one folder is
        /// created.
        /// </summary>
        private void CEditableTextBlock_KeyUp(object sender, KeyEventArgs e) {
            CEditableTextBlock tb = (CEditableTextBlock)sender;
            if(tb.isInEditMode) {
                e.Handled = true;
                return;
            }

            TreeViewItem tvi = findTreeViewItem(tb);
            if(tvi == null) {
                return;
            }

            if(e.Key == Key.Insert) {
                addSubFolder(tvi.Tag as IBaseDirectoryTreeNode);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Insert on the tree creates a subfolder of the selected item, or a root folder when
        /// nothing is selected. addSubFolder still checks individualFlag and online mode.
        /// </summary>
        private void m_ctrlUserTree_KeyUp(object sender, KeyEventArgs e) {
            if(e.Key == Key.Insert) {
                if(m_ctrlTree.SelectedItem != null) {
                    addSubFolder(((TreeViewItem)m_ctrlTree.SelectedItem).Tag as IBaseDirectoryTreeNode);
                }
                else {
                    addRootFolder();
                }
            }
        }

        /// <summary>
        /// Rename is offered only for a selected directory of the user type while offline. A
        /// selected item whose Tag is not a directory node leaves CanExecute false.
        /// </summary>
        private void RenameCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = false;
            if(m_ctrlTree.SelectedItem != null) {
                ITV4DirectoryTreeNode node = ((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode;
                if(node != null && node.directoryType == CUserTreeDirectoryType.singelton
                    && !m_applicationRemoteControl.isOnlineMode) {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// The tree item is looked up through m_directoryTreeNodesDict, and the directory is opened
        /// before its label is switched into edit mode.
        /// </summary>
        private void RenameCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            // open the selected folder and switch its text into edit mode
            ITV4DirectoryTreeNode selectedNode = ((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode;
            TreeViewItem item = m_directoryTreeNodesDict[selectedNode];
            m_selectedTreeViewItemBeforeContextMenu = null;
            m_applicationRemoteControl.openDirectory(selectedNode);
            (CVisualExtention.getVisualChildByName(item, "m_ctrlEditableTextBlock") as CEditableTextBlock).isInEditMode = true;
        }

        /// <summary>
        /// Fires events after a label edit ends, so that pending changes are published.
        /// </summary>
        private void m_ctrlUserTree_endEdit(object sender, RoutedEventArgs e) {
            m_applicationRemoteControl.fireEvents();
        }

        protected override void m_ctrlTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            base.m_ctrlTree_SelectedItemChanged(sender, e);
            // A selection change disarms the slow-click rename, so the first click on a newly
            // selected item never counts as the first half of a rename.
            m_LastClickTime = DateTime.MinValue;
        }
        /// <summary>
        /// The minimum gap between two clicks on the current directory for the second click to
        /// start renaming.
        /// </summary>
        static readonly TimeSpan EDIT_CLICK_TIME = new TimeSpan(0, 0, 0, 0, 500);
        /// <summary>
        /// Slow-click rename, offline only, on the item that is already the current directory. A
        /// click arms the timer. A later click more than 500 ms after it starts editing and
        /// disarms. A quicker one re-arms with the new time. Example: clicks at 0 s and 0.3 s
        /// re-arm at 0.3 s, and a click at 1.0 s (0.7 s gap) starts editing.
        /// </summary>
        protected override void TreeViewItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            base.TreeViewItem_MouseLeftButtonDown(sender, e);
            TreeViewItem item = sender as TreeViewItem;
            if(item.Tag != m_applicationRemoteControl.currentDirectory) {
                return;
            }
            if(m_applicationRemoteControl.isOnlineMode) {
                return;
            }
            if(m_LastClickTime != DateTime.MinValue) {
                if(DateTime.Now - m_LastClickTime > EDIT_CLICK_TIME) {
                    (CVisualExtention.getVisualChildByName(item, "m_ctrlEditableTextBlock") as CEditableTextBlock).isInEditMode = true;
                    m_LastClickTime = DateTime.MinValue;
                    return;
                }
                else {
                    m_LastClickTime = DateTime.Now;
                    return;
                }
            }
            else {
                m_LastClickTime = DateTime.Now;
            }
        }



        /// <summary>
        /// Delete is offered only for a directory of the user type that has individualFlag, while
        /// offline.
        /// </summary>
        private void DeleteCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = false;
            if(m_ctrlTree.SelectedItem != null) {
                ITV4DirectoryTreeNode node = ((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode;
                if(node.directoryType == CUserTreeDirectoryType.singelton && node.treeItemDirectory.individualFlag 
                    && !m_applicationRemoteControl.isOnlineMode) {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// fireEvents runs even when nothing was selected or the selection was not a user
        /// directory, so pending changes are still published.
        /// </summary>
        private void DeleteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            if(m_ctrlTree.SelectedItem != null) {
                ITV4DirectoryTreeNode toDelNode = ((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode;
                if(toDelNode.directoryType == CUserTreeDirectoryType.singelton) {
                    //we have to clear the last changed directory since it is now deleted.
                    m_lastDirectoryChanged = null;
                    m_lastDirectoryChangedTime = DateTime.MinValue;
                    m_bDirectoryChangedDelayedByContextMenu = false;
                    deleteFolder(toDelNode);
                }
            }
            m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// The parent is opened first, so the current directory leaves the folder before it
        /// disappears. If opening the parent returns false, nothing is deleted.
        /// </summary>
        private void deleteFolder(ITV4DirectoryTreeNode a_directoryTreeNode) {
            if(!m_applicationRemoteControl.openDirectory(a_directoryTreeNode.parentDirectoryTreeNode as ITV4DirectoryTreeNode)) {
                return;
            }
            m_applicationRemoteControl.deleteVirtualTreeNode(a_directoryTreeNode);
        }

        /// <summary>
        /// Cut uses the same conditions as Delete, since it ends with a delete.
        /// </summary>
        private void CutCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = false;
            if(m_ctrlTree.SelectedItem != null) {
                ITV4DirectoryTreeNode node = ((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode;
                if(node.directoryType == CUserTreeDirectoryType.singelton && node.treeItemDirectory.individualFlag 
                    && !m_applicationRemoteControl.isOnlineMode) {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// The copy has to run before the delete, so that the clipboard takes the nodes while they
        /// still exist.
        /// </summary>
        private void CutCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            CopyCommandBinding_Executed(sender, e);
            DeleteCommandBinding_Executed(sender, e);
        }

        /// <summary>
        /// Paste depends only on clipboard content. Online mode and the selected target are not
        /// checked here.
        /// </summary>
        private void PasteCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = m_applicationRemoteControl.clipboardData.Count > 0;
        }

        /// <summary>
        /// toDelNode here holds the paste target. The clipboard nodes go under the selected
        /// directory, or under the root when nothing is selected, and are added as user folders.
        /// </summary>
        private void PasteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            if(m_ctrlTree.SelectedItem != null) {
                ITV4DirectoryTreeNode toDelNode = ((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode;
                m_applicationRemoteControl.addVirtualTreeNodesWithSubParameters(toDelNode, m_applicationRemoteControl.clipboardData, CUserTreeDirectoryType.singelton);
            }
            else {
                m_applicationRemoteControl.addVirtualTreeNodesWithSubParameters(m_database.currentTreeTable.rootNode as ITV4DirectoryTreeNode, m_applicationRemoteControl.clipboardData, CUserTreeDirectoryType.singelton);
            }
            m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// After the save check, every user folder is removed, which leaves an empty user tree.
        /// </summary>
        private void m_ctrlNewButton_Click(object sender, RoutedEventArgs e) {
            if(checkSave(false)) {
                deleteUserTree();
                m_applicationRemoteControl.fireEvents();
            }
        }
        /// <summary>
        /// Looks only at the root's direct children. The tree counts as empty when none of them is
        /// a directory of the user type.
        /// </summary>
        private bool isUserTreeEmpty() {
            for(int i = 0; i < m_database.currentTreeTable.rootNode.childNodes.Count; i++) {
                IBaseTreeNode node = m_database.currentTreeTable.rootNode.childNodes[i];
                if(node.treeItemType == TTreeItemTypes.Directory) {
                    if((node as ITV4DirectoryTreeNode).directoryType == CUserTreeDirectoryType.singelton) {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Delete the Usertree
        /// </summary>
        private void deleteUserTree() {
            if(m_applicationRemoteControl.currentDirectory != null && m_applicationRemoteControl.currentDirectory.directoryType == CUserTreeDirectoryType.singelton) {
                m_applicationRemoteControl.openDirectory(m_database.currentTreeTable.rootNode as ITV4DirectoryTreeNode);
            }
            for(int i = 0; i < m_database.currentTreeTable.rootNode.childNodes.Count; i++) {
                IBaseTreeNode node = m_database.currentTreeTable.rootNode.childNodes[i];
                if(node.treeItemType == TTreeItemTypes.Directory) {
                    if((node as ITV4DirectoryTreeNode).directoryType == CUserTreeDirectoryType.singelton) {
                        m_applicationRemoteControl.deleteVirtualTreeNode(node);
                        i--;
                    }
                }
            }
        }


        /// <summary>
        /// The save check comes first. The chosen file is read before anything changes, so a read
        /// error leaves the current tree alone. After that, the current tree is copied into temp,
        /// deleted and replaced. Only a successful load adds the file to the recent list.
        /// </summary>
        private void m_ctrlOpenButton_Click(object sender, RoutedEventArgs e) {
            if(!checkSave(false)) {
                // stop the whole thing on fail of saveAs
                return;
            }
            // Dlg box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            string strFilter = m_rm.getString("strTroUserTreeFilesFilter");
            // The dialog filter is the translated label followed by the *.TroUserTree pattern, in
            // the usual "label|pattern" form.
            dlg.Filter = strFilter + "|*.TroUserTree";
            bool? result = dlg.ShowDialog();
            if(result == true) {
                CTurboDataSet tree = new CTurboDataSet();
                CTurboDataSet temp = null;
                try {
                    tree.readXml(dlg.FileName, false);
                    temp = new CTurboDataSet();
                    m_applicationRemoteControl.saveVirtualTreeToDataset(temp, CUserTreeDirectoryType.singelton);
                    deleteUserTree();
                    m_applicationRemoteControl.loadVirtualTreeFromDataset(tree, CUserTreeDirectoryType.singelton);
                    m_applicationRemoteControl.fireEvents();
                    updateRecentFileListWithNewFile(dlg.FileName);
                }
                catch(Exception x) {
                    // Unwrap exception by System.Reflection.TargetInvocationException
                    while(x is TargetInvocationException && x.InnerException != null) {
                        x = x.InnerException;
                    }

                    (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(m_rm.getString("strErrorLoadFile"), x.Message, m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                    try {
                        // temp is null when the failure happened while reading the file, so the
                        // tree was never touched. An empty snapshot is not reloaded, and any error
                        // while restoring is ignored.
                        if(temp != null && temp.tableCount > 0) {
                            deleteUserTree();
                            m_applicationRemoteControl.loadVirtualTreeFromDataset(temp, CUserTreeDirectoryType.singelton);
                        }
                    }
                    catch {
                    }
                    m_applicationRemoteControl.fireEvents();
                }
            }

        }

        /// <summary>
        /// Builds a recent entry and moves it to the end of the list. List.Contains and Remove use
        /// CFileNameEntry's equality. Example: [a, b, c] plus b gives [a, c, b], and then plus d
        /// gives [a, c, b, d], trimmed to [c, b, d]. The entry is then selected without triggering
        /// a reload.
        /// </summary>
        private void updateRecentFileListWithNewFile(string a_strFileName) {
            CFileNameEntry entry = new CFileNameEntry(null);
            entry.fullFileName = a_strFileName;
            entry.isRecentFileNameEntry = true;
            if(m_rectentTreeFileNames.Contains(entry)) {
                m_rectentTreeFileNames.Remove(entry);
            }
            m_rectentTreeFileNames.Add(entry);

            if(m_rectentTreeFileNames.Count > MAX_RECENT_FILES_COUNT) {
                m_rectentTreeFileNames.RemoveAt(0);
            }
            rebuildCombinedRecentTreeList();
            m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
            m_ctrlRecentTreeCombobox.SelectedItem = entry;
            m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;


        }

        /// <summary>
        /// A full rebuild caused by a database change clears the combobox selection, so the loaded
        /// tree no longer counts as coming from a listed file and checkSave asks again. The rebuild
        /// fired from the combobox handler itself runs under the flag and is ignored.
        /// </summary>
        void m_applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e) {
            if(m_bInProgramInternalRecentTreeComboboxSelectionChanged) {
                return;
            }
            if(e.rebuildAllByDatabaseChange) {
                m_ctrlRecentTreeCombobox.SelectedItem = null;
            }
        }

        private void m_ctrlSaveAsButton_Click(object sender, RoutedEventArgs e) {
            saveAs();
        }
        /// <summary>
        /// Suggests the per-version default file name. It returns true only when the file was
        /// written. Cancelling the dialog or a save error returns false, and checkSave passes that
        /// result on.
        /// </summary>
        private bool saveAs() {
            // Dlg box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = getDefaultFileName();
            string strFilter = m_rm.getString("strTroUserTreeFilesFilter");
            dlg.Filter = strFilter + "|*.TroUserTree";
            bool? result = dlg.ShowDialog();
            if(result == true) {
                CTurboDataSet tree = new CTurboDataSet();
                try {
                    m_applicationRemoteControl.saveVirtualTreeToDataset(tree, CUserTreeDirectoryType.singelton);
                    tree.saveXml(dlg.FileName);
                    updateRecentFileListWithNewFile(dlg.FileName);
                    return true;
                }
                catch(Exception x) {
                    (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(m_rm.getString("strErrorSaveFile"), x.Message, m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                }
            }
            return false;
        }
        /// <summary>
        /// checks if User tree has to be saved and asks the user about this.
        /// </summary>
        /// <param name="a_bIgnoreSelection">If true the request for saving will show up even if the user has selected a save file rom the recent file list. Idea is to have a request for saving the file when leaving the program.</param>
        /// <returns>Indication if the calling function shall continue. Result is false if the request was answered with cancel or saving failed, so the calling function shall do nothing, otherwise the result will be true, so the calling function can continue doing what it would have done without the extra border.</returns>
        private bool checkSave(bool a_bIgnoreSelection) {
            // Example: the tree has one user folder and no combobox entry is selected, so the
            // prompt appears. Save returns the Save As result, Don't Save returns true, and Cancel
            // returns false. Any other result falls through to true.
            if(!isUserTreeEmpty() && (m_ctrlRecentTreeCombobox.SelectedItem == null || a_bIgnoreSelection)) {
                // ask user to save
                ProviderMessageBoxResultEx res = (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(m_rm.getString("strCheckSave"), m_rm.getString("strCheckSaveDesc"), m_database.getAdditionalValue("ApplicationTitle").ToString(), new string[] { m_rm.getString("strSaveButton"), m_rm.getString("strDontSaveButton"), m_rm.getString("strCancelButton") }, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button1, null, null);
                if(res == ProviderMessageBoxResultEx.Button1) {
                    return saveAs();
                }
                if(res == ProviderMessageBoxResultEx.Button2) {
                    return true;
                }
                if(res == ProviderMessageBoxResultEx.Button3) {
                    return false;
                }
            }
            // nothing to save, continue
            return true;
        }

        protected override void onTreeViewItemExpanded(object sender, RoutedEventArgs e) {
            // Expanding or collapsing disarms the slow-click rename, so clicks on the expander are
            // not counted toward renaming.
            m_LastClickTime = DateTime.MinValue;
        }

        protected override void onTreeViewItemCollapsed(object sender, RoutedEventArgs e) {
            m_LastClickTime = DateTime.MinValue;
        }

        /// <summary>
        /// Raised whenever code changes the combobox selection or its collection, so that
        /// SelectionChanged and allChangedEvent ignore those changes.
        /// </summary>
        private bool m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
        /// <summary>
        /// Reacts to a choice the user makes in the combobox. The save prompt appears only when
        /// nothing was selected before, because a tree loaded from an entry is already stored in a
        /// file. If the user cancels, the selection is reset, and the handler runs again with
        /// nothing selected and does nothing.
        /// </summary>
        private void m_ctrlRecentTreeCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if(m_bInProgramInternalRecentTreeComboboxSelectionChanged) {
                return;
            }

            if(m_ctrlRecentTreeCombobox.SelectedItem != null) {
                if(e.AddedItems.Count == 1) {
                    if(e.RemovedItems == null || e.RemovedItems.Count == 0) {
                        if(!checkSave(true)) {
                            m_ctrlRecentTreeCombobox.SelectedItem = null;
                            return;
                        }
                    }
                }
                // The selection is stored per version before loading, so it is restored at the
                // next start.
                saveRecentTreeComboboxSelection();
                CFileNameEntry fileEntry = (CFileNameEntry)m_ctrlRecentTreeCombobox.SelectedItem;
                string fileName;
                // Recent entries hold absolute paths. Fixed entries are relative to the module
                // directory.
                if(fileEntry.isRecentFileNameEntry) {
                    fileName = fileEntry.fullFileName;
                }
                else {
                    fileName = Path.Combine((m_database.getAdditionalValue("ModuleDirectory")).ToString(), fileEntry.fullFileName);
                }
                // If the file is missing, the current tree stays, but events still fire and the
                // entry stays selected.
                if(File.Exists(fileName)) {
                    try {
                        CTurboDataSet tree = new CTurboDataSet();
                        tree.readXml(fileName, false);
                        deleteUserTree();
                        m_applicationRemoteControl.loadVirtualTreeFromDataset(tree, CUserTreeDirectoryType.singelton);
                    }
                    catch(Exception exp) {
                        (m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider).Show(exp);
                    }
                }
                // fireEvents(true) runs under the flag so that the resulting allChangedEvent does
                // not clear the selection, and fileEntry is then reassigned to keep it selected.
                m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
                m_applicationRemoteControl.fireEvents(true);
                m_ctrlRecentTreeCombobox.SelectedItem = fileEntry;
                m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
            }
        }

        /// <summary>
        /// Writes the selected entry's file name, or an empty string when nothing is selected, to a
        /// per-user registry key derived from the module's ModuleFullKey. The value name is the
        /// current version number, so each version remembers its own selection.
        /// </summary>
        private void saveRecentTreeComboboxSelection() {
            RegistryKey uk = Registry.CurrentUser.CreateSubKey(@"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + (m_database.getAdditionalValue("ModuleFullKey"))?.ToString() + @"\AddOns\UserTreeAddOn");
            string fileName = "";
            if(m_ctrlRecentTreeCombobox.SelectedItem != null) {
                fileName = ((CFileNameEntry)m_ctrlRecentTreeCombobox.SelectedItem).fullFileName;
            }
            uk.SetValue(m_database.versionTable.currentVersionNr.ToString(), fileName);
            uk.Close();
        }
        /// <summary>
        /// Returns quietly when the key does not exist. Otherwise every listed entry whose file
        /// name equals the stored value is selected under the flag, so no tree is loaded and the
        /// last match wins.
        /// </summary>
        private void restoreRecentTreeComboboxSelection() {
            RegistryKey uk = Registry.CurrentUser.OpenSubKey(@"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + (m_database.getAdditionalValue("ModuleFullKey"))?.ToString() + @"\AddOns\UserTreeAddOn");
            if(uk == null) {
                return;
            }
            string fileName = uk.GetValue(m_database.versionTable.currentVersionNr.ToString()) as string;
            uk.Close();
            foreach(object entry in m_combinedRecentTreesList) {
                if((entry is CFileNameEntry) && ((CFileNameEntry)entry).fullFileName == fileName) {
                    m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
                    m_ctrlRecentTreeCombobox.SelectedItem = entry;
                    m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
                }
            }
        }

        /// <summary>
        /// Stores the full path of each recent file as an XML-serialized string list in user- and
        /// assembly-scoped isolated storage. FileMode.Create replaces the earlier list.
        /// IOExceptions are only traced, and other exceptions leave the method.
        /// </summary>
        private void saveRecentFileList() {
            try {
                IsolatedStorageFile f = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
                IsolatedStorageFileStream recentFiles = new IsolatedStorageFileStream(getRecentFilesFileName(), FileMode.Create, FileAccess.Write, f);
                XmlSerializer recentFilesSerializer = new XmlSerializer(typeof(List<string>));
                List<string> recentFilesStorage = new List<string>();
                foreach(CFileNameEntry recentFile in m_rectentTreeFileNames) {
                    recentFilesStorage.Add(recentFile.fullFileName);
                }
                recentFilesSerializer.Serialize(recentFiles, recentFilesStorage);
                recentFiles.Close();
            }
            catch(IOException exp) {
                Trace.WriteLine(exp.ToString());
            }
        }
        /// <summary>
        /// The list is cleared first, so it stays empty when the file does not exist yet or cannot
        /// be read, and every exception is swallowed. DTD processing is prohibited and no resolver
        /// is set while the XML is deserialized.
        /// </summary>
        private void loadRecentFileList() {
            m_rectentTreeFileNames.Clear();
            try {
                IsolatedStorageFile f = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
                IsolatedStorageFileStream recentFiles = new IsolatedStorageFileStream(getRecentFilesFileName(), FileMode.Open, FileAccess.Read, f);
                XmlSerializer recentFilesSerializer = new XmlSerializer(typeof(List<string>));
                List<string> recentFilesStorage;
                using(XmlReader recentFilesReader = XmlReader.Create(recentFiles, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })) {
                    recentFilesStorage = (List<string>)recentFilesSerializer.Deserialize(recentFilesReader);
                }
                foreach(string strFileName in recentFilesStorage) {
                    CFileNameEntry entry = new CFileNameEntry(null);
                    entry.fullFileName = strFileName;
                    entry.isRecentFileNameEntry = true;
                    m_rectentTreeFileNames.Add(entry);
                }
                recentFiles.Close();
            }
            catch(Exception) {
            }
        }
        private string getRecentFilesFileName() {
            // The file is per module and per version. Backslashes in the module key become
            // underscores so that the name is a single file name, and the version number is
            // appended directly. Example: key "A\B" at version 3 gives "RecentUserTrees_A_B3".
            return @"RecentUserTrees_" + ((string)m_database.getAdditionalValue("ModuleFullKey")).Replace(@"\", @"_") + m_database.versionTable.currentVersionNr.ToString();
        }
    }
}
