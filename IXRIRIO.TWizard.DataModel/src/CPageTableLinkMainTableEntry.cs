namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// The _MAIN setting that names the page the wizard starts with.
    /// </summary>
    public class CPageTableLinkMainTableEntry : CMainTableEntry
    {
        private CPageTableLink m_link;

        public CPageTableLinkMainTableEntry(string a_strID, CPageTableLink a_link) : base(a_strID, null)
        {
            m_link = a_link;
        }

        public CPageTableLink link
        {
            get { return m_link; }
            set
            {
                if (m_link != value)
                {
                    m_link = value;
                    onPropertyChanged("link");
                    onPropertyChanged("value");
                }
            }
        }

        public override string value
        {
            get { return m_link == null ? "" : m_link.ToString(); }
        }
    }
}
