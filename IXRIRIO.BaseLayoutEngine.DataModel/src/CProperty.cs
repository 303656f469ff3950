/*
 * Holds one layout property as a type paired with a string value, and raises PropertyChanged only
 * when a setter actually changes the stored field. ToString renders the pair as name=value:
 * underscores in the name become dots, and a value containing a semicolon is quoted. For example,
 * DockPanel_Dock with value a;b becomes DockPanel.Dock="a;b".
 */
using System;
using System.ComponentModel;
using System.Linq;


namespace IXRIRIO.BaseLayoutEngine.DataModel {
    public class CProperty : INotifyPropertyChanged {
        
        public CPropertyType propertyType {
            get {
                return m_propertyType;
            }
            set {
                if (m_propertyType != value) {
                    m_propertyType = value;
                    onPropertyChanged("propertyType");
                }
            }
        }

        public virtual string Value {
            get {
                return m_strValue;
            }
            set {
                if (m_strValue != value) {
                    m_strValue = value;
                    onPropertyChanged("Value");
                }
            }
        }
        

        /// <summary>
        /// Raises PropertyChanged with the given member name when at least one handler is attached;
        /// with no handlers it does nothing.
        /// </summary>
        protected void onPropertyChanged(string a_strProperty) {
            if (PropertyChanged != null) {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(a_strProperty));
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;


        private CPropertyType m_propertyType;
        private string m_strValue;



        public override string ToString() {
            // A null value prints as empty, so Width with no value gives Width=.
            string strValue = m_strValue ?? "";
            if (strValue.Contains(';')) {
                strValue = "\""+strValue+"\"";
            }
            return m_propertyType.ToString().Replace("_",".") + "=" + strValue;
        }

        /// <summary>
        /// Reads through the virtual Value, so an override of Value also decides this result; null
        /// and the empty string both count as no value.
        /// </summary>
        public virtual bool hasValue {
            get {
                return !string.IsNullOrEmpty(Value);
            }
        }
    }
}
