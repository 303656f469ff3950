using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// The value of a Choice entry: the choice table named in the value column. As with panel
    /// links, the name is looked up again whenever the model's tables change, so a choice that
    /// is loaded after the page is found as well.
    /// </summary>
    public class CLayoutTableEntryChoiceValue : CLayoutTableEntryValue
    {
        string m_strLinkedString;
        CChoiceTable m_link;
        CTWizardDataModel m_dataModel;

        public override object entryValue
        {
            get
            {
                return m_link;
            }
            set
            {
                if (m_link != value)
                {
                    m_link = (CChoiceTable)value;
                    if (m_link != null)
                    {
                        m_strLinkedString = m_link.name;
                    }
                    onPropertyChanged("entryValue");
                }
            }
        }

        public override string ToString()
        {
            return m_link != null ? m_link.name : (m_strLinkedString ?? "");
        }

        public override string getValueColumnText()
        {
            return ToString();
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            m_dataModel = (CTWizardDataModel)a_parentLayoutTable.dataModel;
            m_strLinkedString = a_strValue;
            entryValue = m_dataModel.getChoiceFromName(m_strLinkedString);
            m_dataModel.layoutTables.CollectionChanged += (s, e) =>
            {
                if (m_link == null && !string.IsNullOrEmpty(m_strLinkedString))
                {
                    entryValue = m_dataModel.getChoiceFromName(m_strLinkedString);
                }
            };
        }
    }
}
