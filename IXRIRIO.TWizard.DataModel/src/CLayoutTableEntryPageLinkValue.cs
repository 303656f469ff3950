using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// The value of a NextPage entry: a link to the page named in the value column.
    /// </summary>
    public class CLayoutTableEntryPageLinkValue : CLayoutTableEntryValue
    {
        CPageTableLink m_pageLink;

        public override object entryValue
        {
            get
            {
                return m_pageLink;
            }
            set
            {
                if (m_pageLink != value)
                {
                    m_pageLink = (CPageTableLink)value;
                    onPropertyChanged("entryValue");
                }
            }
        }

        public override string ToString()
        {
            return m_pageLink == null ? "" : m_pageLink.ToString();
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            entryValue = new CPageTableLink((CTWizardDataModel)a_parentLayoutTable.dataModel, a_strValue);
        }
    }
}
