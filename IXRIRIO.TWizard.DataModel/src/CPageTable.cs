using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// One wizard page. Its table holds a "Class" row (ignored by the layout table) that names
    /// the kind of page, e.g. "COnlinePage" for a COnlinePageTable, followed by the page's
    /// entries: its settings and, for pages the user sees, its content.
    /// </summary>
    public abstract class CPageTable : CLayoutTable
    {
        private const string CLASS_ROW_TYPE = "Class";

        /// <summary>
        /// The kinds of page a wizard can hold.
        /// </summary>
        public static readonly IList<Type> PAGE_TABLE_TYPES = new Type[]
        {
            typeof(CUserPageTable), typeof(COnlinePageTable), typeof(CDirPageTable), typeof(CResetLayoutPageTable)
        };

        /// <summary>
        /// The entries every page may hold.
        /// </summary>
        private static readonly CLayoutEntryType[] PAGE_ENTRY_TYPES = new CLayoutEntryType[] {
            CTWizardLayoutEntryType.PageID, CTWizardLayoutEntryType.NextPage, CTWizardLayoutEntryType.PrevPage,
            CTWizardLayoutEntryType.AutoNext
        };

        private IList<CLayoutEntryType> m_possibleLayoutEntryTypes;

        protected CPageTable(string a_strTableName, CTWizardDataModel a_dataModel) : base(a_strTableName, "ElementType", "ElementValue", a_dataModel)
        {
        }

        protected CPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, "ElementType", "ElementValue", a_dataModel)
        {
        }

        /// <summary>
        /// The entries this kind of page adds to those of every page.
        /// </summary>
        protected abstract IList<CLayoutEntryType> pageEntryTypes { get; }

        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            if (m_possibleLayoutEntryTypes == null)
            {
                m_possibleLayoutEntryTypes = PAGE_ENTRY_TYPES.Concat(pageEntryTypes).ToArray();
            }
            return m_possibleLayoutEntryTypes;
        }

        protected override Type entryType
        {
            get { return typeof(CTWizardLayoutTableEntry); }
        }

        /// <summary>
        /// The name written in the Class row: the table's class name without "Table".
        /// </summary>
        public string pageClassName
        {
            get { return GetType().Name.Substring(0, GetType().Name.Length - "Table".Length); }
        }

        /// <summary>
        /// The page class that a table names in its Class row, or null when it has none.
        /// </summary>
        internal static string getPageClassName(CTurboDataTable a_table)
        {
            if (!a_table.containsColumn("ElementType")) { return null; }
            for (int i = 0; i < a_table.rowCount; i++)
            {
                if (a_table.getItem("ElementType", i) == CLASS_ROW_TYPE)
                {
                    return a_table.getItem("ElementValue", i);
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the page of the kind that the table's Class row names; an unknown kind throws.
        /// </summary>
        internal static CPageTable create(CTurboDataTable a_table, string a_strPageClassName, CTWizardDataModel a_dataModel)
        {
            Type pageTableType = PAGE_TABLE_TYPES.FirstOrDefault(t => t.Name == a_strPageClassName + "Table");
            if (pageTableType == null)
            {
                throw new Exception("Unknown page class:" + a_strPageClassName + " in Table:" + a_table.name);
            }
            return (CPageTable)Activator.CreateInstance(pageTableType, a_table, a_dataModel);
        }

        /// <summary>
        /// Writes the Class row first, then the entries as the layout table writes them.
        /// </summary>
        public override void saveToTable(CTurboDataTable a_table)
        {
            CTurboDataTable entriesTable = new CTurboDataTable(a_table.name);
            entriesTable.addColumn("ID");
            entriesTable.addColumn("ElementType");
            entriesTable.addColumn("ElementValue");
            base.saveToTable(entriesTable);

            bool bComments = entriesTable.containsColumn("CommentD");
            a_table.addColumn("ID");
            a_table.addColumn("ElementType");
            a_table.addColumn("ElementValue");
            if (bComments) { a_table.addColumn("CommentD"); }

            if (bComments) { a_table.addRow("0", CLASS_ROW_TYPE, pageClassName, ""); }
            else { a_table.addRow("0", CLASS_ROW_TYPE, pageClassName); }
            for (int i = 0; i < entriesTable.rowCount; i++)
            {
                a_table.addRow(entriesTable.getRowCopy(i));
            }
        }
    }
}
