/*
 * Resolves to a parameter belonging to the same object as the caller. The caller's object link ID
 * is combined with the local parameter ID by bitwise OR, and the resulting ID is looked up in the
 * current parameter table.
 */
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CLocalParameterLinkLinkResolver : CBaseParameterLinkLinkResolver
    {
        public override IBaseParameter getParameter(int a_nCallerParameterID)
        {
            if (!m_database.currentParameterTable.parameters.ContainsKey(getParameterID(a_nCallerParameterID)))
                throw new System.Collections.Generic.KeyNotFoundException("Missing Parameter :" + getParameterID(a_nCallerParameterID).ToString());
            return m_database.currentParameterTable.parameters[getParameterID(a_nCallerParameterID)];
        }

        private int getParameterID(int a_nCallerParameterID)
        {
            if (!m_database.currentParameterTable.parameters.ContainsKey(a_nCallerParameterID))
                throw new System.Collections.Generic.KeyNotFoundException("Missing Parameter :" + a_nCallerParameterID.ToString());
            // For example, an object link ID of 512 and a local ID of 7 give 519. A caller missing
            // from the table throws before any combining.
            return m_database.currentParameterTable.parameters[a_nCallerParameterID].objectParameterLink.id | m_nParameterID;
        }

        public CLocalParameterLinkLinkResolver(int a_nLocalParameterID, string a_strColumn, CBaseDatabase a_database)
            :base(a_nLocalParameterID, a_strColumn, a_database)
        {
        }
    }

    
}
