using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Tree node of a parameter that the user adds to a virtual tree, with the rights it was
    /// created with.
    /// </summary>
    public class CVirtualParameterTreeNode : CTV4ParameterTreeNode
    {
        public CVirtualParameterTreeNode(int a_nID, int a_nParentID, int a_nParameterID, CBaseDatabase a_database,
            CVirtualValueParameter a_parameter, TTreeItemFlags a_treeItemFlags)
            : base(a_nID, a_nParentID, a_nParameterID,
                   CVirtualTreeNodeRights.read(a_treeItemFlags), CVirtualTreeNodeRights.write(a_treeItemFlags),
                   CVirtualTreeNodeRights.lockedOrEdit(a_treeItemFlags, a_database), CVirtualTreeNodeRights.visible(a_treeItemFlags),
                   null, 0, a_database)
        {
            m_flags = a_treeItemFlags;
        }
    }
}
