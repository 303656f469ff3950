using System.ComponentModel;

namespace ssGUIManager
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged when a setter changes a value.
    /// </summary>
    public abstract class CNotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void setField<T>(ref T a_field, T a_value, string a_strName)
        {
            if (Equals(a_field, a_value))
                return;
            a_field = a_value;
            raisePropertyChanged(a_strName);
        }

        /// <summary>null tells that every property changed.</summary>
        protected void raisePropertyChanged(string a_strName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strName));
        }
    }
}
