/*
 * Holds the owning database and an array of link resolvers that subclasses fill and links returns.
 */
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using System.ComponentModel;

namespace IXRIRIO.CoreDatabaseLogic
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CBaseStructTable
    {
        protected CBaseDatabase m_database;
        public CBaseStructTable(CBaseDatabase a_database)
        {
            m_database = a_database;
        }

        protected CBaseLinkResolver[] m_links;

        #region IBaseStructTable Members

        public CBaseLinkResolver[] links
        {
            // Null until a subclass assigns m_links; the same array is returned, so callers'
            // element changes show here.
            get { return m_links; }
        }
        #endregion
    }
}
