/*
 * Boolean entry value, parsed from text and stored as a bool.
 */
using System;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    public class CLayoutTableEntryBoolValue : CLayoutTableEntryValue
    {
        bool m_bEntryValue;

        public override object entryValue
        {
            get
            {
                return m_bEntryValue;
            }
            // Assigning anything but a bool throws InvalidCastException.
            set
            {
                if (m_bEntryValue != (bool)value)
                {
                    m_bEntryValue = (bool)value;
                    onPropertyChanged("entryValue");
                }
            }
        }

        public override string ToString()
        {
            return m_bEntryValue.ToString();
        }

        /// <summary>
        /// Case and surrounding spaces are ignored. Only "true" gives true, so "TRUE " is true
        /// while "", "1" or "yes" give false.
        /// </summary>
        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            entryValue = (a_strValue.ToLowerInvariant().Trim() == "true");
        }
    }
}
