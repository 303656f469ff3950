using System;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    public class CLayoutTableEntryNextModeValue : CLayoutTableEntryValue
    {
        NextMode m_nextMode;

        public override object entryValue
        {
            get
            {
                return m_nextMode;
            }
            set
            {
                if (m_nextMode != (NextMode)value)
                {
                    m_nextMode = (NextMode)value;
                    onPropertyChanged("entryValue");
                }
            }
        }

        public override string ToString()
        {
            return m_nextMode.ToString();
        }

        /// <summary>
        /// Empty text gives No; any other text must name a NextMode.
        /// </summary>
        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            entryValue = string.IsNullOrEmpty(a_strValue) ? NextMode.No : (NextMode)Enum.Parse(typeof(NextMode), a_strValue.Trim(), true);
        }
    }
}
