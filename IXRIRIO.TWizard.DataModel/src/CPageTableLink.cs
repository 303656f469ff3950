namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// A link to a page by its name. The page is looked up in the model the first time it is
    /// asked for (so a link may name a page that is loaded after it), and kept from then on, so
    /// the link follows the page when it is renamed.
    /// </summary>
    public class CPageTableLink
    {
        private CTWizardDataModel m_dataModel;
        private string m_strLinkName;
        private CPageTable m_link;

        public CPageTableLink(CTWizardDataModel a_dataModel)
        {
            m_dataModel = a_dataModel;
        }

        public CPageTableLink(CTWizardDataModel a_dataModel, string a_strLinkName) : this(a_dataModel)
        {
            m_strLinkName = a_strLinkName;
        }

        /// <summary>
        /// null when no page of the name is in the model.
        /// </summary>
        public CPageTable link
        {
            get
            {
                if (m_link == null && !string.IsNullOrEmpty(m_strLinkName))
                {
                    m_link = m_dataModel.getPageFromName(m_strLinkName);
                }
                return m_link;
            }
            set
            {
                m_link = value;
                m_strLinkName = value == null ? null : value.name;
            }
        }

        public override string ToString()
        {
            return link != null ? link.name : (m_strLinkName ?? "");
        }
    }
}
