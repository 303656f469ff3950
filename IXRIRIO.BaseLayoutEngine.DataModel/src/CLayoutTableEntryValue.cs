/*
 * Abstract base for typed entry values: subclasses parse the table's value text into entryValue
 * and raise PropertyChanged, which the owning entry turns into entryChangedEvent.
 * getValueColumnText gives the text written back to the value column.
 */
using System.ComponentModel;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    public abstract class  CLayoutTableEntryValue : INotifyPropertyChanged
    {
        public abstract object entryValue
        {
            get;
            set;
        }

        public abstract void parse(string a_strValue, CLayoutTable a_parentLayoutTable);


        protected void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;



        /// <summary>
        /// The default is the value's ToString, or "" when the value is null.
        /// </summary>
        public virtual string getValueColumnText()
        {
            if (entryValue == null)
            {
                return "";
            }
            return entryValue.ToString();
        }
    }
}
