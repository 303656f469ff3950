/*
 * Represents one node of a tree table: it stores the node's own columns, and its position through
 * nextID/parentID and through the childNodes/parentNode object links. It resolves its itemID
 * against the database table picked by source, for display text or for the linked object. It also
 * answers visibility and inclusion questions per version and per tree column. The constructors
 * reach the owning database through the chain of three parents. childNodes and parentNode are
 * never filled here and must be wired up by the loader before the tree-walking methods give
 * anything beyond this node.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{
    public class CTreeNode : CTroDBObject
    {
        #region constructors, destructor

        /// <summary>
        /// Builds a blank node. Each permission starts as INT_RANGE with a fresh CIntRange, and
        /// Help, DeviceHelp and locked are created against the database three parents up.
        /// </summary>
        public CTreeNode(CTreeTable a_parent)
            : base()
        {
            this.parent = a_parent;
            this.Help = new CLinkedString(a_parent.parent.parent, lstring.Source.TreeHelp);
            this.DeviceHelp = new CLinkedString(a_parent.parent.parent, lstring.Source.TreeDeviceHelp);
            visible = new CTreeNodePermission(a_parent.parent.parent);
            edit = new CTreeNodePermission(a_parent.parent.parent);
            write = new CTreeNodePermission(a_parent.parent.parent);
            read = new CTreeNodePermission(a_parent.parent.parent);
            locked = new CIntRange(a_parent.parent.parent);
            

        }
        /// <summary>
        /// Builds a copy that belongs to a_parent, which may differ from the source's table.
        /// copyFrom does not copy childNodes or parentNode, so the copy starts with an empty child
        /// collection and no parent node.
        /// </summary>
        public CTreeNode(CTreeTable a_parent, CTreeNode a_TreeNodeToCopy)
        {
            this.parent = a_parent;
            locked = new CIntRange(a_parent.parent.parent);
            this.copyFrom(a_TreeNodeToCopy);
        }

        /// <summary>
        /// Takes over every column of the source but keeps this node's own parent, childNodes and
        /// parentNode. Permissions, range and help strings are rebuilt through their copy
        /// constructors. The three lists are new List instances, so adding to or removing from them
        /// does not affect the source.
        /// </summary>
        public void copyFrom(CTreeNode a_TreeNodeToCopy)
        {
            this.id = a_TreeNodeToCopy.id;
            this.source = a_TreeNodeToCopy.source;
            this.itemID = a_TreeNodeToCopy.itemID;
            this.visible = new CTreeNodePermission(a_TreeNodeToCopy.visible);
            this.locked = new CIntRange(a_TreeNodeToCopy.locked);
            this.edit = new CTreeNodePermission(a_TreeNodeToCopy.edit);
            this.write = new CTreeNodePermission(a_TreeNodeToCopy.write);
            this.read = new CTreeNodePermission(a_TreeNodeToCopy.read);
            this.Help = new CLinkedString(a_TreeNodeToCopy.Help);
            this.DeviceHelp = new CLinkedString(a_TreeNodeToCopy.DeviceHelp);
            this.parentID = a_TreeNodeToCopy.parentID;
            this.nextID = a_TreeNodeToCopy.nextID;
            this.m_nOldSortID = a_TreeNodeToCopy.m_nOldSortID;
            this.otherColumns = new List<string>(a_TreeNodeToCopy.otherColumns);
            this.includeColumns = new List<bool>(a_TreeNodeToCopy.includeColumns);
            this.versionIncludeColumns = new List<bool>(a_TreeNodeToCopy.versionIncludeColumns);
            this.addressValue = a_TreeNodeToCopy.addressValue;
        }

        #endregion

        #region enums

        /// <summary>
        /// Names which table itemID points into. NDEF (-1) is the initial value; getSource and
        /// getComment throw on it, and getLinkedObject returns null for it.
        /// </summary>
        public enum SOURCE
        {
            NDEF = -1,
            _DIRECTORY = 0,
            _SEPARATOR = 1,
            _PARAMETER = 2,
            _DEV_TREE = 3,
        }

        #endregion

        #region Properties

        /// <summary>
        /// The same three-step parent chain the constructors use: tree table, then its owner, then
        /// the database.
        /// </summary>
        public override CTroDatabase database
        {
            get
            {
                return this.parent.parent.parent;
            }
        }

        public CTreeTable parent { get; set; }

        public int id { get; set; } = -1;

        #region Old 

        /// <summary>
        /// Only used as the sort key when CTreeNodeCollection.sort is called with a_bUseOldSortID.
        /// </summary>
        internal int oldSortID
        {
            get
            {
                return this.m_nOldSortID;
            }
            set
            {
                this.m_nOldSortID = value;
            }
        }
        private int m_nOldSortID = -1;


        #endregion

        /// <summary>
        /// Id of the next sibling in the linked order that CTreeNodeCollection.sort follows; -1
        /// ends the chain.
        /// </summary>
        public int nextID { get; set; } = -1;

        public int parentID { get; set; } = -1;

        public CTreeNode.SOURCE source { get; set; } = CTreeNode.SOURCE.NDEF;

        public CTreeNodePermission visible { get; set; }

        public CIntRange locked { get; set; }

        public CTreeNodePermission edit { get; set; }

        public CTreeNodePermission write { get; set; }

        public CTreeNodePermission read { get; set; }

        /// <summary>
        /// Key into the table chosen by source: _DIRECTORY, _SEPARATOR, _DEV_TREE, or a version's
        /// PARAMETER table.
        /// </summary>
        public int itemID { get; set; } = -1;

        public CLinkedString Help { get; set; }

        public CLinkedString DeviceHelp { get; set; }

        public CTreeNodeCollection childNodes { get; set; } = new CTreeNodeCollection();

        public CTreeNode parentNode { get; set; }

        public List<string> otherColumns { get; private set; } = new List<string>();

        /// <summary>
        /// Parallel to parent.includeColumnNames, and read by index in isIncludedIn.
        /// </summary>
        public List<bool> includeColumns { get; private set; } = new List<bool>();

        /// <summary>
        /// Parallel to parent.versionIncludeIDs, and read by index in isIncludedInVersion.
        /// </summary>
        public List<bool> versionIncludeColumns { get; private set; } = new List<bool>();

        public string addressValue { get; set; } = "";

        #endregion

        #region Methods

        /// <summary>
        /// Inverse of getSource. A null or unknown token skips every case and reaches the throw, so
        /// source is left unchanged on failure.
        /// </summary>
        public void setSource(string a_strToken)
        {
            if (a_strToken != null)
                switch (a_strToken)
                {
                    case "_DIRECTORY":
                        this.source = CTreeNode.SOURCE._DIRECTORY;
                        return;
                    case "_SEPARATOR":
                        this.source = CTreeNode.SOURCE._SEPARATOR;
                        return;
                    case "_PARAMETER":
                        this.source = CTreeNode.SOURCE._PARAMETER;
                        return;
                    case "_DEV_TREE":
                        this.source = CTreeNode.SOURCE._DEV_TREE;
                        return;
                }
            // The message text says the value in the column is an unknown reference type.
            throw new Exception("Spalte From Table, Wert:" + a_strToken + " ist unbekannter Verweistyp!");
        }

        /// <summary>
        /// NDEF, or any value outside the four named sources, throws instead of producing a token.
        /// </summary>
        public string getSource()
        {
            string strSourceToken;
            switch (this.source)
            {
                case CTreeNode.SOURCE._DIRECTORY:
                    strSourceToken = "_DIRECTORY";
                    break;
                case CTreeNode.SOURCE._SEPARATOR:
                    strSourceToken = "_SEPARATOR";
                    break;
                case CTreeNode.SOURCE._PARAMETER:
                    strSourceToken = "_PARAMETER";
                    break;
                case CTreeNode.SOURCE._DEV_TREE:
                    strSourceToken = "_DEV_TREE";
                    break;
                default:
                    throw new Exception("Unbekannte Source in TreeNode");
            }
            return strSourceToken;
        }

        /// <summary>
        /// Climbs parentNode up to the root and prepends each ancestor's comment. Example: root
        /// "A", child "B", this node "C" gives "A/B/C". When the part collected so far is still
        /// empty, the next ancestor's text replaces it without a slash.
        /// </summary>
        public string getPathComment()
        {
            CTreeNode oActualNode = this;
            string strPath = "";
            while (oActualNode != null)
            {
                if (strPath != "")
                {
                    strPath = oActualNode.getComment() + "/" + strPath;
                }
                else
                {
                    strPath = oActualNode.getComment();
                }
                oActualNode = oActualNode.parentNode;
            }
            return strPath;
        }

        /// <summary>
        /// A reference that cannot be resolved becomes a German error text in the result and does
        /// not throw. Only NDEF and unknown sources throw.
        /// </summary>
        public string getComment()
        {
            string strDescription = "";
            switch (this.source)
            {
                case CTreeNode.SOURCE._DIRECTORY:
                    CDirectoryEntry oDirEntry;
                    parent.parent.parent._DIRECTORY.directoryEntries.TryGetValue(this.itemID, out oDirEntry);
                    if (oDirEntry != null)
                    {
                        strDescription = oDirEntry.name.getComment();
                    }
                    else
                        strDescription = "Ungültiger Verweis. ID:" + this.itemID.ToString() + " kann in der _DIRECTORY Tabelle nicht gefunden werden.";
                    break;
                case CTreeNode.SOURCE._SEPARATOR:
                    CSeparatorEntry oSepEntry;
                    parent.parent.parent._SEPARATOR.separatorEntries.TryGetValue(this.itemID, out oSepEntry);
                    if (oSepEntry != null)
                    {
                        strDescription = oSepEntry.name.getComment();
                    }
                    else
                        strDescription = "Ungültiger Verweis. ID:" + this.itemID.ToString() + " kann in der _SEPARATOR Tabelle nicht gefunden werden.";
                    break;
                case CTreeNode.SOURCE._DEV_TREE:
                    CDevTreeEntry oDevTreeEntry;
                    parent.parent.parent._DEV_TREE.devTreeEntries.TryGetValue(this.itemID, out oDevTreeEntry);
                    if (oDevTreeEntry != null)
                    {
                        // Device tree entries expose a plain string name, unlike the linked-string
                        // names above.
                        strDescription = oDevTreeEntry.name;
                    }
                    else
                        strDescription = "Ungültiger Verweis. ID:" + this.itemID.ToString() + " kann in der _DEV_TREE Tabelle nicht gefunden werden.";
                    break;
                case CTreeNode.SOURCE._PARAMETER:
                    // Looks through every version table set whose TREE is this exact table object.
                    // Matching parameter names are merged through getCommentInternal.
                    foreach (CVersionTableSet vts in parent.parent.versionTableSets)
                    {
                        if (vts.TREE == this.parent && vts.PARAMETER.parameters.ContainsKey(this.itemID))
                        {
                            IParameter oParam = vts.PARAMETER.parameters[this.itemID];
                            getCommentInternal(ref strDescription, oParam);
                        }
                    }
                    // Fallback when no version set matched. For each optimize item whose new name
                    // equals this table's name, every PARAMETER table is searched by itemID. If
                    // nothing is found, the result stays "".
                    if (strDescription == "")
                    {
                        foreach (CTreeOptimizeItem optItem in this.parent.parent.treeOptimizeList)
                        {
                            if (optItem.newTableName == this.parent.name)
                            {
                                foreach (CParameterTable paramTable in this.parent.parent.PARAMETERTables)
                                {
                                    if (paramTable.parameters.ContainsKey(this.itemID))
                                    {
                                        IParameter oParam = paramTable.parameters[this.itemID];
                                        getCommentInternal(ref strDescription, oParam);
                                    }
                                }
                            }

                        }

                    }
                    break;
                default:
                    throw new Exception("Unbekannte Source in TreeNode");
            }
            return strDescription;
        }

        /// <summary>
        /// Appends a name to ret unless it equals the whole of ret. Example: "" plus "Speed" gives
        /// "Speed"; "Speed" again leaves it unchanged; "Rate" then gives "Speed/Rate"; a later
        /// "Speed" differs from "Speed/Rate" and is appended again.
        /// </summary>
        private void getCommentInternal(ref string ret, IParameter a_parameter)
        {
            string strThisTableDescription;
            if (a_parameter == null)
                strThisTableDescription = "Ungültiger Verweis. ID:" + this.itemID.ToString();
            else
                strThisTableDescription = a_parameter.name.getComment();

            if (ret == "")
            {
                ret = strThisTableDescription;
            }
            else if (ret != strThisTableDescription)
            {
                ret += "/" + strThisTableDescription;
            }
        }

        /// <summary>
        /// Unlike getComment, a parameter is looked up only in the given version set's PARAMETER
        /// table. A missing id gives null, and any exception, including a null a_vts on a parameter
        /// node, is swallowed into null.
        /// </summary>
        public object getLinkedObject(CVersionTableSet a_vts)//oVT für SourceParameter
        {
            try
            {
                switch (this.source)
                {
                    case CTreeNode.SOURCE._DIRECTORY:
                        CDirectoryEntry oDirEntry;
                        parent.parent.parent._DIRECTORY.directoryEntries.TryGetValue(this.itemID, out oDirEntry);
                        return oDirEntry;
                    case CTreeNode.SOURCE._SEPARATOR:
                        CSeparatorEntry oSepEntry;
                        parent.parent.parent._SEPARATOR.separatorEntries.TryGetValue(this.itemID, out oSepEntry);
                        return oSepEntry;
                    case CTreeNode.SOURCE._PARAMETER:
                        IParameter oParam;
                        a_vts.PARAMETER.parameters.TryGetValue(this.itemID, out oParam);
                        return oParam;
                    case CTreeNode.SOURCE._DEV_TREE:
                        CDevTreeEntry oDevEntry;
                        parent.parent.parent._DEV_TREE.devTreeEntries.TryGetValue(this.itemID, out oDevEntry);
                        return oDevEntry;
                    case CTreeNode.SOURCE.NDEF:
                        return null;
                    default:
                        throw new Exception("Unbekannte Source in TreeNode");
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the whole subtree in post-order, children before their parent, with this node
        /// last. Example: A with children B (which has child C) and D gives C, B, D, A.
        /// </summary>
        public CTreeNodeCollection getAllChildNodes()
        {
            CTreeNodeCollection a_Collection = new CTreeNodeCollection();
            addChilds(a_Collection, this);
            return a_Collection;
        }


        private void addChilds(CTreeNodeCollection a_Collection, CTreeNode a_Node)
        {
            foreach (CTreeNode childNode in a_Node.childNodes)
            {
                addChilds(a_Collection, childNode);
            }
            a_Collection.Add(a_Node);
        }


        /// <summary>
        /// Only valid on directory nodes. The result excludes this node itself.
        /// </summary>
        public CTreeNodeCollection getParametersAndSubparameters()
        {
            if (this.source != CTreeNode.SOURCE._DIRECTORY)
            {
                throw new InvalidOperationException();
            }

            CTreeNodeCollection a_Collection = new CTreeNodeCollection();
            addParameters(a_Collection, this);
            return a_Collection;
        }

        /// <summary>
        /// Pre-order, and it descends only through parameter nodes. Parameters that sit below a
        /// nested directory or separator are therefore not collected.
        /// </summary>
        private void addParameters(CTreeNodeCollection a_Collection, CTreeNode a_TreeNode)
        {
            foreach (CTreeNode childNode in a_TreeNode.childNodes)
            {
                if (childNode.source == CTreeNode.SOURCE._PARAMETER)
                {
                    a_Collection.Add(childNode);
                    addParameters(a_Collection, childNode);
                }
            }
        }

        /// <summary>
        /// Compares the scalar columns and help strings exactly. INT_RANGE permissions and locked
        /// are compared only on level IDs present in both nodes' tables, so ranges that differ only
        /// outside those shared levels still count as equal. Other permission kinds compare their
        /// text. otherColumns, the include lists and addressValue are not compared.
        /// </summary>
        internal bool equalsAllInOldColumns(CTreeNode a_TreeNode)
        {
            if (this.id != a_TreeNode.id)
                return false;

            if (!this.Help.equals(a_TreeNode.Help))
                return false;

            if (!this.DeviceHelp.equals(a_TreeNode.DeviceHelp))
                return false;

            if (this.itemID != a_TreeNode.itemID)
                return false;

            if (this.parentID != a_TreeNode.parentID)
                return false;

            if (this.nextID != a_TreeNode.nextID)
                return false;

            if (this.source != a_TreeNode.source)
                return false;

            // schnitt is the intersection of both level-ID lists. If it is empty, every INT_RANGE
            // and locked check below passes.
            List<int> mitGemeinsamenVersionen = getAllLevelIDS(this);
            List<int> mitT = getAllLevelIDS(a_TreeNode);
            List<int> schnitt = new List<int>();
            foreach (int id in mitGemeinsamenVersionen)
            {
                if (mitT.Contains(id))
                    schnitt.Add(id);
            }

            if (this.visible.permissionKind != a_TreeNode.visible.permissionKind)
                return false;
            if (this.visible.permissionKind == CTreeNodePermission.PermissionKind.INT_RANGE)
            {
                foreach (int id in schnitt)
                {
                    if (this.visible.intRange.isMember(id) != a_TreeNode.visible.intRange.isMember(id))
                        return false;
                }
            }
            else
            {
                if (this.visible.ToString() != a_TreeNode.visible.ToString())
                    return false;
            }

            if (this.read.permissionKind != a_TreeNode.read.permissionKind)
                return false;
            if (this.read.permissionKind == CTreeNodePermission.PermissionKind.INT_RANGE)
            {
                foreach (int id in schnitt)
                {
                    if (this.read.intRange.isMember(id) != a_TreeNode.read.intRange.isMember(id))
                        return false;
                }
            }
            else
            {
                if (this.read.ToString() != a_TreeNode.read.ToString())
                    return false;
            }

            if (this.write.permissionKind != a_TreeNode.write.permissionKind)
                return false;
            if (this.write.permissionKind == CTreeNodePermission.PermissionKind.INT_RANGE)
            {
                foreach (int id in schnitt)
                {
                    if (this.write.intRange.isMember(id) != a_TreeNode.write.intRange.isMember(id))
                        return false;
                }
            }
            else
            {
                if (this.write.ToString() != a_TreeNode.write.ToString())
                    return false;
            }

            foreach (int id in schnitt)
            {
                if (this.locked.isMember(id) != a_TreeNode.locked.isMember(id))
                    return false;
            }

            if (this.edit.permissionKind != a_TreeNode.edit.permissionKind)
                return false;
            if (this.edit.permissionKind == CTreeNodePermission.PermissionKind.INT_RANGE)
            {
                foreach (int id in schnitt)
                {
                    if (this.edit.intRange.isMember(id) != a_TreeNode.edit.intRange.isMember(id))
                        return false;
                }
            }
            else
            {
                if (this.edit.ToString() != a_TreeNode.edit.ToString())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gathers level IDs from every version set whose TREE name equals the node's table name.
        /// An ID appears once per matching set, so duplicates are possible.
        /// </summary>
        private static List<int> getAllLevelIDS(CTreeNode a_node)
        {
            List<int> ret = new List<int>();
            foreach (CVersionTableSet vts in a_node.parent.parent.versionTableSets)
            {
                if (vts.TREE.name == a_node.parent.name)
                {
                    foreach (CLevel level in vts.LEVEL.levels.Values)
                    {
                        ret.Add(level.levelID);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Hash is the id alone, so nodes with equal ids hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.id;
        }

        public override string ToString()
        {
            return "ID " + this.id.ToString();
        }

        public CTreeNode getLastChildNode()
        {
            return getLastChildNodeInternal(this);
        }


        /// <summary>
        /// Follows the last child at each level down to a leaf, so the result is the deepest last
        /// descendant, or this node if it has no children.
        /// </summary>
        private static CTreeNode getLastChildNodeInternal(CTreeNode a_TreeNode)
        {
            if (a_TreeNode.childNodes.Count == 0)
            {
                return a_TreeNode;
            }
            else
            {
                return getLastChildNodeInternal(a_TreeNode.childNodes[a_TreeNode.childNodes.Count - 1]);
            }
        }

        /// <summary>
        /// A column name the table does not know counts as not included.
        /// </summary>
        public bool isIncludedIn(string a_strTreeColumn)
        {
            int i = this.parent.includeColumnNames.IndexOf(a_strTreeColumn);
            if (i < 0)
                return false;

            return this.includeColumns[i];
        }

        /// <summary>
        /// The opposite default to isIncludedIn: a version the table does not list counts as
        /// included.
        /// </summary>
        public bool isIncludedInVersion(int a_nVersion)
        {
            int i = this.parent.versionIncludeIDs.IndexOf(a_nVersion);
            if (i < 0)
                return true;

            return this.versionIncludeColumns[i];
        }

        /// <summary>
        /// A node is included only if it and every ancestor reached through parentNode are included
        /// in that version.
        /// </summary>
        public bool isIncludedInVersionWithParentCheck(int a_nVersion)
        {
            CTreeNode oNode = this;
            while (oNode != null)
            {
                if (!oNode.isIncludedInVersion(a_nVersion))
                {
                    return false;
                }
                oNode = oNode.parentNode;
            }
            return true;
        }

        /// <summary>
        /// A child directory counts only if it recursively contains a qualifying non-directory
        /// node, so directories with no such nodes are ignored. Only the children are checked, not
        /// this node itself.
        /// </summary>
        public bool hasChildrenWith(string a_strTreeColumn, int a_nVersion)
        {
            foreach (CTreeNode childNode in this.childNodes)
            {
                if (childNode.isIncludedInVersion(a_nVersion) && childNode.isIncludedIn(a_strTreeColumn))
                {
                    if (childNode.source != CTreeNode.SOURCE._DIRECTORY || childNode.hasChildrenWith(a_strTreeColumn, a_nVersion))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
