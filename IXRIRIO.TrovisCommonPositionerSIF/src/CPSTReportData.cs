/*
 * Maps report variable names to formatted values of one stored test report by their slot in the
 * report descriptor array, leaving flag names and unknown names to CReportData.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    class CPSTReportData : CReportData
    {
        private enum ReportDataIndex
        {
            REPORT_TIME_STAMP = 0,
            REPORT_TEST_STATUS,
            REPORT_DELTA_P,
            REPORT_MAX_DEAD_TIME,
            REPORT_T86,
            REPORT_MAX_OVERSHOOT,
            REPORT_BREAKAWAY_MOMENTUM
        }

        /// <summary>
        /// Equals the position of REPORT_TEST_STATUS in the enum above, so the two must change
        /// together.
        /// </summary>
        public override int testStatusID { get { return 1; } }

        /// <summary>
        /// A known name yields the processed value at its slot, or "---" if that descriptor is
        /// disabled; "paramT86Start" reads REPORT_T86 at slot 4.
        /// </summary>
        public override object getCurrentValueAsObject(string a_strVarName)
        {
            switch (a_strVarName)
            {
                /* REPORTS */
                case "paramTimeStamp":
                    return getFormatedProcessedValue((int)ReportDataIndex.REPORT_TIME_STAMP);
                case "paramTestStatus":
                    return getFormatedProcessedValue((int)ReportDataIndex.REPORT_TEST_STATUS);
                case "paramDeltaP":
                    return getFormatedProcessedValue((int)ReportDataIndex.REPORT_DELTA_P);
                case "paramMaxDeadTime":
                    return getFormatedProcessedValue((int)ReportDataIndex.REPORT_MAX_DEAD_TIME);
                case "paramT86Start":
                    return getFormatedProcessedValue((int)ReportDataIndex.REPORT_T86);
                case "paramMaxOvershoot":
                    return getFormatedProcessedValue((int)ReportDataIndex.REPORT_MAX_OVERSHOOT);
                case "paramBreakawayMomentum":
                    return getFormatedProcessedValue((int)ReportDataIndex.REPORT_BREAKAWAY_MOMENTUM);
                // Flag names come back as bools from the base; any other unknown name comes back
                // unchanged as a string.
                default:
                    return base.getCurrentValueAsObject(a_strVarName);
            }
        }

        public CPSTReportData(CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo, int a_nRawDataIndex) :
            base(a_descriptors, a_appInfo, a_nRawDataIndex)
        {
        }
    }
}
