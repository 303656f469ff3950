/*
 * Holds the symbolic-name-to-link entries of a _LINKS table and keeps a name lookup dictionary in
 * step with them. The entries live in an ObservableCollection, and any add, remove or property
 * change of an entry rebuilds the dictionary from scratch and raises linksTableChangedEvent. Rows
 * are loaded from a CTurboDataTable's ID and Link columns and written back the same way by
 * saveToTable.
 */
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace IXRIRIO.CommonAddOn.LinksTable
{
    public class CLinksTable
    {
        #region Events
        public event EventHandler linksTableChangedEvent;

        private void onLinksTableChangedEvent()
        {
            if(linksTableChangedEvent!=null)
                linksTableChangedEvent(this, EventArgs.Empty);
        }
        #endregion
        #region Private Fields
        private ObservableCollection<CLinksTableEntry> m_links = new ObservableCollection<CLinksTableEntry>();
        /// <summary>
        /// Derived from m_links by rebuildDict; when two entries share a symbolic name, the one
        /// earlier in m_links is kept.
        /// </summary>
        private Dictionary<string, CLinksTableEntry> m_linksDict = new Dictionary<string, CLinksTableEntry>();
        #endregion
        /// <summary>
        /// Converts a _LINKS Table CTurboDataTable into a CLinksTable
        /// </summary>
        /// <param name="a_table"></param>
        public CLinksTable(CTurboDataTable a_table)
        {
            if (!a_table.containsColumn("ID"))
            {
                throw new Exception("Missing ID Column in _LINKS Table!");
            }

            if (!a_table.containsColumn("Link"))
            {
                throw new Exception("Missing Link Column in _LINKS Table!");
            }

            for (int i = 0; i < a_table.rowCount; i++)
            {
                string strSymbolicName = a_table.getItem("ID", i);
                string strLink = a_table.getItem("Link", i);
                CLinksTableEntry l = new CLinksTableEntry();
                l.symbolicName = strSymbolicName;
                // Setting rawLink validates the text, so a malformed Link cell makes the
                // constructor throw.
                l.link = new CTroDBLink() { rawLink = strLink };
                m_links.Add(l);

                l.PropertyChanged += entry_PropertyChanged;
            }

            rebuildDict();

            // Attached after loading so the rows added above do not each trigger a rebuild.
            m_links.CollectionChanged += m_links_CollectionChanged;
        }

        private void m_links_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rebuilds first, then moves handlers; entries added to the collection are hooked up
            // so later edits of their name or link also rebuild.
            rebuildDict();

            if (e.OldItems != null)
            {
                foreach (CLinksTableEntry entry in e.OldItems)
                {
                    entry.PropertyChanged -= entry_PropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (CLinksTableEntry entry in e.NewItems)
                {
                    entry.PropertyChanged += entry_PropertyChanged;
                }
            }
        }

        void entry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            rebuildDict();
        }

        private void rebuildDict()
        {
            // Cleared and refilled on every change, so edits made directly to linksDict are lost
            // at the next rebuild.
            m_linksDict.Clear();
            foreach (CLinksTableEntry e in m_links)
            {
                if (!m_linksDict.ContainsKey(e.symbolicName))
                {
                    m_linksDict.Add(e.symbolicName, e);
                }
            }
            onLinksTableChangedEvent();
        }

        /// <summary>
        /// Exposes the observable collection itself, so adding or removing through this list
        /// updates linksDict.
        /// </summary>
        public IList<CLinksTableEntry> links {
            get { return m_links; }
        }
        public Dictionary<string,CLinksTableEntry> linksDict
        {
            get { return m_linksDict; }
        }
        /// <summary>
        /// Save the LinksTable values into a .DB
        /// </summary>
        /// <param name="a_table"></param>
        public void saveToTable(CTurboDataTable a_table)
        {
            // Adds the two columns and then one row per entry in collection order, the shape the
            // constructor reads back.
            a_table.addColumn("ID");
            a_table.addColumn("Link");
            foreach (CLinksTableEntry entry in links)
            {
                a_table.addRow(new string[] { entry.symbolicName, entry.link.rawLink });
            }
        }
    }
}
