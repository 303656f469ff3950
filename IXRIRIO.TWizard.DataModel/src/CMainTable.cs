using System.Collections.ObjectModel;
using System.Linq;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// The wizard's _MAIN table (columns ID and Value): its title, where it stands on the tool
    /// bar, the command that opens it and the page it starts with. Settings that the file does
    /// not hold read as empty.
    /// </summary>
    public class CMainTable : ObservableCollection<CMainTableEntry>
    {
        internal const string TABLE_NAME = "_MAIN";

        private static readonly string[] LANGUAGE_STRING_IDS = { "Title", "ToolBarTitle", "ToolTip" };
        private static readonly string[] TEXT_IDS = { "ToolBarName", "Order", "ToolBarIcon", "CommandName" };
        private const string START_PAGE_ID = "StartPage";

        private CTWizardDataModel m_dataModel;

        public CMainTable(CTWizardDataModel a_dataModel)
        {
            m_dataModel = a_dataModel;
            foreach (string strID in LANGUAGE_STRING_IDS)
            {
                Add(new CLanguageStringMainTableEntry(strID, "", m_dataModel.rm));
            }
            foreach (string strID in TEXT_IDS)
            {
                Add(new CMainTableEntry(strID, ""));
            }
            Add(new CPageTableLinkMainTableEntry(START_PAGE_ID, new CPageTableLink(m_dataModel)));
        }

        public CMainTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : this(a_dataModel)
        {
            for (int i = 0; i < a_table.rowCount; i++)
            {
                string strID = a_table.getItem("ID", i);
                string strValue = a_table.getItem("Value", i);
                CMainTableEntry entry = getEntry(strID);
                if (LANGUAGE_STRING_IDS.Contains(strID))
                {
                    this[IndexOf(entry)] = new CLanguageStringMainTableEntry(strID, strValue, m_dataModel.rm);
                }
                else if (strID == START_PAGE_ID)
                {
                    ((CPageTableLinkMainTableEntry)entry).link = new CPageTableLink(m_dataModel, strValue);
                }
                else if (entry != null)
                {
                    entry.value = strValue;
                }
                else
                {
                    Add(new CMainTableEntry(strID, strValue));
                }
            }
        }

        private CMainTableEntry getEntry(string a_strID)
        {
            return this.FirstOrDefault(e => e.id == a_strID);
        }

        public CLString title { get { return ((CLanguageStringMainTableEntry)getEntry("Title")).lstring; } }
        public CLString toolBarTitle { get { return ((CLanguageStringMainTableEntry)getEntry("ToolBarTitle")).lstring; } }
        public CLString toolTip { get { return ((CLanguageStringMainTableEntry)getEntry("ToolTip")).lstring; } }
        public string toolBarName { get { return getEntry("ToolBarName").value; } }
        public string order { get { return getEntry("Order").value; } }
        public string toolBarIcon { get { return getEntry("ToolBarIcon").value; } }
        public string commandName { get { return getEntry("CommandName").value; } }

        public CPageTableLink startPage
        {
            get { return ((CPageTableLinkMainTableEntry)getEntry(START_PAGE_ID)).link; }
            set { ((CPageTableLinkMainTableEntry)getEntry(START_PAGE_ID)).link = value; }
        }

        public void saveToTable(CTurboDataTable a_table)
        {
            a_table.addColumn("ID");
            a_table.addColumn("Value");
            foreach (CMainTableEntry entry in this)
            {
                a_table.addRow(entry.id, entry.value);
            }
        }
    }
}
