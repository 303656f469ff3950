/*
 * Keeps user-added tree entries (new directories, separators and value parameters, plus links to
 * existing directory, separator and parameter nodes) on top of a database's tree, directory,
 * separator and parameter tables, and saves them to or loads them from a dataset. Each create or
 * add call takes fresh IDs from counters seeded one above the highest existing keys, registers the
 * item in the database tables and in one of this manager's dictionaries, appends the node to
 * nodeList and attaches it to a parent. Those dictionaries record what is virtual: deleting,
 * clearing and saving all consult them. Deletion and loading finish by calling rebuildTreeFlags,
 * which refreshes the parameter lookup and the counters of node 0 and signals the view.
 */
using System.Collections.Generic;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TurboDataSet;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TrovisLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /*
     * This class manages all virtual directories, -seperators, -parameters and -TreeNodes and also the changes from virtual linke Directories/Parameters/Seperators.
     * These classes are saved together inside the Virtual Tree.
     */
    internal class CVirtualTreeManager
    {
        #region CLASS_MEMBERS
        /// <summary>
        /// the database where the virtual tree should be based on.
        /// </summary>
        private CTV4BaseDatabase m_database;
        /// <summary>
        /// Dictionary of all virtual directories, mapped with their virtual object ID.
        /// </summary>
        private Dictionary<CVirtualDirectory, int> m_virtualDirectoryDict = new Dictionary<CVirtualDirectory, int>();
        /// <summary>
        /// Dictionary of all virtual separators, mapped with their virtual object ID.
        /// </summary>
        private Dictionary<CVirtualSeparator, int> m_virtualSeparatorDict = new Dictionary<CVirtualSeparator, int>();
        /// <summary>
        /// Dictionary of all virtual value parameter, mapped with their virtual object ID
        /// </summary>
        private Dictionary<CVirtualValueParameter, int> m_virtualValueParameterDict = new Dictionary<CVirtualValueParameter, int>();
        /// <summary>
        /// Dictionary of all virtual Directory tree nodes, mapped with their virtual object ID.
        /// </summary>
        private Dictionary<int, CVirtualDirectoryTreeNode> m_virtualDirectoryTreeNodeDict = new Dictionary<int, CVirtualDirectoryTreeNode>();
        /// <summary>
        /// Dictionary of all virtual linked Directory tree nodes, mapped with their virtual object ID.
        /// </summary>
        private Dictionary<int, CVirtualLinkedDirectoryTreeNode> m_virtualLinkedDirectoryTreeNodeDict = new Dictionary<int, CVirtualLinkedDirectoryTreeNode>();
        /// <summary>
        /// Dictionary of all virtual value parameter tree nodes, mapped with their virtual object ID.
        /// </summary>
        private Dictionary<int, CVirtualParameterTreeNode> m_virtualParameterTreeNodeDict = new Dictionary<int, CVirtualParameterTreeNode>();
        /// <summary>
        /// Dictionary of all virtual linked parameter tree nodes, mapped with their virtual object ID.
        /// </summary>
        private Dictionary<int, CVirtualLinkedParameterTreeNode> m_virtualLinkedParameterTreeNodeDict = new Dictionary<int, CVirtualLinkedParameterTreeNode>();
        /// <summary>
        /// Dictionary of all virtual seperator tree nodes, mapped with their virtual object ID.
        /// </summary>
        private Dictionary<int, CVirtualSeparatorTreeNode> m_virtualSeparatorTreeNodeDict = new Dictionary<int, CVirtualSeparatorTreeNode>();
        /// <summary>
        /// Dictionary of all virtual linked seperator tree nodes, mapped with their virtual object ID.
        /// </summary>
        private Dictionary<int, CVirtualLinkedSeparatorTreeNode> m_virtualLinkedSeparatorTreeNodeDict = new Dictionary<int, CVirtualLinkedSeparatorTreeNode>();

        /// <summary>
        /// The next free virtual directory ID.
        /// </summary>
        private int m_nNextVirDirectoryID;
        /// <summary>
        /// The next free virtual tree node ID.
        /// </summary>
        private int m_nNextVirTreeNodeID;
        /// <summary>
        /// The next free virtual separator ID.
        /// </summary>
        private int m_nNextVirSeparatorID;

        /// <summary>
        /// Caches the current tree table in the database.
        /// </summary>
        private IBaseTreeTable m_currentTreeTable;
        /// <summary>
        /// Caches the current parameter table in the database.
        /// </summary>
        private IBaseParameterTable m_currentParameterTable;
        #endregion

        #region CTORs
        /// <summary>
        /// Stores the database and seeds the three ID counters. The detect methods read
        /// separatorTable, currentTreeTable and directoryTable right away, so these must already be
        /// filled. The cached table fields stay null until the first create or add call, and
        /// clearAll does nothing while they are null.
        /// </summary>
        public CVirtualTreeManager(CTV4BaseDatabase a_database)
        {
            m_database = a_database;
            detectNextVirDirectoryID();
            detectNextVirSeparatorID();
            detectNextVirTreeNodeID();
        }
        #endregion

        #region METHODS

        /// <summary>
        /// Refreshes the cached table references. Every create or add method calls this first.
        /// clearAll works only on these cached references, so it acts on the tables that were
        /// current at the last create or add call, not on tables the database switched to later.
        /// </summary>
        private void updateCurrentTables()
        {
            m_currentParameterTable = m_database.currentParameterTable;
            m_currentTreeTable = m_database.currentTreeTable;
        }

        /// <summary>
        /// Sets the counter to one above the highest separator key. For keys 1, 4 and 9 the next ID
        /// is 10. An empty table gives 1, because the search starts at 0, and negative keys never
        /// lower that start.
        /// </summary>
        private void detectNextVirSeparatorID()
        {
            m_nNextVirSeparatorID = 0;
            foreach (KeyValuePair<int, IBaseSeparator> pair in m_database.separatorTable.separators)
                if (pair.Key > m_nNextVirSeparatorID)
                    m_nNextVirSeparatorID = pair.Key;

            m_nNextVirSeparatorID++;
        }

        /// <summary>
        /// All six kinds of virtual tree node draw from this single counter. It is seeded only from
        /// currentTreeTable, so tree node IDs are unique within that table alone.
        /// </summary>
        private void detectNextVirTreeNodeID()
        {
            m_nNextVirTreeNodeID = 0;
            foreach (KeyValuePair<int, IBaseTreeNode> pair in m_database.currentTreeTable.nodeDictionary)
                if (pair.Key > m_nNextVirTreeNodeID)
                    m_nNextVirTreeNodeID = pair.Key;

            m_nNextVirTreeNodeID++;
        }

        /// <summary>
        /// Same rule as for separators: the highest key in directoryTable plus one, or 1 when the
        /// table is empty.
        /// </summary>
        private void detectNextVirDirectoryID()
        {
            m_nNextVirDirectoryID = 0;
            foreach (KeyValuePair<int, IBaseDirectory> pair in m_database.directoryTable.directories)
                if (pair.Key > m_nNextVirDirectoryID)
                    m_nNextVirDirectoryID = pair.Key;

            m_nNextVirDirectoryID++;
        }

        /// <summary>
        /// Links an existing directory node: a new CVirtualLinkedDirectory wraps the original
        /// node's directory item and gets its own directory ID. The node gets a new tree node ID
        /// whose link points at the original node. The original node must be a
        /// CTV4DirectoryTreeNode holding a CTV4Directory, or the casts throw InvalidCastException.
        /// Each counter is advanced before its Add, so if an Add throws on a duplicate key, that ID
        /// is used up anyway.
        /// </summary>
        public CVirtualLinkedDirectoryTreeNode addVirtualLinkedDirectory(ITV4DirectoryTreeNode a_parentDirTreeNode, ITV4DirectoryTreeNode a_OrgDirectoryTreeNode, IDirectoryType a_directoryType)
        {
            updateCurrentTables();

            CVirtualLinkedDirectory linkedDirectory = new CVirtualLinkedDirectory(m_database, (CTV4Directory)a_OrgDirectoryTreeNode.treeItemDirectory);
            int nvirDirID = m_nNextVirDirectoryID;
            m_nNextVirDirectoryID++;
            // Linked directories go into the same dictionary as plain virtual directories. That is
            // what lets clearAll and the delete paths find the directory ID again and remove it
            // from directoryTable.
            m_virtualDirectoryDict.Add(linkedDirectory, nvirDirID);
            m_database.directoryTable.directories.Add(nvirDirID, linkedDirectory);

            int nvirDirTreeID = m_nNextVirTreeNodeID;
            m_nNextVirTreeNodeID++;
            // The parent ID goes into the constructor, and setParentTreeNode below links the node
            // into the parent's child list as well.
            CVirtualLinkedDirectoryTreeNode linkedDirTreeNode = new CVirtualLinkedDirectoryTreeNode(nvirDirTreeID, a_parentDirTreeNode.id,
                nvirDirID, (CTV4DirectoryTreeNode)a_OrgDirectoryTreeNode, m_database, linkedDirectory, a_directoryType);
            
            // A node must be in both nodeDictionary (lookup by ID) and nodeList (display order).
            // Every removal path here takes it out of both.
            m_database.currentTreeTable.nodeDictionary.Add(nvirDirTreeID, linkedDirTreeNode);
            m_database.currentTreeTable.nodeList.Add(linkedDirTreeNode);

            //neuen parentTreeNode zuweisen (passiert in CBaseTreeNode.setParentTreeNode automatisch)
            linkedDirTreeNode.setParentTreeNode(a_parentDirTreeNode);
            // Membership in this dictionary is what saveTreeNode tests to write the node as a
            // linked directory, with the original node's ID as LinkedID.
            m_virtualLinkedDirectoryTreeNodeDict.Add(nvirDirTreeID, linkedDirTreeNode);

            return linkedDirTreeNode;
        }

        /// <summary>
        /// Same sequence as addVirtualLinkedDirectory, but with a new named CVirtualDirectory.
        /// Loading passes an empty name and fills the language texts afterwards.
        /// </summary>
        public CVirtualDirectoryTreeNode createVirtualDirectory(string a_strName, ITV4DirectoryTreeNode a_parentDirTreeNode, IDirectoryType a_directoryType)
        {
            updateCurrentTables();

            CVirtualDirectory directory = new CVirtualDirectory(m_database, a_strName);
            int nvirDirID = m_nNextVirDirectoryID;
            m_nNextVirDirectoryID++;
            m_virtualDirectoryDict.Add(directory, nvirDirID);
            m_database.directoryTable.directories.Add(nvirDirID, directory);

            int nvirDirTreeID = m_nNextVirTreeNodeID;
            m_nNextVirTreeNodeID++;
            // The new directory's ID, not the tree node ID, is passed as the item ID. Saving
            // writes that directory ID as LinkedID, and loading uses it to find the language row.
            CVirtualDirectoryTreeNode dirTreeNode = new CVirtualDirectoryTreeNode(nvirDirTreeID, a_parentDirTreeNode.id, nvirDirID, m_database, directory, a_directoryType);
            m_database.currentTreeTable.nodeDictionary.Add(nvirDirTreeID, dirTreeNode);
            m_database.currentTreeTable.nodeList.Add(dirTreeNode);

            //neuen parentTreeNode zuweisen (passiert in CBaseTreeNode.setParentTreeNode automatisch)
            dirTreeNode.setParentTreeNode(a_parentDirTreeNode);
            // Registers the node as a plain virtual directory. The directory object itself was
            // already recorded in m_virtualDirectoryDict above.
            m_virtualDirectoryTreeNodeDict.Add(nvirDirTreeID, dirTreeNode);

            return dirTreeNode;
        }

        /// <summary>
        /// Links an existing separator node. The original must be a CTV4SeparatorTreeNode whose
        /// item is a CTV4Separator, or a cast throws. The wrapper gets an ID from the separator
        /// counter, and the node gets one from the shared tree node counter.
        /// </summary>
        public CVirtualLinkedSeparatorTreeNode addVirtualLinkedSeparator(ITV4DirectoryTreeNode a_parentDirTreeNode, IBaseTreeNode a_OrgSeparatorTreeNode)
        {
            updateCurrentTables();

            CVirtualLinkedSeparator linkedSeparator = new CVirtualLinkedSeparator(m_database, (CTV4Separator)(a_OrgSeparatorTreeNode.treeItemSeparator));
            int nvirSepID = m_nNextVirSeparatorID;
            m_nNextVirSeparatorID++;
            // The dictionary is keyed by CVirtualSeparator. Because linkedSeparator can be added
            // here, removeVirtualLinkedSeparatorInternal can later find its ID through the same
            // dictionary.
            m_virtualSeparatorDict.Add(linkedSeparator, nvirSepID);
            m_database.separatorTable.separators.Add(nvirSepID, linkedSeparator);

            int nvirSepTreeID = m_nNextVirTreeNodeID;
            m_nNextVirTreeNodeID++;
            // The node keeps a reference to the original separator node. saveTreeNode writes that
            // node's ID as LinkedID.
            CVirtualLinkedSeparatorTreeNode linkedSepTreeNode = new CVirtualLinkedSeparatorTreeNode(nvirSepTreeID, a_parentDirTreeNode.id,
                nvirSepID, (CTV4SeparatorTreeNode)a_OrgSeparatorTreeNode, m_database, linkedSeparator);

            m_database.currentTreeTable.nodeDictionary.Add(nvirSepTreeID, linkedSepTreeNode);
            m_database.currentTreeTable.nodeList.Add(linkedSepTreeNode);

            //neuen parentTreeNode zuweisen (passiert in CBaseTreeNode.setParentTreeNode automatisch)
            linkedSepTreeNode.setParentTreeNode(a_parentDirTreeNode);
            // Registers the node as a linked separator node, the category that saving and clearAll
            // read.
            m_virtualLinkedSeparatorTreeNodeDict.Add(nvirSepTreeID, linkedSepTreeNode);

            return linkedSepTreeNode;
        }

        /// <summary>
        /// Creates a new named separator and its node under a_parentDirTreeNode, with a separator
        /// ID and a tree node ID each taken from their own counter.
        /// </summary>
        public CVirtualSeparatorTreeNode createVirtualSeparator(string a_strName, ITV4DirectoryTreeNode a_parentDirTreeNode)
        {
            updateCurrentTables();

            CVirtualSeparator separator = new CVirtualSeparator(m_database, a_strName);
            int nvirSepID = m_nNextVirSeparatorID;
            m_nNextVirSeparatorID++;
            // Records separator object to separator ID. Deletion and saving look the ID up through
            // the object the node holds.
            m_virtualSeparatorDict.Add(separator, nvirSepID);
            m_database.separatorTable.separators.Add(nvirSepID, separator);

            int nvirSepTreeID = m_nNextVirTreeNodeID;
            m_nNextVirTreeNodeID++;
            CVirtualSeparatorTreeNode sepTreeNode = new CVirtualSeparatorTreeNode(nvirSepTreeID, a_parentDirTreeNode.id, nvirSepID, m_database, separator);
            m_database.currentTreeTable.nodeDictionary.Add(nvirSepTreeID, sepTreeNode);
            m_database.currentTreeTable.nodeList.Add(sepTreeNode);

            //neuen parentTreeNode zuweisen (passiert in CBaseTreeNode.setParentTreeNode automatisch)
            sepTreeNode.setParentTreeNode(a_parentDirTreeNode);
            // Registers the node as a plain virtual separator node.
            m_virtualSeparatorTreeNodeDict.Add(nvirSepTreeID, sepTreeNode);

            return sepTreeNode;
        }

        /// <summary>
        /// Adds a link to an existing parameter node. No parameter object is created and the
        /// parameter table is not touched, so removing the link later only changes tree structures.
        /// The parent may be any tree node, not only a directory.
        /// </summary>
        public CVirtualLinkedParameterTreeNode addVirtualLinkedParameter(IBaseTreeNode a_ParentTreeNode, CTV4ParameterTreeNode a_ParameterTreeNode)
        {
            updateCurrentTables();

            int nvirParaTreeID = m_nNextVirTreeNodeID;
            m_nNextVirTreeNodeID++;
            // Besides the link target, the node receives only its new tree node ID and the parent
            // ID.
            CVirtualLinkedParameterTreeNode linkedParaTreeNode = new CVirtualLinkedParameterTreeNode(nvirParaTreeID, a_ParentTreeNode.id,
                a_ParameterTreeNode, m_database);
            m_database.currentTreeTable.nodeDictionary.Add(nvirParaTreeID, linkedParaTreeNode);

            m_database.currentTreeTable.nodeList.Add(linkedParaTreeNode);

            //neuen parentTreeNode zuweisen (passiert in CBaseTreeNode.setParentTreeNode automatisch)
            linkedParaTreeNode.setParentTreeNode(a_ParentTreeNode);
            // Registers the node as a linked parameter node. Saving writes linkedTreeNode.id as
            // its LinkedID.
            m_virtualLinkedParameterTreeNodeDict.Add(nvirParaTreeID, linkedParaTreeNode);

            return linkedParaTreeNode;
        }

        /// <summary>
        /// Creates a value parameter and its tree node. The parameter ID is a_nDesiredParameterID,
        /// moved up to the next free key. The tree node ID is taken separately from the shared tree
        /// node counter. Loading passes the saved parameter ID as the desired ID, so a restored
        /// parameter keeps its old ID unless that key is now taken.
        /// </summary>
        public ITV4TreeNode createVirtualValueParameter(string a_strName, IBaseTreeNode a_ParentTreeNode, TTreeItemFlags a_treeItemFlags, string a_strShortName,
            string a_strComment, string a_strEdit, string a_strUnit, double a_fMinValue, double a_fMaxValue, double a_fDefaultValue, int a_nDesiredParameterID, string a_strCommunicationID)
        {
            updateCurrentTables();

            // Moves up one step at a time until the key is free. Example: with 100 and 101 taken,
            // a desired 100 becomes 102.
            while (m_database.currentParameterTable.parameters.ContainsKey(a_nDesiredParameterID))
                a_nDesiredParameterID++;

            CVirtualValueParameter valParameter = new CVirtualValueParameter(a_nDesiredParameterID,
                m_database.currentParameterTable, a_strName, a_strShortName,
                a_strComment, a_strEdit, a_strUnit, a_fMinValue, a_fMaxValue, a_fDefaultValue, a_strCommunicationID);

            // Unlike directories and separators, the recorded ID is the parameter's own id rather
            // than a value from a manager counter.
            m_virtualValueParameterDict.Add(valParameter, valParameter.id);
            m_database.currentParameterTable.parameters.Add(valParameter.id, valParameter);

            int nvirParaTreeID = m_nNextVirTreeNodeID;
            m_nNextVirTreeNodeID++;
            // Tree item flags belong to the node, not the parameter. saveParameter reads them back
            // from the node.
            CVirtualParameterTreeNode valParaTreeNode = new CVirtualParameterTreeNode(nvirParaTreeID, a_ParentTreeNode.id, valParameter.id, m_database, valParameter,
                a_treeItemFlags);
            m_database.currentTreeTable.nodeDictionary.Add(nvirParaTreeID, valParaTreeNode);
            m_database.currentTreeTable.nodeList.Add(valParaTreeNode);

            //neuen parentTreeNode zuweisen (passiert in CBaseTreeNode.setParentTreeNode automatisch)
            valParaTreeNode.setParentTreeNode(a_ParentTreeNode);
            m_virtualParameterTreeNodeDict.Add(nvirParaTreeID, valParaTreeNode);

            return valParaTreeNode;
        }

        /// <summary>
        /// Recomputes derived state after a structural change. It rebuilds the tree's parameter
        /// lookup from the current parameter table, then the invalid and error message counters
        /// starting at the node with ID 0. That node must exist and be a CDirectoryTreeNode, or the
        /// lookup or the cast throws.
        /// </summary>
        public void rebuildTreeFlags()
        {
            m_database.currentTreeTable.rebuildParameterLookupDictionary(m_database.currentParameterTable);
            ((CDirectoryTreeNode)m_database.currentTreeTable.nodeDictionary[0]).rebuildInvalidCounter();
            ((CDirectoryTreeNode)m_database.currentTreeTable.nodeDictionary[0]).rebuildErrorMessageCounter();

            // Views are notified only when a change manager is attached. The flags are rebuilt
            // either way.
            if (m_database.viewChangeManager != null)
                m_database.viewChangeManager.signalChangedDatabase();
        }

        /// <summary>
        /// Removes everything recorded in the manager's dictionaries. For each kind, items are
        /// removed from the database table, or nodes are detached from their parent's childNodes
        /// and removed from nodeDictionary, and then the dictionary is cleared. Afterwards nodeList
        /// is trimmed, the counters are reseeded and the flags are rebuilt. If no create or add
        /// call has run since construction, the cached tables are null and the method returns with
        /// no change at all.
        /// </summary>
        public void clearAll()
        {
            if (m_currentTreeTable == null)
                return;
            if (m_currentParameterTable == null)
                return;

            //delete all virtual directories
            foreach (int nDirID in m_virtualDirectoryDict.Values)
                m_database.directoryTable.directories.Remove(nDirID);
            // Linked and plain virtual directories share this dictionary, so this one loop removes
            // both kinds of directory object.
            m_virtualDirectoryDict.Clear();

            //delete all virtual directory treenodes
            foreach (int nTreeID in m_virtualDirectoryTreeNodeDict.Keys)
            {
                // The indexer throws KeyNotFoundException if the ID is no longer in
                // nodeDictionary. The delete paths remove an ID from the manager's dictionary and
                // from nodeDictionary together, which keeps the two in step.
                IBaseTreeNode treeNode = m_currentTreeTable.nodeDictionary[nTreeID];
                treeNode.parentTreeNode.childNodes.Remove(treeNode);
                m_currentTreeTable.nodeDictionary.Remove(nTreeID);
            }
            m_virtualDirectoryTreeNodeDict.Clear();

            //delete all virtual linked directory treenodes
            foreach (int nTreeID in m_virtualLinkedDirectoryTreeNodeDict.Keys)
            {
                IBaseTreeNode treeNode = m_currentTreeTable.nodeDictionary[nTreeID];
                treeNode.parentTreeNode.childNodes.Remove(treeNode);
                m_currentTreeTable.nodeDictionary.Remove(nTreeID);
            }
            m_virtualLinkedDirectoryTreeNodeDict.Clear();

            //delete all virtual separators
            foreach (int nSepID in m_virtualSeparatorDict.Values)
                m_database.separatorTable.separators.Remove(nSepID);
            m_virtualSeparatorDict.Clear();

            //delete all virtual separator treenodes
            foreach (int nTreeID in m_virtualSeparatorTreeNodeDict.Keys)
            {
                IBaseTreeNode treeNode = m_currentTreeTable.nodeDictionary[nTreeID];
                treeNode.parentTreeNode.childNodes.Remove(treeNode);
                m_currentTreeTable.nodeDictionary.Remove(nTreeID);
            }
            m_virtualSeparatorTreeNodeDict.Clear();

            //delete all virtual linked separator treenodes
            foreach (int nTreeID in m_virtualLinkedSeparatorTreeNodeDict.Keys)
            {
                IBaseTreeNode treeNode = m_currentTreeTable.nodeDictionary[nTreeID];
                treeNode.parentTreeNode.childNodes.Remove(treeNode);
                m_currentTreeTable.nodeDictionary.Remove(nTreeID);
            }
            m_virtualLinkedSeparatorTreeNodeDict.Clear();

            //delete all virtual value parameter
            foreach (int nParaID in m_virtualValueParameterDict.Values)
                m_currentParameterTable.parameters.Remove(nParaID);
            // Only value parameters appear here. Linked parameter nodes never added anything to
            // the parameter table.
            m_virtualValueParameterDict.Clear();

            //delete all virtual parameter treenodes
            foreach (int nTreeID in m_virtualParameterTreeNodeDict.Keys)
            {
                IBaseTreeNode treeNode = m_currentTreeTable.nodeDictionary[nTreeID];
                treeNode.parentTreeNode.childNodes.Remove(treeNode);
                m_currentTreeTable.nodeDictionary.Remove(nTreeID);
            }
            m_virtualParameterTreeNodeDict.Clear();

            //delete all virtual linked parameter treenodes
            foreach (int nTreeID in m_virtualLinkedParameterTreeNodeDict.Keys)
            {
                IBaseTreeNode treeNode = m_currentTreeTable.nodeDictionary[nTreeID];
                treeNode.parentTreeNode.childNodes.Remove(treeNode);
                m_currentTreeTable.nodeDictionary.Remove(nTreeID);
            }
            m_virtualLinkedParameterTreeNodeDict.Clear();

            //remove all virtual elements from the nodeList
            while (m_currentTreeTable.nodeList[m_currentTreeTable.nodeList.Count - 1] is CVirtualDirectoryTreeNode ||
                    m_currentTreeTable.nodeList[m_currentTreeTable.nodeList.Count - 1] is CVirtualLinkedParameterTreeNode ||
                    m_currentTreeTable.nodeList[m_currentTreeTable.nodeList.Count - 1] is CVirtualLinkedDirectoryTreeNode||
                    m_currentTreeTable.nodeList[m_currentTreeTable.nodeList.Count - 1] is CVirtualSeparatorTreeNode ||
                    m_currentTreeTable.nodeList[m_currentTreeTable.nodeList.Count - 1] is CVirtualParameterTreeNode)
            {
                // Takes nodes off the end of nodeList while the last one is of one of the five
                // types tested above. It stops at the first node from the end that is of any other
                // type. Create and add calls append to nodeList, so virtual nodes added after
                // loading sit at the end unless reorderVirtualTreeNodes has moved them.
                m_currentTreeTable.nodeList.RemoveAt(m_currentTreeTable.nodeList.Count - 1);
            }

            // Reseeds from the tables after the removals, so the next IDs again start one above
            // the highest remaining key.
            detectNextVirDirectoryID();
            detectNextVirSeparatorID();
            detectNextVirTreeNodeID();

            // Done after the counters are reset, so the view sees the tree without the virtual
            // nodes.
            rebuildTreeFlags();
        }

        /// <summary>
        /// Deletes a virtual linked or virtual parameter
        /// and wont handle reheriting virtual directory and separator into parents
        /// because the tree item type says that it is a parameter and declares that this function 
        /// is not responsible for that.
        /// </summary>
        /// <param name="a_virParameterTreeNode">IBaseTreeNode with TreeItemType Parameter</param>
        public void deleteOrRemoveVirtualParameter(IBaseTreeNode a_virParameterTreeNode)
        {
            // Deletes the node and any children through the shared recursion and collects every
            // removed node in a set. Then it takes them out of nodeList in one removeSet call and
            // rebuilds the flags once. The node must be a virtual or linked parameter node, or the
            // dispatcher's cast throws.
            HashSet<IBaseTreeNode> nodesToDelete = new HashSet<IBaseTreeNode>();
            deleteOrRemoveTreeNodeWithChilds(a_virParameterTreeNode, nodesToDelete);
            m_database.currentTreeTable.nodeList.removeSet(nodesToDelete);
            rebuildTreeFlags();
        }

        /// <summary>
        /// Delets a virtual linked or virtual parameter
        /// is not responsible for rebuilding the tree and cleanig references.
        /// For private use by deleteOrRemoveTreeNode
        /// </summary>
        /// <param name="a_virParameterTreeNode">IBaseTreeNode with TreeItemType Parameter</param>
        private void deleteOrRemoveVirtualParameterInternal(IBaseTreeNode a_virParameterTreeNode)
        {
            // Dispatches on the runtime type. Anything that is not a CVirtualParameterTreeNode is
            // cast to the linked type, so an ordinary parameter node throws InvalidCastException.
            if (a_virParameterTreeNode is CVirtualParameterTreeNode)
                deleteVirtualParameterInternal((CVirtualParameterTreeNode)a_virParameterTreeNode);
            else
                removeVirtualLinkedParameterInternal((CVirtualLinkedParameterTreeNode)a_virParameterTreeNode);
        }

        /// <summary>
        /// Common delete procedure for virtual parameters.
        /// </summary>
        /// <param name="a_VirtualParameterTreeNode">CVirtualParameterTreeNode containing a CVirtualValueParameter.</param>
        private void deleteVirtualParameterInternal(CVirtualParameterTreeNode a_VirtualParameterTreeNode)
        {
            m_virtualParameterTreeNodeDict.Remove(a_VirtualParameterTreeNode.id);
            m_database.currentTreeTable.nodeDictionary.Remove(a_VirtualParameterTreeNode.id);
            // Finds the parameter ID through the parameter object recorded at creation. A
            // parameter this manager did not create throws KeyNotFoundException.
            m_database.currentParameterTable.parameters.Remove(m_virtualValueParameterDict[(CVirtualValueParameter)a_VirtualParameterTreeNode.treeItemParameter]);
            // Detaches the node last. parentTreeNode must still be set at this point.
            a_VirtualParameterTreeNode.parentTreeNode.childNodes.Remove(a_VirtualParameterTreeNode);
        }

        private void removeVirtualLinkedParameterInternal(CVirtualLinkedParameterTreeNode a_virParameterTreeNode)
        {
            m_virtualLinkedParameterTreeNodeDict.Remove(a_virParameterTreeNode.id);
            m_database.currentTreeTable.nodeDictionary.Remove(a_virParameterTreeNode.id);
            // A linked parameter owns no parameter. The linked original node and its parameter
            // stay untouched.
            a_virParameterTreeNode.parentTreeNode.childNodes.Remove(a_virParameterTreeNode);
        }

        /// <summary>
        /// Delets a virtual linked or virtual directory. 
        /// and wont handle cleaning references and childnodes
        /// </summary>
        /// <param name="a_virDirectoryTreeNode">ITV4DirectoryTreeNode where a this linked or virtual directory should be deleted or removed.</param>
        private void deleteOrRemoveVirtualDirectoryInternal(ITV4DirectoryTreeNode a_virDirectoryTreeNode)
        {
            // Same dispatch as for parameters: only CVirtualDirectoryTreeNode is deleted as such,
            // and every other node is cast to the linked directory type.
            if (a_virDirectoryTreeNode is CVirtualDirectoryTreeNode)
                deleteVirtualDirectoryInternal((CVirtualDirectoryTreeNode)a_virDirectoryTreeNode);
            else
                removeVirtualLinkedDirectoryInternal((CVirtualLinkedDirectoryTreeNode)a_virDirectoryTreeNode);
        }

        /// <summary>
        /// Removes a virtual linked Directory. 
        /// to be delete it, use deleteVirtualDirectory instead
        /// </summary>
        private void removeVirtualLinkedDirectoryInternal(CVirtualLinkedDirectoryTreeNode a_VirtualLinkedDirectoryTreeNode)
        {
            // Removes the link node and the wrapper directory created for it, found by its
            // recorded ID. The original directory and its node stay in the tree. The entry in
            // m_virtualDirectoryDict is not removed here.
            m_virtualLinkedDirectoryTreeNodeDict.Remove(a_VirtualLinkedDirectoryTreeNode.id);
            m_database.currentTreeTable.nodeDictionary.Remove(a_VirtualLinkedDirectoryTreeNode.id);
            m_database.directoryTable.directories.Remove(m_virtualDirectoryDict[
                (CVirtualDirectory)a_VirtualLinkedDirectoryTreeNode.treeItemDirectory]);
            a_VirtualLinkedDirectoryTreeNode.parentTreeNode.childNodes.Remove(a_VirtualLinkedDirectoryTreeNode);
        }

        private void deleteVirtualDirectoryInternal(CVirtualDirectoryTreeNode a_VirtualDirectoryTreeNode)
        {
            // Removes the node from the manager and from nodeDictionary, and its directory from
            // directoryTable by the recorded directory ID. Children have already been removed by
            // the recursion before this runs.
            m_virtualDirectoryTreeNodeDict.Remove(a_VirtualDirectoryTreeNode.id);
            m_database.currentTreeTable.nodeDictionary.Remove(a_VirtualDirectoryTreeNode.id);
            m_database.directoryTable.directories.Remove(m_virtualDirectoryDict[
                (CVirtualDirectory)a_VirtualDirectoryTreeNode.treeItemDirectory]);
            a_VirtualDirectoryTreeNode.parentTreeNode.childNodes.Remove(a_VirtualDirectoryTreeNode);
        }

        /// <summary>
        /// Deletes or removes a virtual or virtual linked directory together with all its child nodes
        /// and rebuilds the tree flags afterwards.
        /// </summary>
        /// <param name="a_virDirectoryTreeNode">The virtual or virtual linked directory tree node that should be deleted or removed.</param>
        public void deleteOrRemoveVirtualDirectory(ITV4DirectoryTreeNode a_virDirectoryTreeNode)
        {
            // Same pattern as deleteOrRemoveVirtualParameter: the recursion removes children
            // first, nodeList is cleaned in one removeSet call, and the flags are rebuilt once.
            HashSet<IBaseTreeNode> nodesToDelete = new HashSet<IBaseTreeNode>();
            deleteOrRemoveTreeNodeWithChilds(a_virDirectoryTreeNode, nodesToDelete);
            m_database.currentTreeTable.nodeList.removeSet(nodesToDelete);
            rebuildTreeFlags();
        }

        /// <summary>
        /// Recursive method to Delete or Remove TreeNodes and their children nodes. this a vital part of the VirtualTreeManager
        /// It completelty handle tree item type setting parent child competabilities with their parents and cleanup references.
        /// It deletes or removes TreeNodes and their children nodes
        /// with all needed underlying treeItems parameters or directories or separators. Using it on linked nodes like
        /// linked Directories or linked parameters will only remove the linked treenode removing all child nodes and 
        /// deletes its underlying virtual object if its virtual.
        /// </summary>
        /// <param name="a_treeNode">TreeNode that should be deleted or removed also childnodes recursive, the treenode must have a valid tree item type.
        /// Implicitly linked and virtual tree nodes are deleted and explicitly linked tree nodes only removed from the tree</param>
        /// <param name="a_treenodesToDelete">A list of all Trenodes that will be removed from the tree, this method is a recusive
        /// method and this is the parameter needed used to keep track inside the recusion</param>
        private void deleteOrRemoveTreeNodeWithChilds(IBaseTreeNode a_treeNode, HashSet<IBaseTreeNode> a_treenodesToDelete)
        {
            // Each recursive call ends by removing its node from the parent's childNodes, so index
            // 0 always points at the next remaining child, and the loop ends when the list is
            // empty. A subtree of depth n nests n calls.
            while (a_treeNode.childNodes.Count > 0) 
            {
                deleteOrRemoveTreeNodeWithChilds(a_treeNode.childNodes[0], a_treenodesToDelete);
            }

            // A node of any other item type throws ArgumentException. By then its children have
            // already been removed.
            switch (a_treeNode.treeItemType)
            {
                case TTreeItemTypes.Directory:
                    deleteOrRemoveVirtualDirectoryInternal((ITV4DirectoryTreeNode)a_treeNode);
                    break;
                case TTreeItemTypes.Parameter:
                    deleteOrRemoveVirtualParameterInternal(a_treeNode);
                    break;
                case TTreeItemTypes.Separator:
                    deleteOrRemoveVirtualSeparatorInternal(a_treeNode);
                    break;
                default:
                    throw new System.ArgumentException();
            }
            // The node is added to the set only after it has been removed from the parent and the
            // tables. The caller then takes all collected nodes out of nodeList at once.
            a_treenodesToDelete.Add(a_treeNode);
        }

        /// <summary>
        /// Delete or Remove a sepearator treenode. Handles all underlying item types and
        /// its children madly.
        /// </summary>
        public void deleteOrRemoveVirtualSeparator(IBaseTreeNode a_virSepTreeNode)
        {
            // Unlike the directory and parameter variants, this does not recurse into childNodes.
            // It removes just this node from the tables and from nodeList, then rebuilds the
            // flags.
            deleteOrRemoveVirtualSeparatorInternal(a_virSepTreeNode);
            m_database.currentTreeTable.nodeList.Remove(a_virSepTreeNode);
            rebuildTreeFlags();

        }

        /// <summary>
        /// Delete or Remove a sepearator treenode. Handles all underlying item types and
        /// its children madly.
        /// </summary>
        private void deleteOrRemoveVirtualSeparatorInternal(IBaseTreeNode a_SepTreeNode)
        {
            // Dispatch as above: a node that is not a CVirtualSeparatorTreeNode is cast to
            // CVirtualLinkedSeparatorTreeNode.
            if (a_SepTreeNode is CVirtualSeparatorTreeNode)
                deleteVirtualSeparatorInternal((CVirtualSeparatorTreeNode)a_SepTreeNode);
            else
                removeVirtualLinkedSeparatorInternal((CVirtualLinkedSeparatorTreeNode)a_SepTreeNode);
        }

        /// <summary>
        /// Removes a virtual linked seperator. 
        /// to be delete it, use deleteVirtualSeparator instead
        /// </summary>
        /// <param name="a_VirtualLinkedSeparatorTreeNode">CVirtualSeparatorTreeNode with a CVirtualLinkedSeparator</param>
        private void removeVirtualLinkedSeparatorInternal(CVirtualLinkedSeparatorTreeNode a_VirtualLinkedSeparatorTreeNode)
        {
            // Removes the link node and the wrapper separator created for it. The original
            // separator node stays. The lookup relies on the wrapper having been recorded in
            // m_virtualSeparatorDict by addVirtualLinkedSeparator.
            m_virtualLinkedSeparatorTreeNodeDict.Remove(a_VirtualLinkedSeparatorTreeNode.id);
            m_database.currentTreeTable.nodeDictionary.Remove(a_VirtualLinkedSeparatorTreeNode.id);
            m_database.separatorTable.separators.Remove(m_virtualSeparatorDict[
                (CVirtualLinkedSeparator)a_VirtualLinkedSeparatorTreeNode.treeItemSeparator]);
            a_VirtualLinkedSeparatorTreeNode.parentTreeNode.childNodes.Remove(a_VirtualLinkedSeparatorTreeNode);
        }

        private void deleteVirtualSeparatorInternal(CVirtualSeparatorTreeNode a_VirtualSeparatorTreeNode)
        {
            // Removes the node, then its separator from separatorTable by the recorded ID, and
            // detaches it from its parent last.
            m_virtualSeparatorTreeNodeDict.Remove(a_VirtualSeparatorTreeNode.id);
            m_database.currentTreeTable.nodeDictionary.Remove(a_VirtualSeparatorTreeNode.id);
            m_database.separatorTable.separators.Remove(m_virtualSeparatorDict[
                (CVirtualSeparator)a_VirtualSeparatorTreeNode.treeItemSeparator]);
            a_VirtualSeparatorTreeNode.parentTreeNode.childNodes.Remove(a_VirtualSeparatorTreeNode);
        }

        /// <summary>
        /// Reorders a virtual TreeNodes BEFORE (e.g. before in the tree) a third TreeNode, the
        /// order makes sense when drag and dropping a to view in Editfunction.
        /// </summary>
        /// <param name="a_VirtualTreeNodes">The List of TreeNodes that should be insertet before [a_InsertAtVirtualTreeNode]</param>
        /// <param name="a_InsertAtVirtualTreeNode">The TreeNode where the a_VirtualTreeNodes should be inserted before</param>
        public void reorderVirtualTreeNodes(IList<IBaseTreeNode> a_VirtualTreeNodes, IBaseTreeNode a_InsertAtVirtualTreeNode)
        {
            // Moves each node in list order in front of the target, so the moved nodes keep their
            // input order. Example: nodeList [X, T]; moving A gives [X, A, T], then moving B gives
            // [X, A, B, T], because each insert lands at T's current index. With a null target
            // each node goes to the end, also in input order. Views are signalled, but
            // rebuildTreeFlags is not called.
            foreach (IBaseTreeNode virtualNodes in a_VirtualTreeNodes)
                reorderVirtualTreeNode(virtualNodes, a_InsertAtVirtualTreeNode);

            if (m_database.viewChangeManager != null)
                m_database.viewChangeManager.signalChangedDatabase();
        }

        private void reorderVirtualTreeNode(IBaseTreeNode a_nodeToMove, IBaseTreeNode a_InsertAtVirtualTreeNode)
        {
            // Moving a node in front of itself would leave it unchanged, so it returns early.
            if (a_nodeToMove == a_InsertAtVirtualTreeNode)
                return;

            // The node is removed first so that the target's index is taken in the list without
            // it. Inserting at that index then puts the node directly before the target.
            m_database.currentTreeTable.nodeList.Remove(a_nodeToMove);
            if (a_InsertAtVirtualTreeNode == null)
            {
                m_database.currentTreeTable.nodeList.Add(a_nodeToMove);
            }
            else
            {
                // The target must be in nodeList. IndexOf gives -1 otherwise, and Insert then
                // throws ArgumentOutOfRangeException.
                m_database.currentTreeTable.nodeList.Insert(m_database.currentTreeTable.nodeList.IndexOf(a_InsertAtVirtualTreeNode), a_nodeToMove);
            }

            if (a_InsertAtVirtualTreeNode != null)
            {
                // childNodes is reordered only when both nodes share a parent. Otherwise only the
                // nodeList position changes, and the node keeps its parent and its place among
                // that parent's children.
                if (a_nodeToMove.parentTreeNode == a_InsertAtVirtualTreeNode.parentTreeNode)
                {
                    a_nodeToMove.parentTreeNode.childNodes.Remove(a_nodeToMove);
                    // The index is taken after the removal, for the same reason as in nodeList.
                    int nInsertAtVInChilds = a_nodeToMove.parentTreeNode.childNodes.IndexOf(a_InsertAtVirtualTreeNode);
                    a_nodeToMove.parentTreeNode.childNodes.Insert(nInsertAtVInChilds, a_nodeToMove);
                }
            }
            else
            {
                // With no target the node moves to the end of its own parent's children, matching
                // the append to nodeList above.
                a_nodeToMove.parentTreeNode.childNodes.Remove(a_nodeToMove);
                a_nodeToMove.parentTreeNode.childNodes.Add(a_nodeToMove);
            }
        }

        //---------------------------------------------------------------------
        //Save Virtual Tree
        //---------------------------------------------------------------------
        /// <summary>
        /// Save the Virtual Tree to a CTurboDataSet using only the Tree "_TREE" of the given DirectoryType
        /// </summary>
        public void saveVirtualTreeToDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType)
        {
            // Builds the _TREE, language, info and parameter tables and adds them to a_dataset.
            // Every node reached from a root-level directory of a_dirType gets a _TREE row,
            // virtual or not. Rows of non-virtual nodes carry only their IDs, class name and full
            // name. Only virtual directories and separators get language rows, and only virtual
            // value parameters get _PARAMETER rows.
            CTurboDataTable treeTable = new CTurboDataTable("_TREE");
            treeTable.addColumn("ID");
            treeTable.addColumn("SortID");
            treeTable.addColumn("ParentID");
            treeTable.addColumn("LinkedID");
            treeTable.addColumn("LinkedType");
            treeTable.addColumn("FullNameD");

            CTurboDataTable directoryLanguageTable = new CTurboDataTable("_DIRECTORY_LANGUAGE");
            directoryLanguageTable.addColumn("ID");

            CTurboDataTable separatorLanguageTable = new CTurboDataTable("_SEPARATOR_LANGUAGE");
            separatorLanguageTable.addColumn("ID");

            CTurboDataTable treeInfoTable = new CTurboDataTable("_TREE_INFOTABLE");
            treeInfoTable.addColumn("ModuleKey");
            treeInfoTable.addColumn("ModuleVersion");
            // The info row holds the module key and the current version number.
            // loadVirtualTreeFromDataset accepts only an exact match of both.
            treeInfoTable.addRow(new string[] { m_database.moduleKey, m_database.versionTable.currentVersionNr.ToString() });

            CTurboDataTable valueParameterTable = new CTurboDataTable("_PARAMETER");
            valueParameterTable.addColumn("ID");
            valueParameterTable.addColumn("Name");
            valueParameterTable.addColumn("Class");
            valueParameterTable.addColumn("TreeItemFlags");
            valueParameterTable.addColumn("ShortName");
            valueParameterTable.addColumn("Comment");
            valueParameterTable.addColumn("Edit");
            valueParameterTable.addColumn("Unit");
            valueParameterTable.addColumn("Range");
            valueParameterTable.addColumn("Default");
            valueParameterTable.addColumn("commID");

            // nSortID is passed by ref through the recursion, so it counts the depth-first
            // visiting order across the whole walk. Example: root child D gets 0, its children a
            // and b get 1 and 2, and the next root child E gets 3.
            int nSortID = 0;
            // Only the root's direct children that are directories start a walk. Root-level
            // separators or parameters get no row.
            foreach (IBaseTreeNode treeNode in m_database.currentTreeTable.rootNode.childNodes)
                if (treeNode.treeItemType == TTreeItemTypes.Directory)
                    saveTreeNodeIncludingChildren(a_dirType, treeNode, treeTable, directoryLanguageTable, separatorLanguageTable, valueParameterTable, ref nSortID);

            // Sorts by the column at index 1, SortID. The two language tables are sorted by column
            // 0, their ID.
            treeTable.sort(1); //sort by SortID
            directoryLanguageTable.sort(0);
            separatorLanguageTable.sort(0);

            a_dataset.addTable(treeTable);
            a_dataset.addTable(directoryLanguageTable);
            a_dataset.addTable(separatorLanguageTable);
            a_dataset.addTable(treeInfoTable);
            // The _PARAMETER table is added only when at least one virtual value parameter was
            // written.
            if (valueParameterTable.rowCount > 0)
                a_dataset.addTable(valueParameterTable);
        }

        /// <summary>
        /// A directory whose type differs from a_dirType is skipped together with its whole
        /// subtree. Separators and parameters are not checked themselves and follow their parent
        /// directory.
        /// </summary>
        private void saveTreeNodeIncludingChildren(IDirectoryType a_dirType, IBaseTreeNode a_baseTreeNode, CTurboDataTable a_treeTable,
            CTurboDataTable a_directoryLanguageTable, CTurboDataTable a_separatorLanguageTable, CTurboDataTable a_parameterTable, ref int a_nSortID)
        {
            if (a_baseTreeNode.treeItemType == TTreeItemTypes.Directory && ((ITV4DirectoryTreeNode)a_baseTreeNode).directoryType != a_dirType) 
                return;
            
            // The parent's row comes before its children's rows. When loading in SortID order, a
            // child therefore finds its parent already created or mapped.
            saveTreeNode(a_baseTreeNode, a_treeTable, a_directoryLanguageTable, a_separatorLanguageTable, a_parameterTable,
                ref a_nSortID);
            foreach (IBaseTreeNode childNode in a_baseTreeNode.childNodes)
                saveTreeNodeIncludingChildren(a_dirType, childNode, a_treeTable, a_directoryLanguageTable, a_separatorLanguageTable, a_parameterTable,
                    ref a_nSortID);
        }

        /// <summary>
        /// Writes one _TREE row: ID, SortID, ParentID, LinkedID, LinkedType (the runtime class
        /// name) and FullNameD. LinkedID depends on which manager dictionary holds the node ID. For
        /// linked nodes it is the original node's ID. For virtual parameters, directories and
        /// separators it is the item's own parameter, directory or separator ID. For nodes in none
        /// of the dictionaries it stays null.
        /// </summary>
        private void saveTreeNode(IBaseTreeNode a_baseTreeNode, CTurboDataTable a_treeTable,
            CTurboDataTable a_directoryLanguageTable, CTurboDataTable a_separatorLanguageTable, CTurboDataTable a_parameterTable, ref int a_nSortID)
        {
            string[] rowValues = new string[6];
            rowValues[0] = a_baseTreeNode.id.ToString();
            rowValues[1] = a_nSortID.ToString();
            // parentTreeNode must be set. The walk starts below the root, so every saved node has
            // a parent.
            rowValues[2] = a_baseTreeNode.parentTreeNode.id.ToString();

            if (m_virtualLinkedParameterTreeNodeDict.ContainsKey(a_baseTreeNode.id))
                rowValues[3] = ((CVirtualLinkedParameterTreeNode)a_baseTreeNode).linkedTreeNode.id.ToString();
            else if (m_virtualParameterTreeNodeDict.ContainsKey(a_baseTreeNode.id))
            {
                CVirtualValueParameter valParameter = (CVirtualValueParameter)a_baseTreeNode.treeItemParameter;
                // A value parameter's LinkedID is its parameter ID. The same ID is the key of its
                // _PARAMETER row, which loadVirtualParameterTreeNode looks up.
                rowValues[3] = m_virtualValueParameterDict[valParameter].ToString();
                saveParameter(a_parameterTable, (CVirtualParameterTreeNode)a_baseTreeNode);
            }
            else if (m_virtualLinkedDirectoryTreeNodeDict.ContainsKey(a_baseTreeNode.id))
            {
                rowValues[3] = ((CVirtualLinkedDirectoryTreeNode)a_baseTreeNode).linkedTreeNode.id.ToString();
                CVirtualDirectory vDir = (CVirtualDirectory)a_baseTreeNode.treeItemDirectory;
                // The language row of a linked directory uses the original node's ID, which is the
                // same LinkedID that loadLanguageDict searches for. saveLanguageDict fills the
                // last row in the table, so addRow must come directly before it.
                a_directoryLanguageTable.addRow(new string[] { rowValues[3] });
                saveLanguageDict(a_directoryLanguageTable, vDir.languageDict);
            }
            else if (m_virtualDirectoryTreeNodeDict.ContainsKey(a_baseTreeNode.id))
            {
                CVirtualDirectory vDir = (CVirtualDirectory)a_baseTreeNode.treeItemDirectory;
                rowValues[3] = m_virtualDirectoryDict[vDir].ToString();
                // A plain virtual directory's language row uses its directory ID, the same value
                // as its LinkedID.
                a_directoryLanguageTable.addRow(new string[] { m_virtualDirectoryDict[vDir].ToString() });
                saveLanguageDict(a_directoryLanguageTable, vDir.languageDict);
            }
            else if (m_virtualLinkedSeparatorTreeNodeDict.ContainsKey(a_baseTreeNode.id))
            {
                // The language texts come from the wrapper separator. The row is keyed by the
                // original separator node's ID.
                CVirtualSeparator vSep = (CVirtualSeparator)a_baseTreeNode.treeItemSeparator;
                rowValues[3] = ((CVirtualLinkedSeparatorTreeNode)a_baseTreeNode).linkedTreeNode.id.ToString();
                a_separatorLanguageTable.addRow(new string[] { rowValues[3] });
                saveLanguageDict(a_separatorLanguageTable, vSep.languageDict);

            }
            else if (m_virtualSeparatorTreeNodeDict.ContainsKey(a_baseTreeNode.id))
            {
                CVirtualSeparator vSep = (CVirtualSeparator)a_baseTreeNode.treeItemSeparator;
                // A plain virtual separator's LinkedID and language row ID are both its separator
                // ID.
                rowValues[3] = m_virtualSeparatorDict[vSep].ToString();
                a_separatorLanguageTable.addRow(new string[] { m_virtualSeparatorDict[vSep].ToString() });
                saveLanguageDict(a_separatorLanguageTable, vSep.languageDict);
            }

            // The load switch matches these class names as strings, for example
            // "CVirtualSeparatorTreeNode". Renaming one of the six virtual node classes stops
            // saved rows of that class from loading. Rows of other classes match no case on load.
            rowValues[4] = a_baseTreeNode.GetType().Name;
            // Every saved node must implement ITV4TreeNode, or the cast throws.
            rowValues[5] = ((ITV4TreeNode)a_baseTreeNode).fullName;

            a_treeTable.addRow(rowValues);
            a_nSortID++;
        }

        /// <summary>
        /// Writes one _PARAMETER row of eleven values in the column order set in
        /// saveVirtualTreeToDataset. Class is always "Value", which is the only class
        /// loadVirtualParameterTreeNode accepts. Range must read back as exactly two numbers
        /// separated by "..", for example "0..100". Edit stores formatConversion, which loading
        /// passes back in as a_strEdit.
        /// </summary>
        private void saveParameter(CTurboDataTable a_parameterTable, CVirtualParameterTreeNode a_parameterTreeNode)
        {
            CVirtualValueParameter valParameter = a_parameterTreeNode.treeItemParameter as CVirtualValueParameter;
            string[] rowValues = new string[11];
            rowValues[0] = valParameter.id.ToString();
            rowValues[1] = valParameter.name;
            rowValues[2] = "Value";
            rowValues[3] = a_parameterTreeNode.treeItemFlags.ToString();
            rowValues[4] = valParameter.shortName;
            rowValues[5] = valParameter.comment;
            rowValues[6] = valParameter.formatConversion;
            rowValues[7] = valParameter.unit;
            rowValues[8] = valParameter.rangeString;
            rowValues[9] = valParameter.defaultValue;
            rowValues[10] = valParameter.communicationItem;

            a_parameterTable.addRow(rowValues);
        }

        /// <summary>
        /// Writes each language text into the row the caller has just added. A column is added for
        /// any language key the table does not have yet, so the table gains one column per key
        /// found in any dictionary.
        /// </summary>
        private void saveLanguageDict(CTurboDataTable a_Table, Dictionary<string, string> a_langDict)
        {
            // rowCount - 1 is the row the caller added right before this call.
            int rowIndex = a_Table.rowCount - 1;

            foreach (KeyValuePair<string, string> langPair in a_langDict)
            {
                if (!a_Table.containsColumn(langPair.Key))
                    a_Table.addColumn(langPair.Key);
                a_Table.setItem(langPair.Key, rowIndex, langPair.Value);
            }
        }
        //---------------------------------------------------------------------
        //Load Virtual Tree
        //---------------------------------------------------------------------
        /// <summary>
        /// Load the virtual Tree from a given dataset and replace the current tree with it.
        /// </summary>
        public void loadVirtualTreeFromDataset(CTurboDataSet a_dataset, IDirectoryType a_directoryType)
        {
            //hashtable contins a map from all inher loaded ids to the stored ids in the turbo dataset. So the relation betweeen
            // parentIDs and childIDs are not lost
            Dictionary<int, int> resultTreeNodeDict = new Dictionary<int, int>();

            //load all tables in the turbodataset
            CTurboDataTable treeTable = a_dataset.getTable("_TREE");
            // Together with _TREE these are the tables saveVirtualTreeToDataset writes. The load
            // adds to whatever the tables already hold and does not call clearAll itself.
            CTurboDataTable directoryLanguageTable = a_dataset.getTable("_DIRECTORY_LANGUAGE");
            CTurboDataTable separatorLanguageTable = a_dataset.getTable("_SEPARATOR_LANGUAGE");
            CTurboDataTable treeInfoTable = a_dataset.getTable("_TREE_INFOTABLE");
            CTurboDataTable valueParameterTable = a_dataset.getTable("_PARAMETER");

            // The tree table and both language tables must exist, or FormatException is thrown.
            if (treeTable == null)
                throw new System.FormatException("Invalid file format.");
            if (directoryLanguageTable == null)
                throw new System.FormatException("Invalid file format.");
            if (separatorLanguageTable == null)
                throw new System.FormatException("Invalid file format.");

            // An empty tree table ends the load before the info table is checked and without
            // rebuilding the flags.
            if (treeTable.rowCount == 0)
                return;

            // FullNameD is written on save but is not required or read here.
            if (!treeTable.containsColumn("ID"))
                throw new System.FormatException("Invalid file format.");
            if (!treeTable.containsColumn("SortID"))
		        throw new System.FormatException("Invalid file format.");
            if (!treeTable.containsColumn("ParentID"))
                throw new System.FormatException("Invalid file format.");
            if (!treeTable.containsColumn("LinkedID"))
                throw new System.FormatException("Invalid file format.");
            if (!treeTable.containsColumn("LinkedType"))
                throw new System.FormatException("Invalid file format.");


            if (!treeInfoTable.containsColumn("ModuleKey"))
                throw new System.FormatException("Invalid file format.");
            if (!treeInfoTable.containsColumn("ModuleVersion"))
                throw new System.FormatException("Invalid file format.");

            // Only row 0 of the info table is read below.
            if (treeInfoTable.rowCount == 0)
                throw new System.FormatException("Invalid file format.");

            //check if Moduletype is still the same
            string strModuleKey = treeInfoTable.getItem("ModuleKey", 0);
            // A tree saved for another module is rejected with a localized message. If the stored
            // key is known, the message names that module. Otherwise it shows the raw key.
            if (strModuleKey != m_database.moduleKey)
            {
                string strFullModuleKey = CTV4ApplicationControlManager.getFullModuleKey(strModuleKey);

                if (strFullModuleKey != null)
                {
                    CVersionXMLParser otherVersionParser = new CVersionXMLParser(strFullModuleKey, CTV4LanguageManager.languageManager.currentLanguage);
                    throw new System.Exception(CTV4LanguageManager.languageManager.getString("strWrongModuleKeyForTree").Replace("$OTHER_MODULE_NAME$", otherVersionParser.translatedModuleName));
                }
                else
                    throw new System.Exception(CTV4LanguageManager.languageManager.getString("strUnknownModuleKeyForTree").Replace("$DATASET_MODULE_KEY$", strModuleKey));
            }

            //check if the version is still compatible
            string strModuleVersionNr = treeInfoTable.getItem("ModuleVersion", 0);
            // The stored version is compared as a string with the current version number. Any
            // difference throws: int.Parse throws FormatException on a non-number, an unknown
            // version gets its own message, and known versions are reported as compatible or
            // incompatible. Only an exact version match goes on to load.
            if (strModuleVersionNr != m_database.versionTable.currentVersionNr.ToString())
            {
                int nVersionIndex = m_database.versionTable.getVersionIndexForVersionNr(int.Parse(strModuleVersionNr));
                if (nVersionIndex < 0)
                    throw new System.Exception(CTV4LanguageManager.languageManager.getString("strUnknownVersionOfTree").Replace("$DATASET_MODULE_VERSION$", strModuleVersionNr));

                string strVersionName = m_database.versionTable.getVersionName(nVersionIndex);
                if (m_database.versionTable.isVersionCompatible(nVersionIndex, false))
                    throw new System.Exception(CTV4LanguageManager.languageManager.getString("strTreeInCompatibleVersion").Replace("$DATASET_VERSION_NAME$", strVersionName));
                else
                    throw new System.Exception(CTV4LanguageManager.languageManager.getString("strTreeInIncompatibleVersion").Replace("$DATASET_VERSION_NAME$", strVersionName));
            }

            // Rows are sorted by SortID, the pre-order from saving, so a parent row always comes
            // before its children.
            treeTable.sort("SortID");
            for (int i = 0; i < treeTable.rowCount; ++i)
            {
                IBaseTreeNode newVirTreeNode = null;
                IBaseTreeNode parentTreeNode = null;

                //get the orig id of the loaded parent, the current id am from resultTreeNodeDict if this treenode was created inside this method
                //or from the stored Tree in Database if this was not deleted inside register method before.
                int nParentID = int.Parse(treeTable.getItem("ParentID", i));
                // A saved parent ID is first looked up among nodes created by this load, because
                // those got new IDs. Only then is it taken as an existing node ID. Example: a
                // virtual directory saved as 57 is recreated as 120, and a child row with ParentID
                // 57 attaches to 120. Checking the map first matters when 57 is also an unrelated
                // existing node ID.
                if (resultTreeNodeDict.ContainsKey(nParentID))
                    parentTreeNode = m_database.currentTreeTable.nodeDictionary[resultTreeNodeDict[nParentID]];
                else if (m_database.currentTreeTable.nodeDictionary.ContainsKey(nParentID))
                    parentTreeNode = m_database.currentTreeTable.nodeDictionary[nParentID];
                else
                    continue; //could happen if order in tree is wrong

                int nLinkedID;
                // A missing or non-numeric LinkedID leaves nLinkedID at 0. This is the case for
                // rows of non-virtual nodes, whose type matches no case below.
                int.TryParse(treeTable.getItem("LinkedID", i), out nLinkedID);
                string strLinkedType = treeTable.getItem("LinkedType", i);

                // Unknown class names match no case. newVirTreeNode stays null and the row is not
                // mapped.
                switch (strLinkedType)
                {
                    case "CVirtualDirectoryTreeNode":
                        // The parent is passed with as, so a parent that is not a directory node
                        // arrives as null and the loader returns null.
                        newVirTreeNode = loadVirtualDirectoryTreeNode(nLinkedID, directoryLanguageTable, parentTreeNode as ITV4DirectoryTreeNode, a_directoryType);
                        break;
                    case "CVirtualParameterTreeNode":
                        newVirTreeNode = loadVirtualParameterTreeNode(nLinkedID, valueParameterTable, parentTreeNode);
                        break;
                    case "CVirtualLinkedDirectoryTreeNode":
                        newVirTreeNode = loadVirtualLinkedDirectoryTreeNode(nLinkedID, directoryLanguageTable, parentTreeNode as ITV4DirectoryTreeNode, a_directoryType);
                        break;
                    case "CVirtualLinkedParameterTreeNode":
                        newVirTreeNode = loadVirtualLinkedParameterTreeNode(nLinkedID, parentTreeNode);
                        break;
                    case "CVirtualSeparatorTreeNode":
                        newVirTreeNode = loadVirtualSeparator(nLinkedID, separatorLanguageTable, parentTreeNode as ITV4DirectoryTreeNode);
                        break;
                    case "CVirtualLinkedSeparatorTreeNode":
                        newVirTreeNode = loadVirtualLinkedSeparator(nLinkedID, separatorLanguageTable, parentTreeNode as ITV4DirectoryTreeNode);
                        break;
                }

                if (newVirTreeNode != null)
                    resultTreeNodeDict.Add(int.Parse(treeTable.getItem("ID", i)), newVirTreeNode.id);
            }
            // Flags are rebuilt once for the whole load instead of once per node.
            rebuildTreeFlags();
        }

        /// <summary>
        /// Rebuilds a value parameter from the _PARAMETER row whose ID equals LinkedID. It returns
        /// null for a missing parent or row, a Class other than "Value", a Range that does not
        /// split into exactly two parts, or a min, max or default that does not parse. The saved ID
        /// is passed as the desired parameter ID. Enum.Parse throws if the stored flags text is not
        /// a TTreeItemFlags value.
        /// </summary>
        private IBaseTreeNode loadVirtualParameterTreeNode(int a_nLinkedID, 
            CTurboDataTable a_parameterTable, IBaseTreeNode a_parentTreeNode)
        {
            if (a_parentTreeNode == null)
                return null;

            int nRow = a_parameterTable.findRowIndex("ID", a_nLinkedID.ToString());
            if (nRow < 0)
                return null;

            if (a_parameterTable.getItem("Class", nRow) != "Value")
                return null;

            // Splits on "..". Example: "0..100" gives ["0", "100"] and is accepted, while
            // "1..2..3" gives three parts and is rejected.
            string[] rangeStr = a_parameterTable.getItem("Range", nRow).Split(new string[] { ".." }, System.StringSplitOptions.None);
            if (rangeStr.Length != 2)
                return null;

            double fMin;
            if (!CMathHelper.tryParseDouble(rangeStr[0], out fMin))
                return null;

            double fMax;
            if (!CMathHelper.tryParseDouble(rangeStr[1], out fMax))
                return null;

            double fDef;
            if (!CMathHelper.tryParseDouble(a_parameterTable.getItem("Default", nRow), out fDef))
                return null;

            return createVirtualValueParameter(a_parameterTable.getItem("Name", nRow),
                a_parentTreeNode,
                (TTreeItemFlags)System.Enum.Parse(typeof(TTreeItemFlags), a_parameterTable.getItem("TreeItemFlags", nRow)),
                a_parameterTable.getItem("ShortName", nRow),
                a_parameterTable.getItem("Comment", nRow),
                a_parameterTable.getItem("Edit", nRow),
                a_parameterTable.getItem("Unit", nRow),
                fMin, fMax, fDef, a_nLinkedID, a_parameterTable.getItem("commID", nRow));
        }
        
        /// <summary>
        /// Recreates a link to a separator. LinkedID must be an existing node whose item type is
        /// Separator. addVirtualLinkedSeparator then casts that node to CTV4SeparatorTreeNode. The
        /// language row is found by that same node ID, matching how saveTreeNode keyed it.
        /// </summary>
        private IBaseTreeNode loadVirtualLinkedSeparator(int a_nLinkedID,
            CTurboDataTable a_separatorLanguageTable, ITV4DirectoryTreeNode a_parentDirTreeNode)
        {
            if (a_parentDirTreeNode == null)
                return null;

            if (!m_database.currentTreeTable.nodeDictionary.ContainsKey(a_nLinkedID))
                return null;

            IBaseTreeNode linkedTreeNode = m_database.currentTreeTable.nodeDictionary[a_nLinkedID];
			if (linkedTreeNode.treeItemType != TTreeItemTypes.Separator)
				return null;

			// The link is created and attached first, and its wrapper separator then receives the
			// stored language texts.
			CVirtualLinkedSeparatorTreeNode linkedSeperatorTreeNode =addVirtualLinkedSeparator(a_parentDirTreeNode, linkedTreeNode);
            CVirtualLinkedSeparator a_LinkedSeparator = (CVirtualLinkedSeparator)linkedSeperatorTreeNode.treeItemSeparator;

            loadLanguageDict(a_separatorLanguageTable, a_nLinkedID, a_LinkedSeparator.languageDict);
            return linkedSeperatorTreeNode;
        }

        /// <summary>
        /// Creates a new separator with an empty name. Its texts come from the language row keyed
        /// by the saved separator ID. It gets a fresh separator ID, not the saved one.
        /// </summary>
        private IBaseTreeNode loadVirtualSeparator(int a_nLinkedID, 
            CTurboDataTable a_separatorLanguageTable, ITV4DirectoryTreeNode a_parentDirTreeNode)
        {
            if (a_parentDirTreeNode == null)
                return null;

            CVirtualSeparatorTreeNode sortedSep = createVirtualSeparator("", a_parentDirTreeNode);
            CVirtualSeparator separator = (CVirtualSeparator)sortedSep.treeItemSeparator;

            loadLanguageDict(a_separatorLanguageTable, a_nLinkedID, separator.languageDict);
            return sortedSep;
        }

        /// <summary>
        /// Recreates a parameter link only if LinkedID names an existing CTV4ParameterTreeNode.
        /// Linked parameters carry no language data.
        /// </summary>
        private IBaseTreeNode loadVirtualLinkedParameterTreeNode(int a_nLinkedID, 
            IBaseTreeNode a_parentTreeNode)
        {
            if (a_parentTreeNode == null)
                return null;

            if (!m_database.currentTreeTable.nodeDictionary.ContainsKey(a_nLinkedID))
                return null;

            CTV4ParameterTreeNode linkedParameterTreeNode = m_database.currentTreeTable.nodeDictionary[a_nLinkedID] as CTV4ParameterTreeNode;
            if (linkedParameterTreeNode == null)
                return null;

            return addVirtualLinkedParameter(a_parentTreeNode, linkedParameterTreeNode);
        }

        /// <summary>
        /// Creates a new directory with an empty name under a_directoryType and fills its texts
        /// from the language row keyed by the saved directory ID. The new directory gets a fresh ID
        /// from the counter.
        /// </summary>
        private IBaseTreeNode loadVirtualDirectoryTreeNode(int a_nLinkedID,
            CTurboDataTable a_directoryLanguageTable, ITV4DirectoryTreeNode a_parentDirTreeNode, IDirectoryType a_directoryType)
        {
            if (a_parentDirTreeNode == null)
                return null;

            CVirtualDirectoryTreeNode dirTreeNode = createVirtualDirectory("", a_parentDirTreeNode, a_directoryType);
            CVirtualDirectory directory = (CVirtualDirectory)dirTreeNode.treeItemDirectory;

            loadLanguageDict(a_directoryLanguageTable, a_nLinkedID, directory.languageDict);
            return dirTreeNode;
        }

        /// <summary>
        /// Recreates a directory link only if LinkedID names an existing node that implements
        /// ITV4DirectoryTreeNode. Its wrapper's texts come from the language row keyed by that node
        /// ID.
        /// </summary>
        private IBaseTreeNode loadVirtualLinkedDirectoryTreeNode(int a_nLinkedID, 
            CTurboDataTable a_directoryLanguageTable, ITV4DirectoryTreeNode a_parentDirTreeNode, IDirectoryType a_directoryType)
        {
            if (a_parentDirTreeNode == null)
                return null;

            if (!m_database.currentTreeTable.nodeDictionary.ContainsKey(a_nLinkedID))
                return null;

            ITV4DirectoryTreeNode linkedDirTreeNode = m_database.currentTreeTable.nodeDictionary[a_nLinkedID] as ITV4DirectoryTreeNode;
            if (linkedDirTreeNode == null)
                return null;

            // addVirtualLinkedDirectory casts the original's directory item to CTV4Directory, so a
            // linked node holding another directory type throws there.
            CVirtualLinkedDirectoryTreeNode linkedDirectoryTreeNode = addVirtualLinkedDirectory(a_parentDirTreeNode, linkedDirTreeNode, a_directoryType);
            CVirtualLinkedDirectory linkedDirectory = (CVirtualLinkedDirectory)(linkedDirectoryTreeNode).treeItemDirectory;

            loadLanguageDict(a_directoryLanguageTable, a_nLinkedID, linkedDirectory.languageDict);
            return linkedDirectoryTreeNode;
        }

        /// <summary>
        /// Overwrites a_langDict from the row whose ID equals a_nLinkedID. Without such a row the
        /// dictionary stays unchanged. Otherwise the text for the database language is removed and
        /// each non-empty cell is copied in. Example: with {de:"Alt", en:"Old"}, database language
        /// en, and a row with de="Neu" and en empty, the result is {de:"Neu"}.
        /// </summary>
        private void loadLanguageDict(CTurboDataTable a_Table, int a_nLinkedID, 
            Dictionary<string, string> a_langDict)
        {
            int rowIndex = a_Table.findRowIndex("ID", a_nLinkedID.ToString());
            if (rowIndex < 0)
                return;

            // remove the text of the current language first, then fill with all non empty texts stored in the file
            if (a_langDict.ContainsKey(m_database.language))
                a_langDict.Remove(m_database.language);

            // Every column except ID is treated as a language key, matching the columns
            // saveLanguageDict adds.
            foreach (string columnName in a_Table.columns)
            {
                if (columnName == "ID")
                    continue;

                // Empty cells are skipped. Such a cell can come from a language that only other
                // rows in the table had.
                if (string.IsNullOrEmpty(a_Table.getItem(columnName,rowIndex)))
                    continue;

                a_langDict[columnName] = a_Table.getItem(columnName, rowIndex);
            }
        }
        #endregion
    }
}
