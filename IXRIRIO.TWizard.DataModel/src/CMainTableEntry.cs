using System.ComponentModel;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// One row of the wizard's _MAIN table: a setting by its ID, with its text value.
    /// </summary>
    public class CMainTableEntry : INotifyPropertyChanged
    {
        private string m_strValue;

        public CMainTableEntry(string a_strID, string a_strValue)
        {
            id = a_strID;
            m_strValue = a_strValue;
        }

        public string id { get; private set; }

        public virtual string value
        {
            get { return m_strValue; }
            set
            {
                if (m_strValue != value)
                {
                    m_strValue = value;
                    onPropertyChanged("value");
                }
            }
        }

        public override string ToString()
        {
            return id + ": " + value;
        }

        protected void onPropertyChanged(string a_strProperty)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strProperty));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
