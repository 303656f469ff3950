/*
 * Groups several resolvers into a list with no scalar value of its own: the string is empty and
 * both numbers are 0. Tree items and dependencies are gathered from every member in array order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CLinkListLinkResolver : CBaseLinkResolver
    {
        private CBaseLinkResolver[] m_links;

        public CLinkListLinkResolver(CBaseLinkResolver[] a_links, CBaseDatabase a_database)
            :base(a_database)
        {
            m_links = a_links;
        }

        public override bool canBeStruct
        {
            get { return false; }
        }

        public override string getCurrentValue(int a_nCallerParameterID)
        {
            return "";
        }

        public override double getCurrentDoubleValue(int a_nCallerParameterID)
        {
            return 0;
        }

        public override int getCurrentIntValue(int a_nCallerParameterID)
        {
            return 0;
        }

        public override IEnumerable<ITreeItem> getITreeItems(int a_nCallerParameterID)
        {
            // Capacity equals the member count, which fits when each member yields one item;
            // members that yield more simply grow the list.
            List<ITreeItem> result = new List<ITreeItem>(m_links.Length);
            for (int i = 0; i < m_links.Length; i++)
            {
                result.AddRange(m_links[i].getITreeItems(a_nCallerParameterID));
            }
            return result;
        }

        internal override void addDependentParametersToDict(SortedDictionary<int, IBaseParameter> a_Dict, int a_nCallerParameterID, TDependencyResolveFlags a_resolveFlags)
        {
            // Each member applies its own dependency rules, and the shared dictionary drops
            // duplicate IDs.
            foreach (CBaseLinkResolver linkResolver in m_links)
            {
                linkResolver.addDependentParametersToDict(a_Dict, a_nCallerParameterID, a_resolveFlags);
            }
        }
    }
}
