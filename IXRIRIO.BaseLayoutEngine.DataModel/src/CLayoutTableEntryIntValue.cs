/*
 * Integer entry value, set either from an int or from text typed by a user.
 */
using System;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    public class CLayoutTableEntryIntValue : CLayoutTableEntryValue
    {
        int m_nEntryValue;

        public override object entryValue
        {
            get
            {
                return m_nEntryValue;
            }
            // A string is parsed first, so "12" stores 12 and "x" throws "Please enter a number".
            // Any other non-int object throws InvalidCastException.
            set
            {
                if (value is string)
                {
                    int nResult;
                    if (!int.TryParse((string)value, out nResult))
                    {
                        throw new Exception("Please enter a number");
                    }
                    value = nResult;
                }

                if (m_nEntryValue != (int)value)
                {
                    m_nEntryValue = (int)value;
                    onPropertyChanged("entryValue");
                }
            }
        }

        public override string ToString()
        {
            return m_nEntryValue.ToString();
        }

        /// <summary>
        /// A null or empty text gives 0. Other text goes through int.Parse, which throws
        /// FormatException or OverflowException, not the setter's message.
        /// </summary>
        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            if (string.IsNullOrEmpty(a_strValue))
            {
                entryValue = 0;
                return;
            }
            entryValue = int.Parse(a_strValue);
        }
    }
}
