using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// A wizard definition: the _MAIN table, the links table of the device family, and the
    /// pages, choices and panels. A table is a page when it has a Class row, a choice when it
    /// has a Default column, and a panel otherwise. Links tables are kept per family
    /// ("_LINKS_" + family, else "_LINKS"), as the same wizard can serve families whose devices
    /// hold the parameters under other IDs; the tables of other families are written back as
    /// they were read.
    /// </summary>
    public class CTWizardDataModel : CBaseLayoutEngineDataModel
    {
        private const string LINKS_TABLE_NAME = "_LINKS";

        private string m_strLinksTableName = LINKS_TABLE_NAME;
        private List<CTurboDataTable> m_otherLinksTables = new List<CTurboDataTable>();

        public CMainTable mainTable { get; private set; }
        public CLinksTable linksTable { get; private set; }
        public string family { get; private set; }

        public void loadFromDataset(CTurboDataSet a_dataset, string a_strFamily)
        {
            family = a_strFamily;
            m_otherLinksTables.Clear();
            mainTable = null;
            linksTable = null;
            m_strLinksTableName = LINKS_TABLE_NAME + "_" + a_strFamily;
            if (a_dataset.getTable(m_strLinksTableName) == null)
            {
                m_strLinksTableName = LINKS_TABLE_NAME;
            }

            loadFromDataset(a_dataset);

            if (mainTable == null) { mainTable = new CMainTable(this); }
            if (linksTable == null) { linksTable = new CLinksTable(createLinksTable(m_strLinksTableName)); }
        }

        private static CTurboDataTable createLinksTable(string a_strName)
        {
            CTurboDataTable table = new CTurboDataTable(a_strName);
            table.addColumn("ID");
            table.addColumn("Link");
            return table;
        }

        protected override bool loadTable(CTurboDataTable a_table)
        {
            if (a_table.name == CMainTable.TABLE_NAME)
            {
                mainTable = new CMainTable(a_table, this);
                return true;
            }
            if (a_table.name == m_strLinksTableName)
            {
                linksTable = new CLinksTable(a_table);
                return true;
            }
            if (a_table.name.StartsWith(LINKS_TABLE_NAME))
            {
                m_otherLinksTables.Add(cloneTable(a_table));
                return true;
            }
            string strPageClassName = CPageTable.getPageClassName(a_table);
            if (strPageClassName != null)
            {
                layoutTables.Add(CPageTable.create(a_table, strPageClassName, this));
                return true;
            }
            if (a_table.containsColumn("Default"))
            {
                layoutTables.Add(new CChoiceTable(a_table, this));
                return true;
            }
            if (a_table.containsColumn("ElementType"))
            {
                layoutTables.Add(new CPanelTable(a_table, this));
                return true;
            }
            return false;
        }

        public void saveToDataset(CTurboDataSet a_dataset)
        {
            if (m_languageTable != null)
            {
                a_dataset.addTable(cloneTable(m_languageTable));
            }

            CTurboDataTable mainTurboTable = new CTurboDataTable(CMainTable.TABLE_NAME);
            mainTable.saveToTable(mainTurboTable);
            a_dataset.addTable(mainTurboTable);

            CTurboDataTable linksTurboTable = new CTurboDataTable(m_strLinksTableName);
            linksTable.saveToTable(linksTurboTable);
            a_dataset.addTable(linksTurboTable);
            foreach (CTurboDataTable table in m_otherLinksTables)
            {
                a_dataset.addTable(cloneTable(table));
            }

            foreach (CLayoutTable layoutTable in layoutTables)
            {
                CTurboDataTable table = new CTurboDataTable(layoutTable.name);
                layoutTable.saveToTable(table);
                a_dataset.addTable(table);
            }
        }

        public CPageTable getPageFromName(string a_strName)
        {
            return getLayoutTableFromName(a_strName) as CPageTable;
        }

        public CChoiceTable getChoiceFromName(string a_strName)
        {
            return getLayoutTableFromName(a_strName) as CChoiceTable;
        }
    }
}
