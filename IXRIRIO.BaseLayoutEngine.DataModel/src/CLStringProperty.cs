/*
 * Exposes a CLString as a CProperty whose Value is the raw text, so a keyed text is stored as
 * "$key" and not as its translation. Any change of the wrapped string, including a language
 * switch, is forwarded as a "Value" change.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    public class CLStringProperty : CProperty
    {
        CLString m_lstring;

        public CLStringProperty(CLString a_lstring)
        {
            m_lstring = a_lstring;
            m_lstring.PropertyChanged += m_lstring_PropertyChanged;
        }

        void m_lstring_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            onPropertyChanged("Value");
        }

        /// <summary>
        /// Read-only: assigning throws NotSupportedException, so edits must go through lstring.
        /// </summary>
        public override string Value
        {
            get
            {               
                return m_lstring.rawValue;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public CLString lstring
        {
            get
            {                
                return m_lstring;
            }
        }

        /// <summary>
        /// The property type name has its underscores turned into dots, and a value containing ';'
        /// is quoted so splitProperties keeps it whole. A type A_B with raw value x;y gives
        /// A.B="x;y".
        /// </summary>
        public override string ToString()
        {
            string strValue = m_lstring.rawValue;
            if (strValue == null)
            {
                strValue = "";
            }
            if (strValue.Contains(';'))
            {
                strValue = "\"" + strValue + "\"";
            }
            return propertyType.ToString().Replace("_", ".") + "=" + strValue;
        }

        /// <summary>
        /// A keyed value such as "$3" counts as present even if the manager has no text for it.
        /// </summary>
        public override bool hasValue
        {
            get
            {
                return !string.IsNullOrEmpty(m_lstring.rawValue);
            }
        }        
    }
}
