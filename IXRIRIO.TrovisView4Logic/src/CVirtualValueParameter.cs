using System.Globalization;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Value parameter that the user adds to a virtual tree; it has no database definition, so
    /// all it is made of is given when it is created.
    /// </summary>
    public class CVirtualValueParameter : CTV4ValueParameter
    {
        private string m_strCommunicationID;

        public CVirtualValueParameter(int a_nID, CBaseParameterTable a_table, string a_strName, string a_strShortName,
            string a_strComment, string a_strEdit, string a_strUnit, double a_fMinValue, double a_fMaxValue, double a_fDefaultValue,
            string a_strCommunicationID)
            : base(a_table)
        {
            defaultConstID = a_nID;
            defaultConstName = a_strName;
            defaultConstShortName = a_strShortName;
            defaultConstComment = a_strComment;
            defaultConstUnit = a_strUnit;
            // The range is read back with CMathHelper.tryParseDouble, which takes invariant numbers.
            defaultConstRangeString = a_fMinValue.ToString(CultureInfo.InvariantCulture) + ".." + a_fMaxValue.ToString(CultureInfo.InvariantCulture);
            defaultConstDefaultValue = a_fDefaultValue.ToString(CultureInfo.InvariantCulture);
            defaultConstFormatEditValue = a_strEdit;
            defaultConstMinValue = a_fMinValue;
            defaultConstMaxValue = a_fMaxValue;
            m_strCommunicationID = a_strCommunicationID;
        }

        public override string communicationItem
        {
            get { return m_strCommunicationID; }
        }
    }
}
