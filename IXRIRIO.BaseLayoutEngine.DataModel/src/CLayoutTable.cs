/*
 * Base for a named table of layout entries that is either built empty or loaded from a
 * CTurboDataTable whose rows hold an ID, a type text and a value text. Each loaded row becomes an
 * instance of entryType created by reflection, and subclasses decide which entry types are
 * allowed. Changes to the entry list, to any entry, or to the name are all reported through
 * layoutTableChangedEvent, because the collection handler hooks each added entry's
 * entryChangedEvent. saveToTable writes the entries back as rows.
 */
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    public abstract class CLayoutTable : INotifyPropertyChanged
    {
        /// <summary>
        /// Names of the columns holding the entry type text and the value text.
        /// </summary>
        protected string m_strTypeCoumnName;
        protected string m_strValueColumnName;

        private string m_strName;

        /// <summary>
        /// The allowed entry types; rows and type changes outside this list are rejected.
        /// </summary>
        public abstract IList<CLayoutEntryType> getPossibleLayoutEntryTypes();

        /// <summary>
        /// Subclasses return their own entry class. It must have a constructor taking (int, string,
        /// string, CLayoutTable), because the loading constructor creates rows through Activator
        /// with those arguments.
        /// </summary>
        protected virtual Type entryType
        {
            get
            {
                return typeof(CLayoutTableEntry);
            }
        }

        public event EventHandler layoutTableChangedEvent;
        protected void onLayoutTableChangedEvent()
        {
            if (layoutTableChangedEvent != null)
            {
                layoutTableChangedEvent(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Every change runs m_layoutEntries_CollectionChanged, which keeps entry subscriptions in
        /// step with the list.
        /// </summary>
        ObservableCollection<CLayoutTableEntry> m_layoutEntries = new ObservableCollection<CLayoutTableEntry>();
        public IList<CLayoutTableEntry> layoutEntries
        {
            get
            {
                return m_layoutEntries;
            }
        }

        public CBaseLayoutEngineDataModel dataModel { get; private set; }

        public CLayoutTable(string a_strTableName, string a_strTypeCoumnName, string a_strValueColumnName, CBaseLayoutEngineDataModel a_dataModel)
        {
            name = a_strTableName;
            dataModel = a_dataModel;
            m_strTypeCoumnName = a_strTypeCoumnName;
            m_strValueColumnName = a_strValueColumnName;
            // Subscribed before any entry is added, so added entries are always hooked.
            m_layoutEntries.CollectionChanged += m_layoutEntries_CollectionChanged;
        }        

        /// <summary>
        /// Moves entryChangedEvent subscriptions from removed items to added items, then reports
        /// the table as changed.
        /// </summary>
        void m_layoutEntries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {            
            if (e.OldItems != null)
            {
                foreach (CLayoutTableEntry item in e.OldItems)
                {
                    item.entryChangedEvent -= entry_entryChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (CLayoutTableEntry item in e.NewItems)
                {
                    item.entryChangedEvent += entry_entryChanged;
                }
            }

            onLayoutTableChangedEvent();
        }

        void entry_entryChanged(object sender, EventArgs e)
        {
            onLayoutTableChangedEvent();
        }

        /// <summary>
        /// These column checks run before the try block, so their messages are not extended; they
        /// already name the table.
        /// </summary>
        public CLayoutTable(CTurboDataTable a_table, string a_strTypeCoumnName, string a_strValueColumnName, CBaseLayoutEngineDataModel a_dataModel)
        {
            name = a_table.name;
            dataModel = a_dataModel;
            m_strTypeCoumnName = a_strTypeCoumnName;
            m_strValueColumnName = a_strValueColumnName;

            m_layoutEntries.CollectionChanged += m_layoutEntries_CollectionChanged;

            if (!a_table.containsColumn("ID"))
            {
                throw new Exception("Missing Column ID in Table :" + a_table.name);
            }

            if (!a_table.containsColumn(m_strTypeCoumnName))
            {
                throw new Exception("Missing Column:" + m_strTypeCoumnName + " in Table :" + a_table.name);
            }
            if (!a_table.containsColumn(m_strValueColumnName))
            {
                throw new Exception("Missing Column:" + m_strValueColumnName + " in Table :" + a_table.name);
            }

            try
            {
                // Row IDs are parsed as int but not checked for uniqueness.
                for (int i = 0; i < a_table.rowCount; i++)
                {
                    string strType = a_table.getItem(m_strTypeCoumnName, i);
                    int nID;
                    if (!int.TryParse(a_table.getItem("ID", i), out nID))
                    {
                        throw new Exception("ID is not a number in Row:" + i.ToString());
                    }
                    // Rows whose type text is exactly "Class" are skipped and are not written back
                    // by saveToTable.
                    if (strType != "Class")        //Workaround to ignore className in dummmy = index.gen Files
                    {
                        string strValue = a_table.getItem(m_strValueColumnName, i);
                        // The entry constructor parses the type and value text. Errors thrown
                        // inside it arrive wrapped in TargetInvocationException.
                        CLayoutTableEntry entry = (CLayoutTableEntry)Activator.CreateInstance(entryType, nID, strType, strValue, this);
                        if (a_table.containsColumn("CommentD"))
                        {
                            entry.commentD = a_table.getItem("CommentD", i);
                        }
                        // Entries of a disallowed type are not added, and the table reports the
                        // error.
                        if (!getPossibleLayoutEntryTypes().Contains(entry.layoutEntryType))
                        {
                            throw new Exception("The Type:" + entry.layoutEntryType + " is not allowed");
                        }
                        layoutEntries.Add(entry);
                    }
                }
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Rethrows with the table name added to the message and keeps the entry's real
                // error as the inner exception.
                throw new System.Reflection.TargetInvocationException(ex.Message + " in Table:" + a_table.name, ex.InnerException);
            }
            catch (Exception ex)
            {
                // Any other error is rethrown as a plain Exception carrying only the extended
                // message; the original exception is not attached.
                throw new Exception(ex.Message + " in Table:" + a_table.name);
            }
        }        

        /// <summary>
        /// Counts entries whose type equals the given one; returns 0 for an empty table.
        /// </summary>
        private int countEntriesWithType(CLayoutEntryType a_entryType)
        {
            int n = 0;
            foreach (CLayoutTableEntry entry in layoutEntries)
            {
                if (entry.layoutEntryType == a_entryType)
                {
                    n++;
                }
            }
            return n;
        }

        public string name
        {
            get
            {
                return m_strName;
            }
            // A new name raises both PropertyChanged and layoutTableChangedEvent; assigning the
            // same name raises nothing.
            set
            {
                if (m_strName != value)
                {
                    m_strName = value;                    
                    onPropertyChanged("name");
                    onLayoutTableChangedEvent();
                }
            }
        }
        public override string ToString()
        {
            return m_strName;
        }


        protected void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the first entry of that type in list order, or null if there is none.
        /// </summary>
        public CLayoutTableEntry getLayoutEntryByType(CLayoutEntryType a_layoutEntryType)
        {
            foreach (CLayoutTableEntry entry in m_layoutEntries)
            {
                if (entry.layoutEntryType == a_layoutEntryType)
                {
                    return entry;
                }
            }
            return null;
        }

        public bool containsLayoutEntry(CLayoutEntryType a_layoutEntryType)
        {
            foreach (CLayoutTableEntry entry in m_layoutEntries)
            {
                if (entry.layoutEntryType == a_layoutEntryType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The CommentD column is added at most once, and only if some entry has a non-empty
        /// comment. Rows with a comment then carry four cells and rows without one carry three.
        /// </summary>
        public virtual void saveToTable(CTurboDataTable a_table)
        {
            foreach (CLayoutTableEntry entry in layoutEntries)
            {
                if (!string.IsNullOrEmpty(entry.commentD))
                {
                    a_table.addColumn("CommentD");
                    break;
                }
            }
            foreach (CLayoutTableEntry entry in layoutEntries)
            {
                a_table.addRow(entry.getAsTableRow());
            }
        }
    }
}
