/*
 * Builds an abstract layout model from a turbo dataset: an observable list of layout tables plus a
 * language resource manager. loadFromDataset clears the old state and copies the "_LANGUAGE" table
 * into a new resource manager. It then passes every other table to the subclass's loadTable. Each
 * table added to the list has its change event hooked, so both list edits and edits inside a table
 * raise modelChangedEvent.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    public abstract class CBaseLayoutEngineDataModel
    {
        private CBaseLanguageResourceManager m_rm;
        protected CTurboDataTable m_languageTable;

        protected abstract bool loadTable(CTurboDataTable a_table);

        public CBaseLanguageResourceManager rm
        {
            get { return m_rm; }
            protected set { m_rm = value; }
        }

        public ObservableCollection<CLayoutTable> layoutTables
        {
            get { return m_layoutTables; }
        }
        private ObservableCollection<CLayoutTable> m_layoutTables = new ObservableCollection<CLayoutTable>();

        public CBaseLayoutEngineDataModel()
        {
            m_layoutTables.CollectionChanged += m_layoutTables_CollectionChanged;
        }

        /// <summary>
        /// Unhooks removed tables before hooking added ones, so a table taken out of the list no
        /// longer raises model changes. ObservableCollection.Clear reports a Reset with null
        /// OldItems, so tables removed that way are not unhooked here.
        /// </summary>
        private void m_layoutTables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (CLayoutTable table in e.OldItems)
                {
                    table.layoutTableChangedEvent -= table_layoutTableChangedEvent;
                }
            }
            if (e.NewItems != null)
            {
                foreach (CLayoutTable table in e.NewItems)
                {
                    table.layoutTableChangedEvent += table_layoutTableChangedEvent;
                }
            }
            onModelChanged();
        }

        void table_layoutTableChangedEvent(object sender, EventArgs e)
        {
            onModelChanged();
        }
        /// <summary>
        /// Shared by list changes, per-table changes and subclasses, so listeners get one event
        /// type for any edit.
        /// </summary>
        protected void onModelChanged()
        {
            if (modelChangedEvent != null)
            {
                modelChangedEvent(this, EventArgs.Empty);
            }
        }
        public event EventHandler modelChangedEvent;

        /// <summary>
        /// The language table is loaded before the loop, so rm already exists when loadTable runs
        /// for the other tables.
        /// </summary>
        public virtual void loadFromDataset(CTurboDataSet a_dataset)
        {
            rm = null;
            layoutTables.Clear();

            CTurboDataTable languageTable = a_dataset.getTable(name: "_LANGUAGE");
            if (languageTable != null)
            {
                m_languageTable = cloneTable(languageTable);
                rm = new CBaseLanguageResourceManager(m_languageTable);
            }

            for (int i = 0; i < a_dataset.tableCount; i++)
            {
                CTurboDataTable table = a_dataset.getTable(i);
                // Language tables are skipped here because they were already handled above; a
                // subclass overriding isLanguageTable changes which tables skip loadTable.
                if (!isLanguageTable(table))
                {
                    if (!loadTable(table))
                    {
                        // Loading stops at the first table loadTable rejects, and any tables it
                        // had already added stay in layoutTables.
                        throw new Exception(message: "Unknown Table a_type:" + table.name);
                    }
                }
            }
        }
        protected virtual bool isLanguageTable(CTurboDataTable a_table)
        {
            return a_table.name == "_LANGUAGE";
        }
        /// <summary>
        /// Builds a new table with the same name and column names, then adds each row through
        /// getRowCopy; columns go first so every added row matches the column set.
        /// </summary>
        protected CTurboDataTable cloneTable(CTurboDataTable a_TurboDataTable)
        {
            CTurboDataTable newTable = new CTurboDataTable(name: a_TurboDataTable.name);
            for (int i = 0; i < a_TurboDataTable.columnCount; i++)
            {
                newTable.addColumn(a_TurboDataTable.getColumnName(i));
            }
            for (int i = 0; i < a_TurboDataTable.rowCount; i++)
            {
                newTable.addRow(a_TurboDataTable.getRowCopy(i));
            }
            return newTable;
        }


        /// <summary>
        /// Linear search that returns the first table whose name matches exactly, or null when none
        /// does.
        /// </summary>
        public CLayoutTable getLayoutTableFromName(string a_strName)
        {
            foreach (CLayoutTable table in layoutTables)
            {
                if (table.name == a_strName) { return table; }
            }
            return null;
        }
        /// <summary>
        /// Returns null both when no table has the name and when the match is not a CPanelTable.
        /// </summary>
        public CPanelTable getPanelFromName(string a_strName)
        {
            return getLayoutTableFromName(a_strName: a_strName) as CPanelTable;
        }
    }
}
