/*
 * Resolves through the database's internal version table, using the caller ID and a column. The
 * string and numeric views read the current user value. Tree items, dependencies and the resolve
 * target come from the user-value link, another resolver, which then answers for the same caller.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CVersionLinkLinkResolver : CBaseLinkResolver
    {
        private string m_strColumn;

        public CVersionLinkLinkResolver(string a_strColumn, CBaseDatabase a_database)
            : base(a_database)
        {
            m_strColumn = a_strColumn;
        }

        public override string getCurrentValue(int a_nCallerParameterID)
        {
            return m_database.versionTableInternal.getCurrentUserValue(a_nCallerParameterID, m_strColumn);
        }

        public override IEnumerable<ITreeItem> getITreeItems(int a_nCallerParameterID)
        {
           return m_database.versionTableInternal.getUserValueLink(a_nCallerParameterID, m_strColumn).getITreeItems(a_nCallerParameterID);
        }

        public override double getCurrentDoubleValue(int a_nCallerParameterID)
        {
           double fValue;
            CMathHelper.tryParseDouble(m_database.versionTableInternal.getCurrentUserValue(a_nCallerParameterID, m_strColumn), out fValue);
            return fValue;
        }

        public override int getCurrentIntValue(int a_nCallerParameterID)
        {
            double fValue;
            CMathHelper.tryParseDouble(m_database.versionTableInternal.getCurrentUserValue(a_nCallerParameterID, m_strColumn), out fValue);
            // Truncates toward zero, so 2.6 gives 2.
            return (int)fValue;
        }

        public override bool canBeStruct
        {
            // Reported true for every caller, whatever the user value holds.
            get { return true; }
        }

        internal override void addDependentParametersToDict(SortedDictionary<int, IBaseParameter> a_Dict, int a_nCallerParameterID, TDependencyResolveFlags a_resolveFLags)
        {
            // Dependencies come from the user-value link rather than the base struct walk, so that
            // link's own rules apply.
            var linkResolver = m_database.versionTableInternal.getUserValueLink(a_nCallerParameterID, m_strColumn);
            linkResolver.addDependentParametersToDict(a_Dict, a_nCallerParameterID, a_resolveFLags);
        }

        internal override CBaseLinkResolver getResolveTarget(int a_nCallerParameterID)
        {
            // Returns the user-value link rather than this resolver, so callers reach the link the
            // version table holds.
            return m_database.versionTableInternal.getUserValueLink(a_nCallerParameterID, m_strColumn);
        }
    }
}
