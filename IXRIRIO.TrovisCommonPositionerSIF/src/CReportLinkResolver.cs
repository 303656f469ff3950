/*
 * Resolves "&" variables against the currently active reports: the trailing digit picks a slot in
 * the active index array and the rest is the variable name. applyData must be called first to
 * supply the reports and slots.
 */
using IXRIRIO.TermResolver;
using System;
using System.Collections.Generic;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    public class CReportLinkResolver : ILinkResolver
    {
        private IList<CReportData> m_listOfReports;
        private int[] m_activeReportIndexArray;

        public event EventHandler applyDataEvent;

        public object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
        {
            if(!(a_strVarName.StartsWith("&")))
			{   
			    throw new ArgumentException("A variable name must start with a &");
			}
            a_strVarName = a_strVarName.Substring(1);
            int nIndex;
            // Only the last character is parsed, so one digit names the slot and slot 1 maps to
            // array element 0; "&paramDeltaP2" gives name "paramDeltaP" and reads the report at
            // m_activeReportIndexArray[1].
            if (!int.TryParse(a_strVarName.Substring(a_strVarName.Length-1), out nIndex))
            {
                throw new ArgumentException("A variable name must end with a number");
            }
            string strName = a_strVarName.Substring(0, a_strVarName.Length - 1);
            switch (strName)
            {
                case "paramReportIndex":
                        return m_activeReportIndexArray[nIndex-1];

                default: return m_listOfReports[m_activeReportIndexArray[nIndex - 1]].getCurrentValueAsObject(strName);
            }

        }


        /// <summary>
        /// Both references are replaced before applyDataEvent is raised, so handlers see the new
        /// data.
        /// </summary>
        public void applyData(IList<CReportData> a_listOfReports, int[] a_activeReportIndexArray)
        {
            m_listOfReports = a_listOfReports;
            m_activeReportIndexArray = a_activeReportIndexArray;
            
            if (applyDataEvent != null)
            {
                applyDataEvent(this, EventArgs.Empty);
            }
        }


    }
}
