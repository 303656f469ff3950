using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Tree node of a directory in a virtual tree; its directory type tells which view owns it.
    /// </summary>
    public class CVirtualDirectoryTreeNode : CTV4DirectoryTreeNode
    {
        private IDirectoryType m_directoryType;

        public CVirtualDirectoryTreeNode(int a_nID, int a_nParentID, int a_nDirectoryID, CBaseDatabase a_database,
            CVirtualDirectory a_directory, IDirectoryType a_directoryType)
            : base(a_nID, a_nParentID, a_nDirectoryID,
                   CVirtualTreeNodeRights.read(CVirtualTreeNodeRights.ALL_RIGHTS), CVirtualTreeNodeRights.write(CVirtualTreeNodeRights.ALL_RIGHTS),
                   CVirtualTreeNodeRights.lockedOrEdit(CVirtualTreeNodeRights.ALL_RIGHTS, a_database), CVirtualTreeNodeRights.visible(CVirtualTreeNodeRights.ALL_RIGHTS),
                   null, 0, a_database)
        {
            m_directoryType = a_directoryType;
            m_flags = CVirtualTreeNodeRights.ALL_RIGHTS;
        }

        protected CVirtualDirectoryTreeNode(int a_nID, int a_nParentID, int a_nDirectoryID, CBaseDatabase a_database,
            IDirectoryType a_directoryType, CTV4DirectoryTreeNode a_linkedTreeNode)
            : base(a_nID, a_nParentID, a_nDirectoryID,
                   CVirtualTreeNodeRights.read(a_linkedTreeNode.treeItemFlags), CVirtualTreeNodeRights.write(a_linkedTreeNode.treeItemFlags),
                   CVirtualTreeNodeRights.lockedOrEdit(a_linkedTreeNode.treeItemFlags, a_database), CVirtualTreeNodeRights.visible(a_linkedTreeNode.treeItemFlags),
                   null, 0, a_database,
                   () => a_linkedTreeNode.isTreeNodeReadable, () => a_linkedTreeNode.isTreeNodeWriteable,
                   () => !a_linkedTreeNode.isTreeNodeLocked, () => a_linkedTreeNode.isTreeNodeVisible)
        {
            m_directoryType = a_directoryType;
            m_flags = a_linkedTreeNode.treeItemFlags;
        }

        public override IDirectoryType directoryType
        {
            get { return m_directoryType; }
        }
    }
}
