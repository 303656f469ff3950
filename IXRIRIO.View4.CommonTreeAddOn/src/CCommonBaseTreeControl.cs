/*
 * Shows the directory hierarchy of the database's current tree table in a WPF TreeView that serves
 * as a dockable add-on window, and keeps its selection in step with the application's current
 * directory. A rebuild builds a fresh item tree in a detached TreeView and compares it with the
 * shown one by node identity. The shown items are replaced only when the structure differs or the
 * rebuild is forced, and expanded nodes and the current selection are restored afterwards. A user
 * selection does not open a directory at once: it records the node and a time stamp, and a 100 ms
 * dispatcher timer opens it once 500 ms have passed without a newer selection. A context menu can
 * hold that pending change until the last open menu closes. Flags mark selections made by the code
 * itself, so the selection handler ignores them; init needs m_ctrlTree to be set first, and most
 * handlers rely on the database and remote control stored by setDatabase.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.GARNOTEC;
using IXRIRIO.TV4Interfaces;
using Visibility = System.Windows.Visibility;

namespace IXRIRIO.View4.CommonTreeAddOn
{
    /// <summary>
    /// Derived classes supply guid, order and the TreeView in m_ctrlTree. The protected handlers
    /// m_ctrlTree_Loaded, m_ctrlTree_SelectedItemChanged, ContextMenu_Opened, ContextMenu_Closed
    /// and the expand and collapse hooks are not attached here, so they only run once a derived
    /// class or its markup attaches them.
    /// </summary>
    public abstract class CCommonBaseTreeControl : UserControl, IAddOnWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// The control itself is never replaced. Rebuilds only swap its Items, so event handlers
        /// and the command binding added in init stay attached.
        /// </summary>
        protected TreeView m_ctrlTree;

        /// <summary>
        /// Polls for a pending directory change. It is created and started in init and never
        /// stopped in this class.
        /// </summary>
        private DispatcherTimer m_directoryTimer;
        /// <summary>
        /// Quiet time in milliseconds that must pass after the last selection before the selected
        /// directory is opened.
        /// </summary>
        protected const int DIRECTORY_CHANGE_DELAY = 500;

        protected CWPFLanguageResourceManager m_rm = null;
        protected IBaseDatabase m_database = null;
        protected IApplicationRemoteControl m_applicationRemoteControl = null;

        /// <summary>
        /// When true, addTreeItems also shows nodes whose isItemVisible is false; the value is read
        /// from the database in setDatabase.
        /// </summary>
        private bool m_bDebugMode = false;

        /// <summary>
        /// Position in m_ctrlTree coordinates where the left button went down on a tree item; a
        /// drag starts once the mouse moves far enough from it.
        /// </summary>
        private Point m_dragStartPoint;
        /// <summary>
        /// True only between a left press on a tree item and the next mouse-up or left press
        /// outside an item, so dragging can start only from an item.
        /// </summary>
        private bool m_bValidDragStart;
        /// <summary>
        /// Node picked most recently by the user. It is opened by openLastDirectoryNow once the
        /// delay runs out or when the context menu closes.
        /// </summary>
        protected ITV4DirectoryTreeNode m_lastDirectoryChanged;
        /// <summary>
        /// Set while rebuildTree clears and refills the items, so the selection changes this causes
        /// do not schedule a directory change.
        /// </summary>
        private bool m_bInRebuildTree;
        /// <summary>
        /// Set while selectCurrentDirectoryInTree moves the selection to the application's current
        /// directory, so that move is not treated as a user choice.
        /// </summary>
        protected bool m_bExternalSelected;
        /// <summary>
        /// Set around selection changes made by the context menu code, so those changes do not
        /// schedule a directory change.
        /// </summary>
        private bool m_bInContextMenuHandling;
        /// <summary>
        /// Number of context menus opened and not yet closed. The click handler on items only acts
        /// while this is above zero, and ContextMenu_Closed finishes pending work when it drops
        /// back to zero.
        /// </summary>
        private int m_nOpenContextMenuCount;
        /// <summary>
        /// True when a context menu opened while a directory change was still waiting for its
        /// delay; the change is then carried out when the menu closes.
        /// </summary>
        protected bool m_bDirectoryChangedDelayedByContextMenu;
        /// <summary>
        /// Item that was selected when the context menu opened, so ContextMenu_Closed can put the
        /// selection back.
        /// </summary>
        protected TreeViewItem m_selectedTreeViewItemBeforeContextMenu;

        protected void init()
        {
            // 1,000,000 ticks of 100 ns give a 100 ms interval, and this constructor starts the
            // timer at once on this control's Dispatcher. Because the callback only checks every
            // 100 ms, a directory opens roughly 500 to 600 ms after the last selection. For
            // example, with a selection at 0 ms, the ticks at about 100 to 500 ms see at most 500
            // ms elapsed and do nothing, and the tick at about 600 ms opens the directory.
            m_directoryTimer = new DispatcherTimer(new TimeSpan(1000000), DispatcherPriority.Normal, directoryChangedTimerCallback, Dispatcher);
            // Ctrl+C and other Copy gestures on the tree go through CopyCommandBinding_CanExecute
            // and CopyCommandBinding_Executed.
            m_ctrlTree.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, CopyCommandBinding_Executed, CopyCommandBinding_CanExecute));

            // Preview events tunnel from the TreeView down to the item, so this handler runs
            // before treeViewItem_PreviewMouseLeftButtonDown on the same click. It clears the drag
            // flag first, and the item handler then sets it again only when an item was hit.
            m_ctrlTree.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(m_ctrlTree_PreviewMouseLeftButtonDown);
            m_ctrlTree.PreviewMouseRightButtonDown += new MouseButtonEventHandler(m_ctrlTree_PreviewMouseRightButtonDown);
            m_ctrlTree.PreviewMouseUp += new MouseButtonEventHandler(m_ctrlTree_PreviewMouseUp);
            m_ctrlTree.MouseMove += new MouseEventHandler(m_ctrlTree_MouseMove);
        }

        private void versionTable_versionChangedEvent(object sender, EventArgs e)
        {
            // A version change forces a full rebuild even when the node structure looks the same,
            // without expanding the root.
            rebuildTree(false, true);
        }

        /// <summary>
        /// Refreshes the look of the existing items, such as icons, without rebuilding the
        /// structure. Each node's data binding is renewed, and then every header re-reads its
        /// properties.
        /// </summary>
        private void viewChangeManager_listViewRebuildAndTreeVisuals(object sender, EventArgs e)
        {
            // Update e.g. icons, if parameters such as 8i-Labels have changed
            foreach (ITV4DirectoryTreeNode directoryTreeNode in m_directoryTreeNodesDict.Keys)
            {
                directoryTreeNode.updateDataBinding();
            }
            updateTreeProperties(m_ctrlTree.Items);
        }

        private void viewChangeManager_allChanged(object sender, CRebuildAllEventArgs a_args)
        {
            // The rebuild is forced only when the event arguments report that the change came from
            // the database; otherwise the cheaper comparison in rebuildTree decides.
            rebuildTree(false, a_args.rebuildAllByDatabaseChange);
        }

        protected virtual void updatedLanguage()
        {
            // Announcing windowTitle makes any binding read the title again from the resource
            // manager, which by now uses the new language.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("windowTitle"));
            }
        }

        #region IAddOnWindow
        #region Properties
        /// <summary>
        /// Docking metadata for the host: docked left by default, allowed left, top-left,
        /// bottom-left, top or bottom, never merged with another window (empty Guid), with a
        /// requested size of 250 by 400.
        /// </summary>
        public abstract Guid guid { get; }
        public TDockSituations defaultDock => TDockSituations.Left;
        public TDockSituations allowedDocking => TDockSituations.Left | TDockSituations.TopLeft | TDockSituations.BottomLeft | TDockSituations.Top | TDockSituations.Bottom;
        public Guid mergeWithWindow => Guid.Empty;
        public abstract int order { get; }
        public Object frameworkElement => this;
        public String windowTitle => m_rm.getString("strTreeWindowTitle");
        public TSize requestedSize => new TSize(250, 400);
        #endregion

        /// <summary>
        /// Bound by the UI to show an overlay. Hidden, unlike Collapsed, keeps the overlay's layout
        /// space when the current main table has no alarm system.
        /// </summary>
        public Visibility isOverlayVisible
        {
            get
            {
                if (m_database.currentMainTable.alarmSystem)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Wires the control to a database: it stores the database and its remote control,
        /// subscribes to their change events, then builds and selects. setLanguage already forces a
        /// full rebuild. The following rebuildTree call therefore finds an equal tree and only
        /// refreshes headers and, with m_bExpandTreeAtStart true, expands the root item. Calling
        /// this a second time subscribes the handlers again, since none are removed.
        /// </summary>
        public virtual void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            // Both values come from the database's additional values by key; the remote control is
            // the channel for all commands, drag and drop, clipboard and context menu content used
            // below.
            m_bDebugMode = (bool)m_database.getAdditionalValue("DebugMode");
            m_applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            m_applicationRemoteControl.currentDirectoryChangedEvent += new EventHandler(m_applicationRemoteControl_currentDirectoryChangedEvent);
            m_database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);
            m_applicationRemoteControl.versionChangedEvent += new EventHandler(versionTable_versionChangedEvent);
            m_applicationRemoteControl.allChangedEvent += new EventHandler<CRebuildAllEventArgs>(viewChangeManager_allChanged);
            m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += new EventHandler(viewChangeManager_listViewRebuildAndTreeVisuals);

            setLanguage(m_database.language);
            rebuildTree(m_bExpandTreeAtStart, false);
            // Selects the application's current directory without taking keyboard focus.
            selectCurrentDirectoryInTree(false);
        }

        private void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            setLanguage(m_database.language);
        }

        private void m_applicationRemoteControl_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            selectCurrentDirectoryInTree(false);
        }

        private void setLanguage(string a_strLanguage)
        {
            // Order matters: the resource manager must switch first, so the title notification and
            // the forced rebuild pick up strings in the new language.
            m_rm.setLanguage(a_strLanguage);
            updatedLanguage();
            rebuildTree(false, true);
        }

        public event EventHandler visiblityRequestedEvent;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        protected void m_ctrlTree_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds the tree once the control is loaded and hooks the main window's Closing so
            // derived classes can react through MainWindow_Closing.
            rebuildTree(false, true);
            Application.Current.MainWindow.Closing += MainWindow_Closing;
        }

        /// <summary>
        /// Empty hook for derived classes; it runs when the application's main window starts
        /// closing.
        /// </summary>
        protected virtual void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the items from the current tree table's root. A_bExpandRoot expands the first
        /// top-level item afterwards; a_bForceRebuild replaces the items even when the new
        /// structure matches the shown one.
        /// </summary>
        protected virtual void rebuildTree(bool a_bExpandRoot, bool a_bForceRebuild)
        {
            // Remembered before the items are replaced, so the restored selection takes keyboard
            // focus back only if it had it before.
            bool bItemInTreeItemCollectionHasKeyboardFocus = false;
            if (m_ctrlTree.SelectedItem != null && ((TreeViewItem)m_ctrlTree.SelectedItem).IsKeyboardFocusWithin)
            {
                bItemInTreeItemCollectionHasKeyboardFocus = true;
            }
            // Expanded state is saved twice, by full name and by node reference. openTreeItems
            // expands an item that matches either one, so expansion survives both new node objects
            // with the same name and a renamed node that is still the same object.
            HashSet<string> openTreeItemsFullNameHashSet = new HashSet<string>();
            HashSet<IBaseTreeNode> openTreeNodesHashSet = new HashSet<IBaseTreeNode>();
            getOpenTreeItems(openTreeItemsFullNameHashSet, openTreeNodesHashSet, m_ctrlTree.Items);
            IBaseTreeNode newTreeNode = m_database.currentTreeTable.rootNode;
            // The new items are built in a detached TreeView so they can be compared with the
            // shown items before anything visible changes.
            TreeView newTree = new TreeView();
            ItemCollection newItemCollection = newTree.Items;
            Dictionary<ITV4DirectoryTreeNode, TreeViewItem> newDict = new Dictionary<ITV4DirectoryTreeNode, TreeViewItem>();
            addTreeItems(newTreeNode, newItemCollection, newDict);
            // When the structure is unchanged, the shown items are kept with their expansion,
            // selection and focus, and only header properties are refreshed. This path also
            // expands the first item when asked.
            if (!a_bForceRebuild && areTreesEqual(newItemCollection, m_ctrlTree.Items))
            {
                updateTreeProperties(m_ctrlTree.Items);
                if (a_bExpandRoot)
                {
                    ((TreeViewItem)m_ctrlTree.Items[0]).IsExpanded = true;
                }
                return;
            }
            // From here, clearing and refilling the items raise selection changes that must not
            // open a directory.
            m_bInRebuildTree = true;
            m_ctrlTree.Items.Clear();
            m_directoryTreeNodesDict.Clear();
            if (m_database == null)
            {
                m_bInRebuildTree = false;
                return;
            }
            // Items are moved one at a time, removed from the detached tree before being added to
            // m_ctrlTree, because a TreeViewItem can belong to only one items collection at a
            // time.
            while (newItemCollection.Count > 0)
            {
                TreeViewItem newTreeViewItem = newItemCollection.GetItemAt(0) as TreeViewItem;
                newItemCollection.RemoveAt(0);
                m_ctrlTree.Items.Add(newTreeViewItem);
            }

            // The dictionary built alongside the new items maps each shown node to its item, and
            // selectCurrentDirectoryInTree and the context menu code look items up in it.
            m_directoryTreeNodesDict = newDict;
            m_bInRebuildTree = false;
            // Runs after m_bInRebuildTree is cleared; expanding items does not change the
            // selection.
            openTreeItems(openTreeItemsFullNameHashSet, openTreeNodesHashSet, m_ctrlTree.Items);
            if (a_bExpandRoot)
            {
                ((TreeViewItem)m_ctrlTree.Items[0]).IsExpanded = true;
            }
            // Puts the selection back on the application's current directory, taking focus only if
            // the old selected item had it.
            selectCurrentDirectoryInTree(bItemInTreeItemCollectionHasKeyboardFocus);
        }

        /// <summary>
        /// Walks every item depth-first and asks each CTreeViewEntry header to refresh its
        /// displayed properties.
        /// </summary>
        private void updateTreeProperties(ItemCollection a_treeNodes)
        {
            foreach (TreeViewItem item in a_treeNodes)
            {
                ((CTreeViewEntry)item.Header).updateProperties();
                updateTreeProperties(item.Items);
            }
        }

        /// <summary>
        /// Two item trees are equal when every level has the same number of items in the same order
        /// and each pair carries the same node object, compared by reference on Tag. Headers, names
        /// and expansion are not compared.
        /// </summary>
        private bool areTreesEqual(ItemCollection a_tree1, ItemCollection a_tree2)
        {
            if (a_tree1.Count != a_tree2.Count)
            {
                return false;
            }

            for (int i = 0; i < a_tree1.Count; i++)
            {
                TreeViewItem treeViewItem1 = a_tree1.GetItemAt(i) as TreeViewItem;
                TreeViewItem treeViewItem2 = a_tree2.GetItemAt(i) as TreeViewItem;
                if (treeViewItem1.Tag != treeViewItem2.Tag)
                {
                    return false;
                }
                if (!areTreesEqual(treeViewItem1.Items, treeViewItem2.Items))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks all items depth-first and expands each one whose node's full name or node object
        /// was recorded by getOpenTreeItems.
        /// </summary>
        private void openTreeItems(
            HashSet<string> a_openTreeItemsFullNameHashSet,
            HashSet<IBaseTreeNode> a_openTreeNodesHashSet,
            ItemCollection a_itemCollection)
        {
            foreach (TreeViewItem item in a_itemCollection)
            {
                string fulName = ((ITV4DirectoryTreeNode)item.Tag).fullName;
                if (a_openTreeItemsFullNameHashSet.Contains(fulName))
                {
                    item.IsExpanded = true;
                }
                IBaseTreeNode treeNode = item.Tag as IBaseTreeNode;
                if (a_openTreeNodesHashSet.Contains(treeNode))
                {
                    item.IsExpanded = true;
                }
                openTreeItems(a_openTreeItemsFullNameHashSet, a_openTreeNodesHashSet, item.Items);
            }
        }

        /// <summary>
        /// Collects the full name and the node object of every expanded item at any depth. Children
        /// of collapsed items are still visited, so their own expanded state is kept too.
        /// </summary>
        private void getOpenTreeItems(
            HashSet<string> a_openTreeItemsFullNameHashSet,
            HashSet<IBaseTreeNode> a_openTreeNodesHashSet,
            ItemCollection a_itemCollection)
        {
            foreach (TreeViewItem item in a_itemCollection)
            {
                if (item.IsExpanded)
                {
                    string fullName = ((ITV4DirectoryTreeNode)item.Tag).fullName;
                    if (!a_openTreeItemsFullNameHashSet.Contains(fullName))
                    {
                        a_openTreeItemsFullNameHashSet.Add(fullName);
                    }
                    IBaseTreeNode treeNode = item.Tag as IBaseTreeNode;
                    if (!a_openTreeNodesHashSet.Contains(treeNode))
                    {
                        a_openTreeNodesHashSet.Add(treeNode);
                    }
                }

                getOpenTreeItems(a_openTreeItemsFullNameHashSet, a_openTreeNodesHashSet, item.Items);
            }
        }

        /// <summary>
        /// Decides whether a node gets its own item. Directories are shown only if their directory
        /// type is visible in the normal tree, and parameters only if their parent directory's type
        /// is. Every other node type is included.
        /// </summary>
        protected virtual bool isItemPartOfTree(IBaseTreeNode a_Node)
        {
            if (a_Node.treeItemType == TTreeItemTypes.Directory)
            {
                if (!((ITV4DirectoryTreeNode)a_Node).directoryType.isVisibleInNormalTree)
                {
                    return false;
                }
            }

            if (a_Node.treeItemType == TTreeItemTypes.Parameter)
            {
                if (!((ITV4DirectoryTreeNode)a_Node.parentDirectoryTreeNode).directoryType.isVisibleInNormalTree)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds items for a node and its directory descendants into a_itemCollection and records
        /// each item in a_dict. Nodes that are not visible, outside debug mode, are skipped
        /// together with their whole subtree.
        /// </summary>
        private void addTreeItems(IBaseTreeNode a_Node, ItemCollection a_itemCollection, Dictionary<ITV4DirectoryTreeNode, TreeViewItem> a_dict)
        {
            if (!(m_bDebugMode || a_Node.isItemVisible))
            {
                return;
            }
            ItemCollection itemCollectionValue = a_itemCollection;
            // A node that is not part of the tree gets no item, but its directory children are
            // still added to the same collection, so they move up one level in place of the hidden
            // node.
            if (isItemPartOfTree(a_Node))
            {
                TreeViewItem newTreeViewItem = new TreeViewItem();
                // Each item gets two preview handlers. TreeViewItem_MouseLeftButtonDown handles
                // clicks while a context menu is open, and treeViewItem_PreviewMouseLeftButtonDown
                // records the drag start.
                newTreeViewItem.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TreeViewItem_MouseLeftButtonDown);
                newTreeViewItem.Header = new CTreeViewEntry(a_Node as ITV4DirectoryTreeNode);
                newTreeViewItem.Margin = new System.Windows.Thickness(0, 0, 0, 1);
                // Tag holds the node itself; areTreesEqual, the open-state helpers, drag and drop,
                // copy and the context menu handlers all read the node back from it.
                newTreeViewItem.Tag = a_Node;
                newTreeViewItem.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(treeViewItem_PreviewMouseLeftButtonDown);
                a_itemCollection.Add(newTreeViewItem);
                // Dictionary.Add rejects a repeated key, so each node may appear only once in the
                // tree.
                a_dict.Add(a_Node as ITV4DirectoryTreeNode, newTreeViewItem);
                itemCollectionValue = newTreeViewItem.Items;
            }

            foreach (IBaseTreeNode child in a_Node.childNodes)
            {
                // Only directory children are visited, so parameters and other non-directory nodes
                // never get items of their own.
                if (child.treeItemType == TTreeItemTypes.Directory)
                {
                    // directory
                    addTreeItems(child, itemCollectionValue, a_dict);
                }
            }
        }

        private void m_ctrlTree_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing any button ends a possible drag, so a later move with the button up cannot
            // start one.
            m_bValidDragStart = false;
        }

        private void m_ctrlTree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any press on the tree, left or right, first asks the application to open its main
            // window through a named command.
            m_applicationRemoteControl.executeCommand("View4.OpenMainWindow");
        }

        private void m_ctrlTree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_applicationRemoteControl.executeCommand("View4.OpenMainWindow");
            // if the user clicks on the border of the tree window, we don't want to start the dragndrop there,
            // so we remove the information about the last click event 
            m_bValidDragStart = false;
        }

        private void treeViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Recorded relative to m_ctrlTree, the same reference m_ctrlTree_MouseMove uses for
            // its distance check.
            m_dragStartPoint = e.GetPosition(m_ctrlTree);
            m_bValidDragStart = true;
        }

        private void m_ctrlTree_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (m_bValidDragStart)
                {
                    // A drag starts only when the pointer has moved more than the system minimum
                    // drag distance on either axis since the press on an item, with the left
                    // button still down.
                    if (Math.Abs(m_dragStartPoint.X - e.GetPosition(m_ctrlTree).X) > System.Windows.SystemParameters.MinimumHorizontalDragDistance ||
                       Math.Abs(m_dragStartPoint.Y - e.GetPosition(m_ctrlTree).Y) > System.Windows.SystemParameters.MinimumVerticalDragDistance)
                    {
                        // only nodes of current tree are draggable
                        if (m_ctrlTree.SelectedItem != null)
                        {
                            // The selected item is dragged, not the item under the pointer; it is
                            // passed as a single-node list for a move operation handled by the
                            // remote control.
                            ITV4DirectoryTreeNode directoryTreeNode = ((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode;
                            List<IBaseTreeNode> treeNodes = new List<IBaseTreeNode>() { directoryTreeNode };
                            m_applicationRemoteControl.doDragNDrop(m_ctrlTree, treeNodes, TDragOperation.TDragOperationMove);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the selected directory after delay if user doesn't change the selection meanwhile
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void TreeViewItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Open each directory, when the user opens the context menu and selects the same item
            if (m_nOpenContextMenuCount > 0)
            {
                // These are the same guards as in m_ctrlTree_SelectedItemChanged. Clicks during a
                // rebuild, an external selection or the context menu's own selection changes are
                // ignored.
                if (m_bInRebuildTree)
                {
                    return;
                }
                if (m_bExternalSelected)
                {
                    return;
                }
                if (m_bInContextMenuHandling)
                {
                    return;
                }

                // The clicked item's node is scheduled even if it is already selected, since no
                // SelectedItemChanged fires for an unchanged selection.
                changeDirectoryWithDelay(((TreeViewItem)sender).Tag as ITV4DirectoryTreeNode);
            }
        }

        /// <summary>
        /// Schedules a directory change: it stores the node and the current time for
        /// directoryChangedTimerCallback and lets the remote control preview the directory at once.
        /// A newer call overwrites both values, which restarts the delay.
        /// </summary>
        private void changeDirectoryWithDelay(ITV4DirectoryTreeNode a_TV4DirectoryTreeNode)
        {
            m_lastDirectoryChanged = a_TV4DirectoryTreeNode;
            m_lastDirectoryChangedTime = DateTime.Now;
            m_applicationRemoteControl.previewOpenDirectory(m_lastDirectoryChanged);
        }

        /// <summary>
        /// Opens the selected directory after delay if user doesn't change the selection meanwhile
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void m_ctrlTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            // Selection changes made by the code itself are ignored; only user changes reach
            // changeDirectoryWithDelay.
            if (m_bInRebuildTree)
            {
                return;
            }
            if (m_bExternalSelected)
            {
                return;
            }
            if (m_bInContextMenuHandling)
            {
                return;
            }

            // The new selection is read from m_ctrlTree rather than from the event arguments.
            changeDirectoryWithDelay(((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode);
        }

        /// <summary>
        /// Runs on each timer tick. DateTime.MinValue in m_lastDirectoryChangedTime means nothing
        /// is pending, so most ticks return at once.
        /// </summary>
        protected virtual void directoryChangedTimerCallback(Object a_sender, EventArgs a_args)
        {
            if (m_lastDirectoryChangedTime != DateTime.MinValue)
            {
                // For example, with a change stamped at 10:00:00.000, a tick at 10:00:00.450 waits
                // and a tick at 10:00:00.550 opens the directory.
                if ((DateTime.Now - m_lastDirectoryChangedTime).TotalMilliseconds > DIRECTORY_CHANGE_DELAY)
                {
                    if (m_applicationRemoteControl != null)
                    {
                        openLastDirectoryNow(true);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the pending node through the remote control and then clears the pending time, so
        /// the timer does not open it a second time.
        /// </summary>
        private void openLastDirectoryNow(bool a_bFocus)
        {
            if (m_lastDirectoryChanged != null)
            {
                // If the open is refused while some directory is current, the tree selection is
                // moved back to that directory, with focus as requested.
                if (!m_applicationRemoteControl.openDirectory(m_lastDirectoryChanged))
                {
                    // strange that none was opened... return back the selection to the one that is really opened...
                    // which, we now that, says back to selectCurrentDirectoryInTree(false).
                    if (m_applicationRemoteControl.currentDirectory != null)
                    {
                        selectCurrentDirectoryInTree(a_bFocus);
                    }
                }
            }

            // Cleared even when no node was pending or the open failed.
            m_lastDirectoryChangedTime = DateTime.MinValue;
        }

        /// <summary>
        /// Moves the tree selection to the application's current directory, expands all its
        /// ancestor items so it is visible, and optionally gives it keyboard focus. It does nothing
        /// when there is no current directory.
        /// </summary>
        private void selectCurrentDirectoryInTree(bool a_bFocus)
        {
            if (m_applicationRemoteControl.currentDirectory == null)
            {
                return;
            }

            // Held for the whole method and reset in finally, including on the early returns, so
            // none of the selection changes below schedule a directory change.
            m_bExternalSelected = true;
            try
            {
                ITV4DirectoryTreeNode base_directory = m_applicationRemoteControl.currentDirectory;
                // The old selection is cleared first, so when the current directory has no item
                // the tree shows no selection rather than a stale one.
                if (m_ctrlTree.SelectedItem != null)
                {
                    ((TreeViewItem)m_ctrlTree.SelectedItem).IsSelected = false;
                }

                if (!isItemPartOfTree(base_directory))
                {
                    return;
                }

                if (!m_directoryTreeNodesDict.ContainsKey(base_directory))
                {
                    return;
                }

                m_directoryTreeNodesDict[base_directory].IsSelected = true;

                // Walks up the parent chain until the parent is no longer a directory tree node.
                // Ancestors without an item, such as hidden ones, are skipped.
                ITV4DirectoryTreeNode p = base_directory.parentDirectoryTreeNode as ITV4DirectoryTreeNode;
                while (p != null)
                {
                    if (m_directoryTreeNodesDict.ContainsKey(p))
                    {
                        TreeViewItem tvi = m_directoryTreeNodesDict[p];
                        if (tvi != null)
                        {
                            tvi.IsExpanded = true;
                        }
                    }
                    p = p.parentDirectoryTreeNode as ITV4DirectoryTreeNode;
                }

                if (a_bFocus)
                {
                    // Set the keyboard focus so that users may use it
                    Keyboard.Focus(m_directoryTreeNodesDict[base_directory]);
                }
            }
            finally
            {
                m_bExternalSelected = false;
            }
        }

        /// <summary>
        /// Returns the node's parent as a directory tree node, or null when the parent is not one.
        /// </summary>
        private ITV4DirectoryTreeNode getParentTreeNode(ITV4DirectoryTreeNode a_treeNode)
        {
            a_treeNode = a_treeNode.parentDirectoryTreeNode as ITV4DirectoryTreeNode;
            return a_treeNode;
        }

        /// <summary>
        /// Builds the item context menu each time it opens. It counts the open menu, parks any
        /// pending delayed directory change, selects the item the menu belongs to and fills the
        /// menu from the remote control's entries. Other parts of the application may cancel the
        /// popup.
        /// </summary>
        protected virtual void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            m_nOpenContextMenuCount++;
            // The pending time is cleared so the timer cannot open the directory while the menu is
            // open; ContextMenu_Closed opens it instead when the flag below is set.
            if (m_lastDirectoryChangedTime != DateTime.MinValue)
            {
                // a new selection was made, but the directory not yet changed (waiting for 0.5 seconds)
                // that happens if the user presses right-mouse-button directly after left-mouse-button.
                // we want to keep the new selection, so we wait until the context menu is closed for the delayed new selection
                m_bDirectoryChangedDelayedByContextMenu = true;
                m_lastDirectoryChangedTime = DateTime.MinValue;
            }
            // The menu is rebuilt from scratch on every opening, so old entries and their click
            // handlers are dropped.
            ContextMenu cm = (ContextMenu)e.Source;
            cm.Items.Clear();
            // The menu's DataContext is the CTreeViewEntry header of the item it was opened on,
            // which gives the node the menu acts on.
            ITV4DirectoryTreeNode base_directory = ((CTreeViewEntry)cm.DataContext).treeNode;
            m_selectedTreeViewItemBeforeContextMenu = m_ctrlTree.SelectedItem as TreeViewItem;
            // Selecting the menu's item is wrapped in this flag so the right-clicked directory is
            // highlighted but not opened.
            m_bInContextMenuHandling = true;
            m_directoryTreeNodesDict[base_directory].IsSelected = true;
            m_bInContextMenuHandling = false;

            // The remote control fills treeViewContextMenuItems for this node, taking online mode
            // into account, and the loop turns each entry into a WPF element.
            m_applicationRemoteControl.createTreeViewContextMenuItems(base_directory, m_applicationRemoteControl.isOnlineMode);
            foreach (CTV4ContextMenuItem menuItem in m_applicationRemoteControl.treeViewContextMenuItems)
            {
                FrameworkElement element;
                switch (menuItem.contextMenuType)
                {
                    case CTV4ContextMenuItem.TContextMenuEntryType.TContextMenuEntryTypeSeparator:
                    case CTV4ContextMenuItem.TContextMenuEntryType.TContextMenuEntryTypeFilterSeparator:
                    case CTV4ContextMenuItem.TContextMenuEntryType.TContextMenuEntryTypeDDCSeparator:
                    case CTV4ContextMenuItem.TContextMenuEntryType.TContextMenuEntryTypeLinkingSeparator:
                    case CTV4ContextMenuItem.TContextMenuEntryType.TContextMenuEntryTypeLabelSeparator:
                        {
                            element = new Separator();
                            break;
                        }
                    case CTV4ContextMenuItem.TContextMenuEntryType.TContextMenuEntryTypeRead:
                        {

                            MenuItem newMenuItem = new MenuItem { Header = m_rm.getString("strReadContextMenuItem") };
                            newMenuItem.Click += new RoutedEventHandler(m_readContextMenuClick);
                            element = newMenuItem;
                            break;
                        }
                    case CTV4ContextMenuItem.TContextMenuEntryType.TContextMenuEntryTypeWrite:
                        {

                            MenuItem newMenuItem = new MenuItem { Header = m_rm.getString("strWriteContextMenuItem") };
                            newMenuItem.Click += new RoutedEventHandler(m_writeContextMenuClick);
                            element = newMenuItem;
                            break;
                        }
                    case CTV4ContextMenuItem.TContextMenuEntryType.TContextMenuEntryTypeDefault:
                        {
                            MenuItem newMenuItem = new MenuItem { Header = m_rm.getString("strDefaultContextMenuItem") };
                            newMenuItem.Click += new RoutedEventHandler(m_defaultContextMenuClick);
                            element = newMenuItem;
                            break;
                        }
                    case CTV4ContextMenuItem.TContextMenuEntryType.TContextMenuEntryTypePrint:
                        {
                            MenuItem newMenuItem = new MenuItem { Header = m_rm.getString("strPrintContextMenuItem") };
                            newMenuItem.Click += new RoutedEventHandler(m_printContextMenuClick);
                            element = newMenuItem;
                            break;
                        }
                    case CTV4ContextMenuItem.TContextMenuEntryType.TContextMenuEntryTypeSave:
                        {
                            MenuItem newMenuItem = new MenuItem { Header = m_rm.getString("strSaveContextMenuItem") };
                            newMenuItem.Click += new RoutedEventHandler(m_saveContextMenuClick);
                            element = newMenuItem;
                            break;
                        }
                    case CTV4ContextMenuItem.TContextMenuEntryType.TContextMenuEntryTypeExport:
                        {
                            MenuItem newMenuItem = new MenuItem { Header = m_rm.getString("strExportContextMenuItem") };
                            newMenuItem.Click += new RoutedEventHandler(m_exportContextMenuClick);
                            element = newMenuItem;
                            break;
                        }
                    // Entry types not listed add nothing to the menu, since continue skips the
                    // enable, tag and add steps below.
                    default:
                        {
                            element = new Separator();
                            continue;
                        }
                }
                // Each element carries the node in Tag, which the click handlers read back through
                // e.Source.
                element.IsEnabled = menuItem.enabled;
                element.Tag = base_directory;
                cm.Items.Add(element);
            }
            CContextMenuPopupEventArgs popupEventArgs = new CContextMenuPopupEventArgs(cm, TContextMenuPopupSource.TContextMenuPopupSourceTreeview)
            {
                cancelPopup = false,
                addOnName = "CommonTreeAddOn",
                popupSituation = base_directory
            };
            // Listeners may add to the menu or set cancelPopup; the add-on name and the node tell
            // them where the popup comes from.
            m_applicationRemoteControl.onContextMenuPopup(this, popupEventArgs);
            if (popupEventArgs.cancelPopup)
            {
                // A cancelled popup is collapsed rather than closed; ContextMenu_Closed makes it
                // visible again for the next opening.
                cm.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Undoes the context menu state once the last open menu closes. It either opens the change
        /// parked by ContextMenu_Opened, restores the earlier selection, or opens a directory
        /// clicked while the menu was open.
        /// </summary>
        protected virtual void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            ContextMenu cm = (ContextMenu)e.Source;
            cm.Visibility = Visibility.Visible;
            // Work below runs only when the count reaches zero, so nested or overlapping menus do
            // not finish it early.
            m_nOpenContextMenuCount--;
            if (m_nOpenContextMenuCount == 0)
            {
                bool bLeaveSelection = false;
                // The parked change is opened only if no new click during the menu set a new
                // pending time; in that case the selection is left on the parked node.
                if (m_bDirectoryChangedDelayedByContextMenu)
                {
                    if (m_lastDirectoryChangedTime == DateTime.MinValue)
                    {
                        openLastDirectoryNow(true);
                        bLeaveSelection = true;
                    }
                }
                m_bDirectoryChangedDelayedByContextMenu = false;
                if (!bLeaveSelection)
                {
                    if (m_selectedTreeViewItemBeforeContextMenu != null)
                    {
                        // No change is pending, so the item selected before the menu is selected
                        // again inside the guard flag, which does not open anything.
                        if (m_lastDirectoryChangedTime == DateTime.MinValue)
                        {
                            // the directory was already changed before context menu was opened....
                            // the code would work without the following lines,
                            // but we do that as performance tweak, since it's not
                            // nessessary to really change the directory
                            m_bInContextMenuHandling = true;
                            m_selectedTreeViewItemBeforeContextMenu.IsSelected = true;
                            m_bInContextMenuHandling = false;
                        }
                        else
                        {
                            // A directory was clicked while the menu was open. It is selected and
                            // focused under the guard flag and then opened at once instead of
                            // waiting for the timer.
                            m_bInContextMenuHandling = true;
                            m_directoryTreeNodesDict[m_lastDirectoryChanged].IsSelected = true;
                            m_directoryTreeNodesDict[m_lastDirectoryChanged].Focus();
                            m_bInContextMenuHandling = false;
                            openLastDirectoryNow(true);
                        }
                    }
                }
                // Dropped so the next menu starts without a stale item.
                m_selectedTreeViewItemBeforeContextMenu = null;
            }
        }

        /// <summary>
        /// Each menu click handler reads the node from the clicked item's Tag and passes it on to
        /// the remote control.
        /// </summary>
        private void m_readContextMenuClick(object sender, RoutedEventArgs e)
        {
            ITV4DirectoryTreeNode index = ((MenuItem)e.Source).Tag as ITV4DirectoryTreeNode;
            // Starts reading the single node through the remote control; the flags and null
            // arguments are passed as they stand.
            m_applicationRemoteControl.beginReadTreeNodes(new IBaseTreeNode[] { index }, true, true, true, false, null, null);
        }

        private void m_writeContextMenuClick(object sender, RoutedEventArgs e)
        {
            ITV4DirectoryTreeNode index = ((MenuItem)e.Source).Tag as ITV4DirectoryTreeNode;
            // Starts writing the single node through the remote control with the given flags.
            m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { index }, true, true, true, false, null, true, null);
        }

        private void m_defaultContextMenuClick(object sender, RoutedEventArgs e)
        {
            ITV4DirectoryTreeNode value = ((MenuItem)e.Source).Tag as ITV4DirectoryTreeNode;
            // Resets the node through the remote control's setTreeNodesToDefault.
            m_applicationRemoteControl.setTreeNodesToDefault(new IBaseTreeNode[] { value });
        }

        private void m_printContextMenuClick(object sender, RoutedEventArgs e)
        {
            IBaseDirectoryTreeNode index = ((MenuItem)e.Source).Tag as IBaseDirectoryTreeNode;
            // Print, save and export read Tag as a base directory node and hand it to the matching
            // remote control call.
            m_applicationRemoteControl.printDirectory(index);
        }

        private void m_saveContextMenuClick(object sender, RoutedEventArgs e)
        {
            IBaseDirectoryTreeNode index = ((MenuItem)e.Source).Tag as IBaseDirectoryTreeNode;
            m_applicationRemoteControl.saveFileAs(index);
        }

        private void m_exportContextMenuClick(object sender, RoutedEventArgs e)
        {
            IBaseDirectoryTreeNode index = ((MenuItem)e.Source).Tag as IBaseDirectoryTreeNode;
            m_applicationRemoteControl.exportFileDialog(index);
        }

        /// <summary>
        /// Copy is allowed only with a selection whose tree item directory has individualFlag set,
        /// and only while the application is not in online mode. Every other case leaves CanExecute
        /// false.
        /// </summary>
        private void CopyCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if (m_ctrlTree.SelectedItem == null)
            {
                return;
            }

            if ((((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode).treeItemDirectory.individualFlag)
            {
                if (!m_applicationRemoteControl.isOnlineMode)
                {
                    e.CanExecute = true;
                }
            }
        }

        protected void CopyCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_ctrlTree.SelectedItem == null)
            {
                return;
            }

            ITV4DirectoryTreeNode directoryTreeNode = ((TreeViewItem)m_ctrlTree.SelectedItem).Tag as ITV4DirectoryTreeNode;
            // The shared clipboard list is cleared and then holds only the selected directory
            // node.
            m_applicationRemoteControl.clipboardData.Clear();
            m_applicationRemoteControl.clipboardData.Add(directoryTreeNode);
        }

        #region Expanded nodes info
        /// <summary>
        /// Empty hooks that derived classes can override to track which items are expanded or
        /// collapsed.
        /// </summary>
        protected virtual void onTreeViewItemExpanded(object sender, RoutedEventArgs e)
        {}

        protected virtual void onTreeViewItemCollapsed(object sender, RoutedEventArgs e)
        {}
        #endregion

        #region Member Variables

        /// <summary>
        /// Replaced as a whole by rebuildTree, so a reference held elsewhere can point to an old
        /// map.
        /// </summary>
        protected Dictionary<ITV4DirectoryTreeNode, TreeViewItem> m_directoryTreeNodesDict = new Dictionary<ITV4DirectoryTreeNode, TreeViewItem>();

        /// <summary>
        /// Read only in setDatabase, where it decides whether the first top-level item is expanded
        /// after the first build.
        /// </summary>
        protected bool m_bExpandTreeAtStart = true;

        /// <summary>
        /// DateTime.MinValue means no directory change is pending. Any other value is when the
        /// pending selection was made, and the timer compares it with the current time.
        /// </summary>
        protected DateTime m_lastDirectoryChangedTime = DateTime.MinValue;
        #endregion
    }
}
