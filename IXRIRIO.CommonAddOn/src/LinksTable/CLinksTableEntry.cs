/*
 * Pairs a symbolic name with a CTroDBLink and raises PropertyChanged when either changes. Changes
 * made inside the current link object are reported as "link" too.
 */
using System.ComponentModel;

namespace IXRIRIO.CommonAddOn.LinksTable
{
    public class CLinksTableEntry: INotifyPropertyChanged
    {
        private string m_strSymbolicName = "";
        /// <summary>
        /// The symbolic Name of a link as e.g configured in the .DB
        /// </summary>
        public string symbolicName
        {
            get { return m_strSymbolicName; }
            set { if (m_strSymbolicName != value) { m_strSymbolicName = value; onPropertyChanged("symbolicName"); } }
        }

        private CTroDBLink m_strLink = new CTroDBLink();
        /// <summary>
        /// The link-parameter of CLinksTableEntry
        /// Will be set to for instance &10
        /// </summary>
        public CTroDBLink link
        {
            get { return m_strLink; }
            // Compares by reference; the handler is moved from the old link to the new one so only
            // the current link's changes are forwarded, and a null link is allowed.
            set { if (m_strLink != value) 
                {
                    if (m_strLink != null)
                        m_strLink.PropertyChanged -= m_strLink_PropertyChanged;
                    m_strLink = value;
                    if (m_strLink!=null)
                        m_strLink.PropertyChanged += m_strLink_PropertyChanged;
                    onPropertyChanged("link"); 
                } 
            }
        }

        /// <summary>
        /// Each inner notification, such as rawLink, isTreeLink or linkID, is re-raised as "link",
        /// so one rawLink edit yields three of them.
        /// </summary>
        void m_strLink_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            onPropertyChanged("link");
        }

        private void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
