using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Tree node of a link to a separator of the database; its rights and dependencies are those
    /// of the linked node.
    /// </summary>
    public class CVirtualLinkedSeparatorTreeNode : CVirtualSeparatorTreeNode
    {
        public CVirtualLinkedSeparatorTreeNode(int a_nID, int a_nParentID, int a_nSeparatorID, CTV4SeparatorTreeNode a_linkedTreeNode,
            CBaseDatabase a_database, CVirtualLinkedSeparator a_separator)
            : base(a_nID, a_nParentID, a_nSeparatorID, a_database, a_linkedTreeNode)
        {
            linkedTreeNode = a_linkedTreeNode;
        }

        public CTV4SeparatorTreeNode linkedTreeNode { get; private set; }

        public override int realTreeID
        {
            get { return linkedTreeNode.realTreeID; }
        }
    }
}
