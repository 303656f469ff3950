/*
 * Holds a text that is either stored literally or, when it starts with "$", is a key into a
 * CBaseLanguageResourceManager whose string is shown instead. displayValue reads and writes
 * through the manager in the keyed case, and a language switch raises a displayValue change so
 * bound views refresh. makeVariant moves the literal text into the manager under a key, and
 * makeInvariant copies the resolved text back into the literal.
 */
using System.ComponentModel;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    public class CLString : INotifyPropertyChanged
    {
        /// <summary>
        /// Resource manager used to resolve and store keyed texts; the constructor subscribes to
        /// its language event, so it must not be null.
        /// </summary>
        CBaseLanguageResourceManager m_rm;
        /// <summary>
        /// Either the literal text or "$" followed by the key in the manager.
        /// </summary>
        string m_strValue;
        bool m_bIsInvariant = true;

        /// <summary>
        /// The value must not be null, because checkIsInvariant calls StartsWith on it.
        /// </summary>
        public CLString(string a_strValue, CBaseLanguageResourceManager a_rm)
        {
            m_strValue = a_strValue;
            m_rm = a_rm;
            m_rm.languageChangedEvent += m_rm_languageChangedEvent;
            checkIsInvariant();
        }

        /// <summary>
        /// The key does not change with the language, only the text it resolves to, so only
        /// displayValue is reported.
        /// </summary>
        void m_rm_languageChangedEvent(object sender, System.EventArgs e)
        {
            onPropertyChanged("displayValue");
        }

        public bool isInvariant
        {
            get
            {
                return m_bIsInvariant;
            }
            // Raises all three dependent notifications, because isVariant and displayValue are
            // both derived from this flag.
            private set
            {
                if (value != m_bIsInvariant)
                {
                    m_bIsInvariant = value;
                    onPropertyChanged("isInvariant");
                    onPropertyChanged("isVariant");
                    onPropertyChanged("displayValue");
                }
            }
        }

        public bool isVariant
        {
            get
            {
                return !isInvariant;
            }
        }

        /// <summary>
        /// For a raw value of "$42" this returns m_rm.getString("42"); for "Hello" it returns
        /// "Hello".
        /// </summary>
        public string displayValue
        {
            get
            {
                if (m_bIsInvariant)
                {
                    return m_strValue;
                }
                else
                {
                    return m_rm.getString(m_strValue.Substring(1));
                }                
            }
            // In the keyed case the raw value keeps its "$key" form and only the manager's entry
            // for the current language is changed.
            set
            {
                if (isInvariant)
                {
                    m_strValue = value;
                }
                else
                {
                    m_rm.setString(m_strValue.Substring(1), value);
                }
                onPropertyChanged("displayValue");
            }
        }

        public string rawValue
        {
            get
            {
                return m_strValue;
            }
        }

        public CBaseLanguageResourceManager rm
        {
            get
            {
                return m_rm;
            }
        }

        private void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
            }
        }

        /// <summary>
        /// Only a leading "$" marks a keyed text; "a$b" stays literal.
        /// </summary>
        private void checkIsInvariant()
        {
            isInvariant = !m_strValue.StartsWith("$");
        }

        /// <summary>
        /// With an empty or null key, a fresh number from the manager is used, so "Hello" becomes
        /// "$17" if 17 is the next free ID. An existing entry under the key is kept, so an existing
        /// translation is not overwritten by the current text.
        /// </summary>
        public void makeVariant(string a_strKey)
        {
            string newIDNr = a_strKey;
            if (string.IsNullOrEmpty(newIDNr))
            {
                newIDNr = m_rm.getNextFreeIDNr().ToString();
            }
            if (!m_rm.containsString(newIDNr))
            {
                m_rm.setString(newIDNr, m_strValue);
            }
            m_bIsInvariant = false;
            m_strValue = "$" + newIDNr;
            onPropertyChanged("isInvariant");
            onPropertyChanged("isVariant");
            onPropertyChanged("displayValue");
        }

        /// <summary>
        /// Substring(1) drops the leading "$", so this expects the value to be keyed. The text for
        /// the current language becomes the literal value, and the key stays in the manager.
        /// </summary>
        public void makeInvariant()
        {
            m_bIsInvariant = true;
            m_strValue = m_rm.getString(m_strValue.Substring(1));
            onPropertyChanged("isInvariant");
            onPropertyChanged("isVariant");
            onPropertyChanged("displayValue");
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }
}
