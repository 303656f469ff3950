using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Tree node of a separator in a virtual tree.
    /// </summary>
    public class CVirtualSeparatorTreeNode : CTV4SeparatorTreeNode
    {
        public CVirtualSeparatorTreeNode(int a_nID, int a_nParentID, int a_nSeparatorID, CBaseDatabase a_database, CVirtualSeparator a_separator)
            : base(a_nID, a_nParentID, a_nSeparatorID,
                   CVirtualTreeNodeRights.read(CVirtualTreeNodeRights.ALL_RIGHTS), CVirtualTreeNodeRights.write(CVirtualTreeNodeRights.ALL_RIGHTS),
                   CVirtualTreeNodeRights.lockedOrEdit(CVirtualTreeNodeRights.ALL_RIGHTS, a_database), CVirtualTreeNodeRights.visible(CVirtualTreeNodeRights.ALL_RIGHTS),
                   null, 0, a_database)
        {
            m_flags = CVirtualTreeNodeRights.ALL_RIGHTS;
        }

        protected CVirtualSeparatorTreeNode(int a_nID, int a_nParentID, int a_nSeparatorID, CBaseDatabase a_database, CTV4SeparatorTreeNode a_linkedTreeNode)
            : base(a_nID, a_nParentID, a_nSeparatorID,
                   CVirtualTreeNodeRights.read(a_linkedTreeNode.treeItemFlags), CVirtualTreeNodeRights.write(a_linkedTreeNode.treeItemFlags),
                   CVirtualTreeNodeRights.lockedOrEdit(a_linkedTreeNode.treeItemFlags, a_database), CVirtualTreeNodeRights.visible(a_linkedTreeNode.treeItemFlags),
                   null, 0, a_database,
                   () => a_linkedTreeNode.isTreeNodeReadable, () => a_linkedTreeNode.isTreeNodeWriteable,
                   () => !a_linkedTreeNode.isTreeNodeLocked, () => a_linkedTreeNode.isTreeNodeVisible)
        {
            m_flags = a_linkedTreeNode.treeItemFlags;
        }
    }
}
