using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Tree node in a virtual tree that shows a parameter of the database: it holds no parameter
    /// of its own, and its rights and dependencies are those of the linked node.
    /// </summary>
    public class CVirtualLinkedParameterTreeNode : CTV4ParameterTreeNode
    {
        public CVirtualLinkedParameterTreeNode(int a_nID, int a_nParentID, CTV4ParameterTreeNode a_linkedTreeNode, CBaseDatabase a_database)
            : base(a_nID, a_nParentID, a_linkedTreeNode.treeItemParameter.id,
                   CVirtualTreeNodeRights.read(a_linkedTreeNode.treeItemFlags), CVirtualTreeNodeRights.write(a_linkedTreeNode.treeItemFlags),
                   CVirtualTreeNodeRights.lockedOrEdit(a_linkedTreeNode.treeItemFlags, a_database), CVirtualTreeNodeRights.visible(a_linkedTreeNode.treeItemFlags),
                   null, 0, a_database,
                   () => a_linkedTreeNode.isTreeNodeReadable, () => a_linkedTreeNode.isTreeNodeWriteable,
                   () => !a_linkedTreeNode.isTreeNodeLocked, () => a_linkedTreeNode.isTreeNodeVisible)
        {
            linkedTreeNode = a_linkedTreeNode;
            m_flags = a_linkedTreeNode.treeItemFlags;
        }

        public CTV4ParameterTreeNode linkedTreeNode { get; private set; }

        public override int realTreeID
        {
            get { return linkedTreeNode.realTreeID; }
        }
    }
}
