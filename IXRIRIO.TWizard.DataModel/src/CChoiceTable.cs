using System;
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// A choice offered on a page: each entry is one option, and the option's ID is the value of
    /// the choice. The table's Default column marks the option chosen at the start with "True".
    /// currentValue is the option chosen now; the wizard's conditions read it by the table's name.
    /// </summary>
    public class CChoiceTable : CLayoutTable
    {
        private int m_nDefaultValue;
        private int m_nCurrentValue;

        public CChoiceTable(string a_strTableName, CTWizardDataModel a_dataModel) : base(a_strTableName, "ElementType", "ElementValue", a_dataModel)
        {
        }

        public CChoiceTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, "ElementType", "ElementValue", a_dataModel)
        {
            for (int i = 0; i < a_table.rowCount; i++)
            {
                if (a_table.getItem("Default", i) == "True")
                {
                    m_nDefaultValue = int.Parse(a_table.getItem("ID", i));
                }
            }
            m_nCurrentValue = m_nDefaultValue;
        }

        public int defaultValue
        {
            get { return m_nDefaultValue; }
            set
            {
                if (m_nDefaultValue != value)
                {
                    m_nDefaultValue = value;
                    onPropertyChanged("defaultValue");
                    onLayoutTableChangedEvent();
                }
            }
        }

        public int currentValue
        {
            get { return m_nCurrentValue; }
            set
            {
                if (m_nCurrentValue != value)
                {
                    m_nCurrentValue = value;
                    onPropertyChanged("currentValue");
                }
            }
        }

        /// <summary>
        /// The choice as its table is written: one row an option.
        /// </summary>
        public CTurboDataTable table
        {
            get
            {
                CTurboDataTable choiceTable = new CTurboDataTable(name);
                saveToTable(choiceTable);
                return choiceTable;
            }
        }

        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_CHOICE_ENTRY_TYPES;
        }

        private static readonly CLayoutEntryType[] ALLOWED_CHOICE_ENTRY_TYPES = new CLayoutEntryType[] {
            CLayoutEntryType.Text, CLayoutEntryType.MarkdownText, CLayoutEntryType.Image, CLayoutEntryType.Border,
            CLayoutEntryType.ScrollViewer, CLayoutEntryType.StackPanel, CLayoutEntryType.DockPanel,
            CLayoutEntryType.WrapPanel, CLayoutEntryType.OverlapPanel, CLayoutEntryType.TablePanel,
            CLayoutEntryType.Rectangle, CLayoutEntryType.Ellipse, CLayoutEntryType.Line, CLayoutEntryType.Viewbox
        };

        protected override Type entryType
        {
            get { return typeof(CTWizardLayoutTableEntry); }
        }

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
            a_table.addColumn("Default");
            if (bComments) { a_table.addColumn("CommentD"); }
            for (int i = 0; i < entriesTable.rowCount; i++)
            {
                string strDefault = (entriesTable.getItem("ID", i) == m_nDefaultValue.ToString()) ? "True" : "False";
                if (bComments)
                {
                    a_table.addRow(entriesTable.getItem("ID", i), entriesTable.getItem("ElementType", i), entriesTable.getItem("ElementValue", i), strDefault, entriesTable.getItem("CommentD", i));
                }
                else
                {
                    a_table.addRow(entriesTable.getItem("ID", i), entriesTable.getItem("ElementType", i), entriesTable.getItem("ElementValue", i), strDefault);
                }
            }
        }
    }
}
