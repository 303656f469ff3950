/*
 * Resolves to one fixed parameter, the ID given at construction, whatever the caller. A missing ID
 * throws KeyNotFoundException naming that ID.
 */
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CParameterLinkLinkResolver : CBaseParameterLinkLinkResolver
    {
        public CParameterLinkLinkResolver(int a_nCallerParameterID, string a_strColumn, CBaseDatabase a_database)
            : base(a_nCallerParameterID, a_strColumn, a_database)
        {
        }

        /// <summary>
        /// The caller ID is ignored, so every caller reads the same parameter and column.
        /// </summary>
        public override IBaseParameter getParameter(int a_nCallerParameterID)
        {
            if (!m_database.currentParameterTable.parameters.ContainsKey(m_nParameterID))
                throw new System.Collections.Generic.KeyNotFoundException("Missing Parameter :" + m_nParameterID.ToString());
            return m_database.currentParameterTable.parameters[m_nParameterID];
        }
        
    }
}
