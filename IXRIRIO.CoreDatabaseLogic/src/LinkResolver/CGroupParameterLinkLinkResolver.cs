/*
 * Resolves to a parameter reached through a named link. The caller's object link's parent is asked
 * for the link named m_strName within the caller's group, and that link's ID is combined with the
 * local parameter ID to find the parameter.
 */
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CGroupParameterLinkLinkResolver : CBaseParameterLinkLinkResolver
    {
        private string m_strName;

        public override IBaseParameter getParameter(int a_nCallerParameterID)
        {
            // getParameterID runs again for both the check and the lookup, repeating the caller
            // and link lookups each time.
            if (!m_database.currentParameterTable.parameters.ContainsKey(getParameterID(a_nCallerParameterID)))
                throw new System.Collections.Generic.KeyNotFoundException("Missing Parameter :" + getParameterID(a_nCallerParameterID).ToString());
            return m_database.currentParameterTable.parameters[getParameterID(a_nCallerParameterID)];
        }

        private int getParameterID(int a_nCallerParameterID)
        {
            if (!m_database.currentParameterTable.parameters.ContainsKey(a_nCallerParameterID))
                throw new System.Collections.Generic.KeyNotFoundException("Missing Parameter :" + a_nCallerParameterID.ToString());

            IBaseParameter parameter = m_database.currentParameterTable.parameters[a_nCallerParameterID];
            // Joined by bitwise OR: a link ID of 256 and a local ID of 3 give 259.
            return parameter.objectParameterLink.parent.getLink(m_strName, parameter.objectParameterLink.groupName).id | m_nParameterID;
        }

        public CGroupParameterLinkLinkResolver(string a_strName, int a_nLocalParameterID, string a_strColumn, CBaseDatabase a_database)
            : base(a_nLocalParameterID, a_strColumn, a_database)
        {
            m_strName = a_strName;
        }
    }
}
