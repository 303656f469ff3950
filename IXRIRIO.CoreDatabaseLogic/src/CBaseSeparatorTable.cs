/*
 * Base for a separator table that exposes separators keyed by integer ID through a dictionary
 * subclasses fill.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    public abstract class CBaseSeparatorTable : IBaseSeparatorTable
    {
        protected CBaseDatabase m_database;
        protected Dictionary<int, IBaseSeparator> m_rows;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public CBaseSeparatorTable(CBaseDatabase a_database)
        {
            m_database = a_database;
        }

        #region IBaseSeparatorTable Members

        public Dictionary<int, IBaseSeparator> separators
        {
            // Returns the dictionary itself, so callers' changes reach it; null until m_rows is
            // assigned.
            get { return m_rows; }
        }
        #endregion
    }
}
