/*
 * Resolves through a node of the current tree table, found by a fixed tree ID. A parameter node
 * behaves like a column link to that parameter: values read the column, dependencies follow the
 * column rules, and getResolveTarget swaps in a CParameterLinkLinkResolver. An empty column
 * instead yields the node's item itself, which may also be a directory or a separator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CTreeLinkLinkResolver : CBaseLinkResolver
    {
        public CTreeLinkLinkResolver(int a_nTreeID, string a_strColumn, CBaseDatabase a_database)
            : base(a_database)
        {
            m_nTreeID = a_nTreeID;
            m_strColumn = a_strColumn;
        }

        private int m_nTreeID;

        private string m_strColumn;

        public override string getCurrentValue(int a_nCallerParameterID)
        {
            // Only this member checks for a missing node and throws KeyNotFoundException naming
            // the ID; the other members index the dictionary directly.
            if (!m_database.currentTreeTable.nodeDictionary.ContainsKey(m_nTreeID))
                throw new System.Collections.Generic.KeyNotFoundException("Missing Treenode :" + m_nTreeID.ToString());
            return m_database.currentTreeTable.nodeDictionary[m_nTreeID].treeItemParameter.getValue(m_strColumn);
        }

        public override IEnumerable<ITreeItem> getITreeItems(int a_nCallerParameterID)
        {
            if (m_strColumn == "")
            {
                IBaseTreeNode treeItem = m_database.currentTreeTable.nodeDictionary[m_nTreeID];
                // Before each item is returned, its currentTreeNode is set to this node, so the
                // item carries the node it was reached through. The casts require each item to be
                // the matching concrete class.
                switch (treeItem.treeItemType)
                {
                    case TTreeItemTypes.Parameter:
                        ((CBaseParameter)treeItem.treeItemParameter).currentTreeNode = treeItem;
                        return  new ITreeItem[] { treeItem.treeItemParameter };
                    case TTreeItemTypes.Directory:
                        ((CBaseDirectory)treeItem.treeItemDirectory).currentTreeNode = treeItem;
                        return new ITreeItem[] { treeItem.treeItemDirectory };
                    case TTreeItemTypes.Separator:
                        ((CBaseSeparator)treeItem.treeItemSeparator).currentTreeNode = treeItem;
                        return  new ITreeItem[] { treeItem.treeItemSeparator };
                    default:
                        // Any other node type raises a plain Exception.
                        throw new Exception("Unbekannter TreeItem-Typ");
                }
            }
            // A named column delegates to the parameter's own tree items for that column.
            return m_database.currentTreeTable.nodeDictionary[m_nTreeID].treeItemParameter.getITreeItems(m_strColumn);
        }

        public override double getCurrentDoubleValue(int a_nCallerParameterID)
        {
            double fValue;
            CMathHelper.tryParseDouble(m_database.currentTreeTable.nodeDictionary[m_nTreeID].treeItemParameter.getValue(m_strColumn), out fValue);
            return fValue;
        }

        public override int getCurrentIntValue(int a_nCallerParameterID)
        {
            double fValue;
            CMathHelper.tryParseDouble(m_database.currentTreeTable.nodeDictionary[m_nTreeID].treeItemParameter.getValue(m_strColumn), out fValue);
            // Rounds half away from zero: 1.5 gives 2 and -1.5 gives -2.
            return fValue >= 0.0 ? (int)(fValue + 0.5) : (int)(fValue - 0.5);
        }

        public override bool canBeStruct
        {
            // True for parameter nodes whatever the column, the empty one included.
            get { return m_database.currentTreeTable.nodeDictionary[m_nTreeID].treeItemType == TTreeItemTypes.Parameter; }
        }

        internal override void addDependentParametersToDict(SortedDictionary<int, IBaseParameter> a_Dict, int a_nCallerParameterID, TDependencyResolveFlags a_resolveFLags)
        {
            var treeNode = m_database.currentTreeTable.nodeDictionary[m_nTreeID];
            if (treeNode.treeItemType == TTreeItemTypes.Parameter)
            {
                IBaseParameter baseParameter = treeNode.treeItemParameter;
                addDependenParametersToDictInternal(a_Dict, baseParameter, m_strColumn, a_resolveFLags);
            }
            else
            {
                // Directory and separator nodes are not handled here and throw.
                throw new NotImplementedException();
            }
        }

        internal override CBaseLinkResolver getResolveTarget(int a_nCallerParameterID)
        {
            IBaseTreeNode treeNode = m_database.currentTreeTable.nodeDictionary[m_nTreeID];
            if (treeNode.treeItemType == TTreeItemTypes.Parameter)
            {
                // A new resolver is built on every call, bound to the node's parameter ID and the
                // same column; other node types keep this resolver.
                return new CParameterLinkLinkResolver(treeNode.treeItemParameter.id, m_strColumn, m_database);
            }
            return this;
        }
    }
}
