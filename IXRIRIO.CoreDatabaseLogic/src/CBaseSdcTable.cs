/*
 * Abstract base for one SDC protocol table: subclasses supply its name, library, data source,
 * hidden flag, global number and communication parameter names and values, while the base stores
 * the owning database.
 */
using IXRIRIO.CoreObjects;
using System.ComponentModel;

namespace IXRIRIO.CoreDatabaseLogic
{
    public abstract class CBaseSdcTable : CFunctionEnabled, IBaseSdcTable
    {
        public abstract string protocolName { get; }
        public abstract string library { get; }
        public abstract string dataSource { get; }


        public abstract bool hidden { get; }

        
        public abstract string[] getCommunicationParameterNames();
        public abstract string getCommunicationParameterValue(string a_strParameterName);
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract int sdcNr { get; }
        
        public abstract bool addressInfobar { get; }
        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public CBaseSdcTable(CBaseDatabase a_database)
        {
            m_database = a_database;
        }

        
        public virtual IBaseParameter address
        {
            // Without an override, the table has no address parameter and returns null.
            get { return null; }
        }
    }
}
