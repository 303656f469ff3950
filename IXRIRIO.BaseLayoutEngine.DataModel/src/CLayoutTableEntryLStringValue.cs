/*
 * Entry value holding a localizable CLString; changes inside the string are forwarded as
 * entryValue changes.
 */
using System.ComponentModel;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    public class CLayoutTableEntryLStringValue : CLayoutTableEntryValue
    {
        CLString m_strText;

        public override object entryValue
        {
            get
            {
                return m_strText;
            }
            // Moves the subscription from the old CLString to the new one, so only the current
            // string raises changes.
            set
            {
                if (m_strText != (CLString)value)
                {
                    if (m_strText != null)
                    {
                        m_strText.PropertyChanged -= m_strText_PropertyChanged;
                    }

                    m_strText = (CLString)value;
                    
                    if (m_strText != null)
                    {
                        m_strText.PropertyChanged += m_strText_PropertyChanged;
                    }
                    onPropertyChanged("entryValue");
                }
            }
        }

        /// <summary>
        /// Forwards display and language changes of the held string.
        /// </summary>
        void m_strText_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            onPropertyChanged("entryValue");
        }

        public override string ToString()
        {
            if (m_strText != null)
            {
                return m_strText.displayValue;
            }
            return "{null}";
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            // Without a data model there is no resource manager, so the value is left unchanged
            // (null on a fresh object).
            if (a_parentLayoutTable.dataModel != null)
            {
                entryValue = new CLString(a_strValue, a_parentLayoutTable.dataModel.rm);
            }
        }

        /// <summary>
        /// Returns the raw text, so a keyed value is saved as "$key" and not as its current
        /// translation.
        /// </summary>
        public override string getValueColumnText()
        {
            if (m_strText == null)
            {
                return string.Empty;
            }
            return m_strText.rawValue;            
        }
    }
}
