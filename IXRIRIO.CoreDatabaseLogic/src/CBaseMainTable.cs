/*
 * Abstract base for a database's main table: it stores the owning database, leaves flags,
 * precision and file-name parameters to subclasses, and tracks which SDC protocol table is
 * current. Its version-conversion, validation and pre/post-write hooks do nothing by default and
 * return true as a CSimpleActionResult. globalValidate reassigns all values of the database's
 * current tree table and then runs the validation hook. Setting sdcCurrentProtocolIndex picks the
 * current table from m_SdcTables and raises the change event, and currentSdcGlobalIndex reads
 * through that table. Icon file names come from a dictionary that subclasses may fill.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using System.ComponentModel;

namespace IXRIRIO.CoreDatabaseLogic
{
    public abstract class CBaseMainTable : CFunctionEnabled, IBaseMainTable
    {
        public abstract bool onlineModus { get; }
        public abstract bool autoTreeDep { get; set; }
        
        public abstract bool alarmSystem { get; }
        public abstract double precision { get; }

        public abstract IBaseParameter[] fileNameParameters { get; }
        
        // A database without a help table names no help files.
        public virtual string[] helpFiles { get { return new string[0]; } }
        

        public virtual string[] helpNames { get { return new string[0]; } }


        public virtual string[] helpGroups { get { return new string[0]; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public CBaseMainTable(CBaseDatabase a_database)
        {
            m_database = a_database;
        }

        public virtual IActionResult convertVersion(int a_nFrom, int a_nTo, IList<IDelayedOperation> a_delayedOperations)
        {
            // Without an override, no conversion happens for any a_nFrom/a_nTo pair and the result
            // is true.
            return (CSimpleActionResult)true;
        }

        public void globalValidate()
        {
            // Reassignment comes first, so the validation hook works on freshly reassigned tree
            // values.
            m_database.currentTreeTable.reassignAllValues();
            // The list is local, so any delayed operations the hook queues are not kept after this
            // call.
            globalValidateInternal(new List<IDelayedOperation>());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IActionResult globalValidateInternal(IList<IDelayedOperation> a_delayedOperations)
        {
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Filled by subclasses; sdcCurrentProtocolIndex indexes into this array.
        /// </summary>
        protected CBaseSdcTable[] m_SdcTables;

        #region IBaseMainTable Members

        private CBaseSdcTable m_currentSdcTable;

        public IBaseSdcTable[] sdcProtcolTables
        {
            // Array covariance hands out the same array, not a copy; storing an element that is
            // not a CBaseSdcTable through it throws ArrayTypeMismatchException.
            get { IBaseSdcTable[] v = m_SdcTables; return v; }
        }

        public IBaseSdcTable currentSdcProtocolTable
        {
            // Null until sdcCurrentProtocolIndex is first set.
            get { return m_currentSdcTable; }
        }

        /// <summary>
        /// -1 means no protocol has been selected yet.
        /// </summary>
        private int m_nSdcCurrentProtocolIndex = -1;

        public event EventHandler sdcCurrentProtocolIndexChanged;
        public int sdcCurrentProtocolIndex
        {
            get { return m_nSdcCurrentProtocolIndex; }
            set
            {
                // The value must be a valid index into m_SdcTables; otherwise the lookup below
                // throws after this field already holds the new value, and the event is not
                // raised.
                m_nSdcCurrentProtocolIndex = value;
                m_currentSdcTable = m_SdcTables[value];
                // Raised on every set, even when the same index is assigned again.
                if (sdcCurrentProtocolIndexChanged != null)
                {
                    sdcCurrentProtocolIndexChanged(this, EventArgs.Empty);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int currentSdcGlobalIndex
        {
            // Needs a selected protocol; before that currentSdcProtocolTable is null and this
            // throws NullReferenceException.
            get { return currentSdcProtocolTable.sdcNr; }
        }

        public virtual IBaseParameter versionParameter
        {
            get { return null; }
        }

        /// <summary>
        /// Maps icon IDs to file names; stays null unless a subclass creates it.
        /// </summary>
        protected Dictionary<int, string> m_iconDictionary;

        public virtual string getIconFilename(int a_nID)
        {
            // getIconFilename(5) returns null both when no dictionary exists and when 5 is not a
            // key.
            if (m_iconDictionary == null)
                return null;

            if (!m_iconDictionary.ContainsKey(a_nID))
                return null;

            return m_iconDictionary[a_nID];
        }

        public virtual string invalidVersion
        {
            get { return null; }
        }

        public virtual void infobarView()
        {
        }
        #endregion

        #region Пре- и пост- запись
        /// <summary>
        /// By default nothing is checked before writing and the result is true.
        /// </summary>
        public virtual IActionResult globalPreWrite(IList<IBaseParameter> a_parameterList, IList<IDelayedOperation> a_delayedOperations)
        {
            return (CSimpleActionResult)true;
        }

        public virtual IActionResult globalPostWrite(IList<IBaseParameter> a_parameterList, IList<IDelayedOperation> a_delayedOperations)
        {
            return (CSimpleActionResult)true;
        }

        #endregion
    }
}
