/*
 * Stores the value text unchanged as a file name string.
 */
namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    public class CLayoutTableEntryFileNameValue : CLayoutTableEntryValue
    {
        string m_strFilename;

        public override object entryValue
        {
            get
            {
                return m_strFilename;
            }
            set
            {
                if (m_strFilename != (string)value)
                {
                    m_strFilename = (string)value;
                    onPropertyChanged("entryValue");
                }
            }
        }

        /// <summary>
        /// Returns null if nothing has been assigned yet.
        /// </summary>
        public override string ToString()
        {
            return m_strFilename;
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            // No check is made on the text; an empty text stores "".
            entryValue = a_strValue;
        }
    }
}
