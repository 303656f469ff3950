using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Tree node of a link to a directory of the database; its rights and dependencies are those
    /// of the linked node.
    /// </summary>
    public class CVirtualLinkedDirectoryTreeNode : CVirtualDirectoryTreeNode
    {
        public CVirtualLinkedDirectoryTreeNode(int a_nID, int a_nParentID, int a_nDirectoryID, CTV4DirectoryTreeNode a_linkedTreeNode,
            CBaseDatabase a_database, CVirtualLinkedDirectory a_directory, IDirectoryType a_directoryType)
            : base(a_nID, a_nParentID, a_nDirectoryID, a_database, a_directoryType, a_linkedTreeNode)
        {
            linkedTreeNode = a_linkedTreeNode;
        }

        public CTV4DirectoryTreeNode linkedTreeNode { get; private set; }

        public override int realTreeID
        {
            get { return linkedTreeNode.realTreeID; }
        }
    }
}
