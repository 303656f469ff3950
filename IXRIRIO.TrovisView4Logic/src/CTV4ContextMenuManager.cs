/*
 * Builds context menus for a tree view showing one directory node and for a list view showing one
 * or more selected nodes. Each entry is enabled from lock, readable and writeable flags, from
 * parameter action, execute and invalid flags, from the online state and from the server's
 * read-only state. Directory checks scan the nodes below a directory, and a single selected
 * directory reuses the tree builder. Each create method clears the stored list, builds a new one
 * and then signals a ManualResetEvent; the public getters wait on that event, so a reader on
 * another thread blocks until a build has finished. Cancel methods set flags that the builders
 * poll, making them return null, which leaves the cleared list in place.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;


namespace IXRIRIO.TrovisView4Logic {
    public class CTV4ContextMenuManager {
        /// <summary>
        /// Current tree-view menu; it is replaced by each createTreeViewContextMenuItems call and
        /// handed out by reference through treeViewContextMenuItems.
        /// </summary>
        private List<CTV4ContextMenuItem>            m_TreeViewContextMenuItems   = new List<CTV4ContextMenuItem>(5);
        private List<CTV4ContextMenuItem>            m_ListViewContextMenuItems   = new List<CTV4ContextMenuItem>(8);
        /// <summary>
        /// Unsignaled while a tree menu is being built and signaled once it is ready; it starts
        /// unsignaled, so the getter blocks until the first create call has finished.
        /// </summary>
        private ManualResetEvent                     m_TreeMenuSet                = new ManualResetEvent(false);
        private ManualResetEvent                     m_ListViewMenuSet            = new ManualResetEvent(false);
        /// <summary>
        /// Set by cancelTreeContextMenu, polled by makeTreeContextMenu between its steps and reset
        /// at the start of each tree build.
        /// </summary>
        private bool                                 m_bCancelTreeContextMenu;
        /// <summary>
        /// Set by cancelListViewContextMenu and polled in the multi-selection loop and in all three
        /// isDirectoryNode scans, so it also cuts short directory scans made while building a tree
        /// menu.
        /// </summary>
        private bool                                 m_bCancelListViewContextMenu;
        
        /// <summary>
        /// Source of the server read-only state used to decide the write and exec entries.
        /// </summary>
        private CTV4ApplicationControlManager        m_applicationControlManager;
        
        public CTV4ContextMenuManager (CTV4ApplicationControlManager a_applicationControlManager) {
            m_applicationControlManager = a_applicationControlManager;
        }

        public IList<CTV4ContextMenuItem>  treeViewContextMenuItems {
            get {
                // Waits until the latest build has signaled, then returns the live list rather
                // than a copy.
                m_TreeMenuSet.WaitOne();
                return m_TreeViewContextMenuItems;
            }
        }
        public IList<CTV4ContextMenuItem> listViewContextMenuItems {
            get {
                m_ListViewMenuSet.WaitOne();
                return m_ListViewContextMenuItems;
            }
        }

        /// <summary>
        /// True as soon as any parameter under the directory is unlocked, visible and not an
        /// action, and the loop stops at that first match. Items of other types are skipped without
        /// error. The result is false for a directory with no such parameter, and also when the
        /// list-view cancel flag is found set during the scan.
        /// </summary>
        private bool isDirectoryNodeDefaultable(IBaseTreeNode a_DirectoryTreeNode) {
            IList<IBaseTreeNode> 	treeNodeList;
            IBaseTreeNode          	treeNode;
            int                     i;
            bool                    bBreak = false;
            
            treeNodeList = ((CTV4DirectoryTreeNode)a_DirectoryTreeNode).getAllTreeNodesInDirectory(true);
            for (i = 0; i < treeNodeList.Count && !bBreak; i++) {
                treeNode = treeNodeList[i];
                if (m_bCancelListViewContextMenu) {
                    return false;
                }
                switch (treeNode.treeItemType) {
                case TTreeItemTypes.Parameter:
                    if ((treeNode.isItemLocked == false) && 
                        (treeNode.isItemVisible == true) &&
                        (treeNode.treeItemParameter.actionFlag == false)) {
                        bBreak = true;
                    }
                    break;
                }
            }
            return bBreak;
        }

        /// <summary>
        /// Succeeds in two ways. The directory's own SIF may report at least one read item, or some
        /// node below it may be a readable non-action parameter or a directory whose SIF has read
        /// items. Separators are ignored and any other item type throws ArgumentException. For
        /// example, a directory without a SIF that holds only a separator and an action parameter
        /// returns false.
        /// </summary>
        private bool isDirectoryNodeReadable(IBaseTreeNode a_DirectoryTreeNode) {
            IList<IBaseTreeNode> 	treeNodeList;
            IBaseTreeNode          	treeNode;
            int                     i;
            bool                    bBreak = false;

            if ((a_DirectoryTreeNode.treeItemDirectory.hasSIF == true) &&
                (((CTV4Directory)a_DirectoryTreeNode.treeItemDirectory).sif.getReadItemCount() > 0)) {
                //the req. SIF contains parameters, which can be read
                return true;
            }
            
            treeNodeList = ((CTV4DirectoryTreeNode)a_DirectoryTreeNode).getAllTreeNodesInDirectory(true);
            for (i = 0; i < treeNodeList.Count && !bBreak; i++) {
                treeNode = treeNodeList[i];
                if (m_bCancelListViewContextMenu) {
                    return false;
                }
                switch (treeNode.treeItemType) {
                case TTreeItemTypes.Parameter:
                    if ((treeNode.isItemReadable == true) &&
                        (treeNode.treeItemParameter.actionFlag == false)) {
                        bBreak = true;
                    }
                    break;
                case TTreeItemTypes.Directory: 
                    if ((treeNode.treeItemDirectory.hasSIF == true) &&
                        (((CTV4Directory)treeNode.treeItemDirectory).sif.getReadItemCount() > 0)) {
                        //the req. SIF contains parameters, which can be read
                        bBreak = true;
                    }
                    break;
                case TTreeItemTypes.Separator:
                    break;
                default:
                    throw new ArgumentException();
                }
            }
            return bBreak;
        }

        /// <summary>
        /// Mirrors isDirectoryNodeReadable using write counts; a parameter only counts if it is
        /// writeable and is neither action, execute nor invalid.
        /// </summary>
        private bool isDirectoryNodeWriteable(IBaseTreeNode a_DirectoryTreeNode) {
            IList<IBaseTreeNode> 	treeNodeList;
            IBaseTreeNode          	treeNode;
            int                     i;
            bool                    bBreak = false;

            if ((a_DirectoryTreeNode.treeItemDirectory.hasSIF == true) &&
                (((CTV4Directory)a_DirectoryTreeNode.treeItemDirectory).sif.getWriteItemCount() > 0)) {
                //the req. SIF contains parameters, which can be written
                return true;
            }
            
            treeNodeList = ((CTV4DirectoryTreeNode)a_DirectoryTreeNode).getAllTreeNodesInDirectory(true);
            for (i = 0; i < treeNodeList.Count && !bBreak; i++) {
                treeNode = treeNodeList[i];
                if (m_bCancelListViewContextMenu) {
                    return false;
                }
                switch (treeNode.treeItemType) {
                case TTreeItemTypes.Parameter:
                    if ((treeNode.isItemWriteable == true) &&
                        (treeNode.treeItemParameter.actionFlag == false) &&
                        (treeNode.treeItemParameter.executeFlag == false) && 
                        (treeNode.treeItemParameter.invalidFlag == false)) {
                        bBreak = true;
                    }
                    break;
                case TTreeItemTypes.Directory: 
                    if ((treeNode.treeItemDirectory.hasSIF == true) &&
                        (((CTV4Directory)treeNode.treeItemDirectory).sif.getWriteItemCount() > 0)) {
                        //the req. SIF contains parameters, which can be written
                        bBreak = true;
                    }
                    break;
                case TTreeItemTypes.Separator:
                    break;
                default:
                    throw new ArgumentException();
                }
            }
            return bBreak;
        }

        /// <summary>
        /// Builds the ten-entry directory menu in a fixed order with every entry created disabled,
        /// then enables some of them. This method leaves ReadAll, SaveEdit, CopySubdirectory and
        /// PasteSubdirectory disabled. It returns null when the tree cancel flag is found set after
        /// the default check or after the read and write checks.
        /// </summary>
        private List<CTV4ContextMenuItem> makeTreeContextMenu(ITV4DirectoryTreeNode a_Node, bool a_bOnline) {
            List<CTV4ContextMenuItem> 	lstContextMenuListe = new List<CTV4ContextMenuItem>();
            CTV4ContextMenuItem 		menuRead;
            CTV4ContextMenuItem 		menuWrite;           
            CTV4ContextMenuItem 		menuReadAll;
            CTV4ContextMenuItem			menuWriteAll;
            CTV4ContextMenuItem			menuSaveEdit;
            CTV4ContextMenuItem			menuSaveEditAll;
            CTV4ContextMenuItem			menuReloadMemOpen;
            CTV4ContextMenuItem			menuSetDefaultValue;
            CTV4ContextMenuItem			menuCopySubdirectory;
            CTV4ContextMenuItem			menuPasteSubdirectory;
            IBaseDirectory		    	treeDir = a_Node.treeItemDirectory;
            bool                    	bVisible = false;
            bool                    	bLock = false;
            bool                    	bNodeDefaultable = false;

            menuRead        	= new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.ReadMenu);
            menuWrite       	= new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.WriteMenu);
            menuReadAll     	= new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.ReadAllMenu);
            menuWriteAll    	= new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.WriteAllMenu);
            menuSaveEdit	    = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.SaveEditMenu);
            menuSaveEditAll  	= new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.SaveEditAllMenu);
            menuReloadMemOpen  	= new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.ReloadMemOpenMenu);
            menuSetDefaultValue = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.SetDefaultValueMenu);
            menuCopySubdirectory   = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.CopySubdirectoryMenu);
            menuPasteSubdirectory  = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.PasteSubdirectoryMenu);

            lstContextMenuListe.Add(menuRead);
            lstContextMenuListe.Add(menuWrite);
            lstContextMenuListe.Add(menuReadAll);
            lstContextMenuListe.Add(menuSetDefaultValue);
            lstContextMenuListe.Add(menuSaveEdit);
            lstContextMenuListe.Add(menuSaveEditAll);
            lstContextMenuListe.Add(menuCopySubdirectory);
            lstContextMenuListe.Add(menuReloadMemOpen);
            lstContextMenuListe.Add(menuPasteSubdirectory);
            lstContextMenuListe.Add(menuWriteAll);
            // The defaultable scan can walk the whole subtree, so cancellation is checked right
            // after it.
            bLock = a_Node.isItemLocked;
            bNodeDefaultable = isDirectoryNodeDefaultable(a_Node);
            if (m_bCancelTreeContextMenu) {
                return null;
            }
            
            // Set default needs an unlocked directory with at least one defaultable parameter
            // below it, and the offline state.
            if ((bLock == false) && bNodeDefaultable && (bVisible == false) && (a_bOnline == false)) {
                menuSetDefaultValue.enabled = true;
            }

            bool bNodeReadable;
            bool bNodeWriteable;

            // Each check needs both the node's own flag and a qualifying SIF or descendant, and
            // the online state turns both off whatever the scan finds; the node flag is tested
            // first, so && skips the scan when it is false.
            bNodeReadable = a_Node.isItemReadable && isDirectoryNodeReadable(a_Node) && !a_bOnline;
            bNodeWriteable = a_Node.isItemWriteable && isDirectoryNodeWriteable(a_Node) && !a_bOnline;

            //Setting available menu items for the TreeViewContextMenu
            if (bVisible == false && bNodeReadable == true)
            {
                menuRead.enabled = true;
            }
            // Write also requires that the server is not read-only, as reported by the
            // communication thread.
            if (bVisible == false && bNodeWriteable == true && 
                m_applicationControlManager.communicationManager.communicationThread.serverReadOnly == false)
            
            {
                menuWrite.enabled = true;
            }

            if (m_bCancelTreeContextMenu) {
                return null;
            }

            // These three entries depend only on being offline, not on the directory's contents.
            if (a_bOnline == false) {
                //if offline
                menuSaveEditAll.enabled = true;
                menuReloadMemOpen.enabled = true;
                menuWriteAll.enabled = true;
            }
            return lstContextMenuListe;
        }

        /// <summary>
        /// Returns null for a null or empty selection. One selected directory gets the full tree
        /// menu. One selected parameter gets a zoom entry plus read/write, execute and default
        /// entries chosen by its flags. Several selected nodes get read, write and set-default
        /// entries, each enabled if any node qualifies.
        /// </summary>
        private List<CTV4ContextMenuItem> makeListViewContextMenu(IList<IBaseTreeNode> a_NodeList, bool a_bOnline) {
            if (a_NodeList == null) 
            {
                return null;
            }
            if (a_NodeList.Count == 0) 
            {
                return null;
            }

            List<CTV4ContextMenuItem> lstContextMenuListe = new List<CTV4ContextMenuItem>();
            CTV4ContextMenuItem menuZoom;
            CTV4ContextMenuItem menuSep;
            CTV4ContextMenuItem menuExec;
            CTV4ContextMenuItem menuReadSingle;
            CTV4ContextMenuItem menuWriteSingle;
            CTV4ContextMenuItem menuSepDefault;
            CTV4ContextMenuItem menuSetDefaultValue;
            CTV4ContextMenuItem menuSetDefaultMinimum;
            CTV4ContextMenuItem menuSetDefaultMaximum;
            bool visible = true;
            // Read once, so every write and exec decision in this call uses the same server state.
            bool serverIsReadOnly = m_applicationControlManager.communicationManager.communicationThread.serverReadOnly;
            // The first node's parent decides visibility for the whole selection; with no parent,
            // visible stays true.
            IBaseTreeNode parent = a_NodeList[0].parentDirectoryTreeNode;
            if (parent != null) 
               visible = parent.treeItemDirectory.individualFlag;

            menuZoom            = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.ZoomMenu);
            menuSep             = new CTV4ContextMenuItem(true, CTV4ContextMenuItem.TContextMenuEntryType.SeparatorMenu);
            menuExec            = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.ZoomExecMenu);
            menuReadSingle      = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.ReadMenu);
            menuWriteSingle     = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.WriteMenu);
            menuSepDefault      = new CTV4ContextMenuItem(true, CTV4ContextMenuItem.TContextMenuEntryType.SeparatorMenu);
            menuSetDefaultValue = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.SetDefaultValueMenu);
            menuSetDefaultMinimum = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.SetDefaultMinimum); 
            menuSetDefaultMaximum = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.SetDefaultMaximum);

            if (a_NodeList.Count == 1) {
                //
                //single selection
                //
                IBaseTreeNode   node = a_NodeList[0];

                //Directory
                if (node.treeItemType == TTreeItemTypes.Directory) {
                    // Delegates to the tree builder, so a tree cancel during this call makes the
                    // list null and this method returns null.
                    lstContextMenuListe = makeTreeContextMenu((ITV4DirectoryTreeNode)node, a_bOnline);
                } else {
                
                //Parameter
                if (node.treeItemType == TTreeItemTypes.Parameter) {
                    // The same parameter is viewed through ITV4Parameter only to read whether it
                    // has a value range.
                    ITV4Parameter   itv4Parameter = (ITV4Parameter)node.treeItemParameter;
                    IBaseParameter 	parameter = node.treeItemParameter;
                    string          parameterValue = parameter.Value;
                    double minValue = double.NaN;
                    double maxValue = double.NaN;
                    bool    parameterHasValueRange = itv4Parameter.parameterHasValueRange;
                    bool    bLock = node.isItemLocked;
                    bool	executeFlag = parameter.executeFlag;
                    // Both are false whenever online, so the enable tests below that combine them
                    // with a_bOnline reduce to these flags alone.
                    bool    bReadable = node.isItemReadable && !a_bOnline;
                    bool    bWriteable = node.isItemWriteable && !a_bOnline;
                    bool    bAction = parameter.actionFlag;

                // Without a range, min and max stay NaN, which the bound checks below treat as no
                // bound.
                if (parameterHasValueRange) {
                    minValue = parameter.minValue;
                    maxValue = parameter.maxValue;
                }

                lstContextMenuListe.Add(menuZoom);

                // For an action parameter the zoom entry becomes an execute-zoom entry. It is
                // enabled unless the state is online and the parent's individual flag is off.
                if (bAction == true) {
                    //ContextMenu for action
                    menuZoom.contextMenuType = CTV4ContextMenuItem.TContextMenuEntryType.ZoomExecMenu;
                    if (visible == false && a_bOnline)
                    {
                        menuZoom.enabled = false;
                    }
                    else
                    {
                        menuZoom.enabled = true;
                    }
                } else {
                    //ContextMenu for Parameter

                    if (bLock == false) {
                        // A locked parameter leaves zoom disabled. An unlocked one is enabled
                        // except when online, where a parent with the individual flag off or a
                        // readable but not writeable parameter disables it again.
                        menuZoom.enabled = true;

                        if (a_bOnline) {
                            if (visible == false) {
                                menuZoom.enabled = false;
                            } 
                            if (node.isItemReadable == true && node.isItemWriteable == false) {
                                menuZoom.enabled = false;
                            }
                        }
                    }
                    // Execute parameters add a separator and the exec entry. The exec entry is
                    // enabled only when the parameter is writeable and valid, the server accepts
                    // writes and the parent is visible.
                    if (executeFlag == true) {
                        lstContextMenuListe.Add(menuSep);
                        lstContextMenuListe.Add(menuExec);
                        if ((node.isItemWriteable == true) &&
                            (parameter.invalidFlag == false) &&
                            (serverIsReadOnly == false)) {
                            if (visible != false) {
                                menuExec.enabled = true;
                            }
                        } 
                    }

                    // Read and write entries appear only under a visible parent. They appear for
                    // non-execute parameters that are readable or writeable, and for execute
                    // parameters that are readable, in which case the write entry is left out.
                    if (visible != false) {
                        if (((node.isItemReadable || node.isItemWriteable) && executeFlag == false) || 
                            (node.isItemReadable & executeFlag)) {

                            lstContextMenuListe.Add(menuSep);
                            lstContextMenuListe.Add(menuReadSingle);
                            if (executeFlag == false) {
                                lstContextMenuListe.Add(menuWriteSingle);
                            }
                            
                            // Because bReadable is already false online, this reduces to
                            // bReadable: offline and readable enables the entry, while online
                            // never does.
                            if ((bReadable == true) &&
                                ((a_bOnline == false) || 
                                 ((a_bOnline) && 
                                  ((bReadable) && !(bWriteable))))) {
                                menuReadSingle.enabled = true;
                            }

                            // This likewise reduces to bWriteable, and then also needs a valid
                            // parameter, a server that accepts writes and a visible parent.
                            if ((bWriteable == true) &&
                                ((a_bOnline == false) || 
                                 ((a_bOnline) && 
                                  ((!(bReadable) && bWriteable) || 
                                   ((bReadable) && bWriteable))))) {
                                if  ((parameter.invalidFlag == false) &&
                                     (serverIsReadOnly == false)) {
                                    if (visible != false) {
                                        menuWriteSingle.enabled = true;
                                    }
                                } 
                            }
                        }
                    }

                    // Default entries are offered for unlocked non-action parameters. Set default
                    // is enabled only when the current value string differs from defaultValue, and
                    // not online when the parent is hidden or the parameter is readable but not
                    // writeable.
                    if ((bLock == false) && (bAction == false)) {
                        lstContextMenuListe.Add(menuSepDefault);
                        lstContextMenuListe.Add(menuSetDefaultValue);
                        
                        if (parameterValue != parameter.defaultValue) {
                            menuSetDefaultValue.enabled = true;

                            if (a_bOnline) {
                                if (visible == false) {
                                    menuSetDefaultValue.enabled = false;
                                }
                                if (node.isItemReadable == true && node.isItemWriteable == false) {
                                    menuSetDefaultValue.enabled = false;
                                }
                            }
                        }

                        if (parameterHasValueRange) {
                            //InternalValueRange is a minimum in the past, but valid
                            if ((minValue != Double.MinValue) && 
                                (!Double.IsNegativeInfinity(minValue)) && 
                                (!Double.IsNaN(minValue)) &&
                                (minValue != (double)Decimal.MinValue)) {
                                // The minimum entry is added only when minValue is a real bound:
                                // not Double.MinValue, negative infinity, NaN or Decimal.MinValue
                                // converted to double. The maximum check below uses the matching
                                // upper values.
                                lstContextMenuListe.Add(menuSetDefaultMinimum);
                            }

                            //InternalValueRange is a maximum in the past, but valid
                            if ((maxValue != Double.MaxValue) && 
                                (!Double.IsPositiveInfinity(maxValue)) && 
                                (!Double.IsNaN(maxValue)) &&
                                (maxValue != (double)Decimal.MaxValue)) {
                                lstContextMenuListe.Add(menuSetDefaultMaximum);
                            }

                            // Compares strings, with minValue formatted by double.ToString in the
                            // current culture. A value "5" with minimum 5 matches and leaves the
                            // entry disabled, while a value "5.0" would not match.
                            if (parameterValue != minValue.ToString()) {
                                menuSetDefaultMinimum.enabled = true;

                                if (a_bOnline) {
                                    if (visible == false) {
                                        menuSetDefaultMinimum.enabled = false;
                                    }
                                    if (node.isItemReadable == true && node.isItemWriteable == false) {
                                        menuSetDefaultMinimum.enabled = false;
                                    }
                                }
                            }
                            if (parameterValue != maxValue.ToString()) {
                                menuSetDefaultMaximum.enabled = true;

                                if (a_bOnline) {
                                    if (visible == false) {
                                        menuSetDefaultMaximum.enabled = false;
                                    }
                                    if (node.isItemReadable == true && node.isItemWriteable == false) {
                                        menuSetDefaultMaximum.enabled = false;
                                    }

                                }
                            }
                        }
                    }
                }
                }
                }
            } else {
                //
                // multiple selection
                //
                lstContextMenuListe.Add(menuReadSingle);
                // Multiple selection always shows read, write, a separator and set default in that
                // order, each starting disabled.
                lstContextMenuListe.Add(menuWriteSingle);
                lstContextMenuListe.Add(menuSepDefault);
                lstContextMenuListe.Add(menuSetDefaultValue);

                bool bAnyDefaultable = false;
                bool bAnyReadable = false; 
                bool bAnyWriteable = false;

                IList<IBaseTreeNode>	treeNodeList;
                int						i;
                treeNodeList = a_NodeList;
                // Each node can set up to three flags. The loop polls the list-view cancel flag on
                // every pass and stops early once all three are set. Example: an unlocked,
                // readable, non-writeable parameter first sets defaultable and readable; a
                // writeable directory whose SIF has write items then sets writeable, and the loop
                // breaks before a third node is visited.
                for (i = 0; i < treeNodeList.Count; i++) {
                    if (m_bCancelListViewContextMenu) {
                        return null;
                    }
                    if (treeNodeList[i].isItemLocked == false) {
                        if (treeNodeList[i].treeItemType == TTreeItemTypes.Parameter) {
                            if (treeNodeList[i].treeItemParameter.actionFlag == false) {
                                bAnyDefaultable = true;
                            }
                        }
                        if (treeNodeList[i].treeItemType == TTreeItemTypes.Directory) {
                            if (isDirectoryNodeDefaultable(treeNodeList[i]) == true) {
                                bAnyDefaultable = true;
                            }
                        }
                    }

                    // Readable directories are scanned for readable content, while readable
                    // parameters count unless they are actions.
                    if (treeNodeList[i].isItemReadable == true) {
                        if (treeNodeList[i].treeItemType == TTreeItemTypes.Directory) { 
                            if (isDirectoryNodeReadable(treeNodeList[i])) {
                                bAnyReadable = true;
                            }
                        }
                        if (treeNodeList[i].treeItemType == TTreeItemTypes.Parameter) {
                            if (treeNodeList[i].treeItemParameter.actionFlag == false) {
                                bAnyReadable = true;
                            }
                        }
                    }
                    // Writeable parameters must also be neither invalid nor execute; writeable
                    // directories are scanned.
                    if (treeNodeList[i].isItemWriteable == true) {
                        if (treeNodeList[i].treeItemType == TTreeItemTypes.Directory) { 
                            if (isDirectoryNodeWriteable(treeNodeList[i])) {
                                bAnyWriteable = true;
                            }
                        }
                        if (treeNodeList[i].treeItemType == TTreeItemTypes.Parameter) {
                            if ((treeNodeList[i].treeItemParameter.actionFlag == false) && 
                                (treeNodeList[i].treeItemParameter.invalidFlag == false) && 
                                (treeNodeList[i].treeItemParameter.executeFlag == false)) {
                                bAnyWriteable = true;
                            }
                        }
                    }
                    if (bAnyWriteable && bAnyDefaultable && bAnyReadable) {
                        break;
                    }
                }

                // Set default stays enabled even online unless the parent is hidden. Read and
                // write below need offline and a visible parent, and write also needs a server
                // that accepts writes.
                if (bAnyDefaultable) {
                    if (visible == false && a_bOnline == true)
                    {
                        menuSetDefaultValue.enabled = false;
                    }
                    else
                    {
                        menuSetDefaultValue.enabled = true;
                    }
                }
                if (bAnyReadable && (visible == true) && (a_bOnline == false)) {
                    menuReadSingle.enabled = true;
                }
                if (bAnyWriteable && (visible == true) &&
                    (serverIsReadOnly == false) && (a_bOnline == false)) {
                    menuWriteSingle.enabled = true;
                }
            }
            return lstContextMenuListe;
        }

        /// <summary>
        /// Clears the list handed out before, then builds a new one. On cancellation the builder
        /// returns null and the cleared list stays in place, so readers see an empty menu. Set runs
        /// after the build whether or not it was cancelled, releasing any waiting getter.
        /// </summary>
        public void createTreeViewContextMenuItems(ITV4DirectoryTreeNode a_Node, bool a_bOnline) {
            m_TreeMenuSet.Reset();
            // Clearing the flag here means a cancel issued before this call has no effect on the
            // new build.
            m_bCancelTreeContextMenu = false;
            m_TreeViewContextMenuItems.Clear();
            List<CTV4ContextMenuItem> newTreeViewMenuItems = makeTreeContextMenu(a_Node, a_bOnline);
            if (newTreeViewMenuItems != null)
            {
                m_TreeViewContextMenuItems = newTreeViewMenuItems;
            }
            m_TreeMenuSet.Set();
        }

        /// <summary>
        /// Follows the same sequence as the tree version for the list view; a null or empty
        /// selection also leaves the cleared, empty list.
        /// </summary>
        public void createListViewContextMenuItems(IList<IBaseTreeNode> a_NodeList, bool a_bOnline) {
            m_ListViewMenuSet.Reset();
            m_bCancelListViewContextMenu = false;
            m_ListViewContextMenuItems.Clear();
            List<CTV4ContextMenuItem> newListViewMenuItems = makeListViewContextMenu(a_NodeList, a_bOnline);
            if (newListViewMenuItems != null)
            {
                m_ListViewContextMenuItems = newListViewMenuItems;
            }
            m_ListViewMenuSet.Set();
        }

        /// <summary>
        /// Only sets a flag; the running build notices it at its next check and returns null.
        /// </summary>
        public void cancelTreeContextMenu () {
            m_bCancelTreeContextMenu = true;
        }

        public void cancelListViewContextMenu () {
            m_bCancelListViewContextMenu = true;
        }
    }
}
