/*
 * Resolves to the calling parameter itself by looking up the caller ID in the current parameter
 * table and reading the configured column, so one instance serves every caller.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CCallerLinkLinkResolver : CBaseParameterLinkLinkResolver
    {
        /// <summary>
        /// The stored parameter ID of -1 is never read here, since the caller ID picks the
        /// parameter.
        /// </summary>
        public CCallerLinkLinkResolver(string a_strColumn, CBaseDatabase a_database)
            : base(-1, a_strColumn, a_database)
        { 
        }

        public override IBaseParameter getParameter(int a_nCallerParameterID)
        {
            if (!m_database.currentParameterTable.parameters.ContainsKey(a_nCallerParameterID))
                throw new KeyNotFoundException("Missing Parameter :" + a_nCallerParameterID.ToString());
            return m_database.currentParameterTable.parameters[a_nCallerParameterID];
        }
    }
}
