/*
 * Tree table that keeps a list of tree nodes showing status parameters and extends its modified
 * state with the sif object of each directory. CTV4VersionTable calls rebuildStatusParameterList
 * after each current version change, so the list follows the current parameter table.
 */
using System.Collections.Generic;

using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    public abstract class CTV4TreeTable:CBaseTreeTable
    {
        private List<IBaseTreeNode> m_statusParameters=new List<IBaseTreeNode>();

        public CTV4TreeTable(CBaseDatabase a_database)
            : base(a_database)
        {
        }

        /// <summary>
        /// Returns the live list held in the field, so callers see it change on the next rebuild.
        /// </summary>
        public IList<IBaseTreeNode> getStatusTreeNodes()
        {
            return m_statusParameters;
        }

        /// <summary>
        /// Clears first so repeated rebuilds don't duplicate nodes; each parameter with statusFlag
        /// adds every tree node that shows it.
        /// </summary>
        internal void rebuildStatusParameterList()
        {
            m_statusParameters.Clear();
            foreach (IBaseParameter p in m_database.currentParameterTable.parameters.Values)
            {
                if (p.statusFlag)
                    addStatusParameter(p);
            }
        }

        private void addStatusParameter(IBaseParameter a_Parameter)
        {
            IList<IBaseTreeNode> nodeList=getParameterTreeNodes(a_Parameter);
            // A parameter with no tree nodes contributes nothing.
            if (nodeList == null)
                return;
            foreach (IBaseTreeNode node in nodeList)
            {
                m_statusParameters.Add(node);
            }
        }

        /// <summary>
        /// After the base reset, also clears the modified state of each directory's sif.
        /// </summary>
        public override void clearModified()
        {
            base.clearModified();
            foreach (IBaseTreeNode node in m_treeNodeList)
            {
                if (node.treeItemType==TTreeItemTypes.Directory)
                    ((CTV4Directory) node.treeItemDirectory).sif.clearModified();
            }
        }

        /// <summary>
        /// A modified sif in any directory counts as a modified table even when the base reports no
        /// change.
        /// </summary>
        public override bool isModified()
        {
            if (base.isModified())
                return true;
            foreach (IBaseTreeNode node in m_treeNodeList)
            {
                if (node.treeItemType == TTreeItemTypes.Directory && ((CTV4Directory)node.treeItemDirectory).sif.checkModified())
                    return true;
            }
            return false;
        }

        public override IEnumerable<IBaseParameter> getDependentParameters(string a_strSourceCol, int a_nTID, TDependencyResolveFlags a_resolveFlags)
        {
            // Maps the tree id to realTreeID before the base lookup; an id missing from the
            // dictionary makes the indexer throw KeyNotFoundException.
            return base.getDependentParameters(a_strSourceCol, ((ITV4TreeNode) m_treeNodeDictionary[a_nTID]).realTreeID, a_resolveFlags);
        }
    }
}
