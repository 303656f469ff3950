/*
 * Maps the variable names asked for by the report link resolver to formatted values of one stored
 * test report, reading each by its position in the report descriptor array. Names it does not
 * know, including the flag names, fall through to CReportData.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    class CFSTReportData : CReportData
    {
        /// <summary>
        /// Positions in the report descriptor array; the order must match the descriptors passed to
        /// the constructor.
        /// </summary>
        private enum ReportDataIndex
        {
            REPORT_TIME_STAMP = 0,
            REPORT_TEST_STATUS,
            REPORT_DELTA_P,
            REPORT_DEAD_TIME_FALLING,
            REPORT_DEAD_TIME_RISING,
            REPORT_T86_FALLING,
            REPORT_T86_RISING,
            REPORT_T98_FALLING,
            REPORT_T98_RISING,
            REPORT_BREAKAWAY_MOMENTUM
        }

        /// <summary>
        /// Points at REPORT_TEST_STATUS, which is position 1 in the enum above, so if the enum
        /// changes this number has to follow it.
        /// </summary>
        public override int testStatusID { get { return 1; } }

        /// <summary>
        /// Each known name returns the formatted processed value at its slot, which is "---" when
        /// that descriptor is disabled; for example "paramT98Rising" reads slot 8.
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
                case "paramDeadTimeFalling":
                        return getFormatedProcessedValue((int)ReportDataIndex.REPORT_DEAD_TIME_FALLING);
                case "paramDeadTimeRising":
                        return getFormatedProcessedValue((int)ReportDataIndex.REPORT_DEAD_TIME_RISING);
                case "paramT86Falling":
                        return getFormatedProcessedValue((int)ReportDataIndex.REPORT_T86_FALLING);
                case "paramT86Rising":
                        return getFormatedProcessedValue((int)ReportDataIndex.REPORT_T86_RISING);
                case "paramT98Falling":
                        return getFormatedProcessedValue((int)ReportDataIndex.REPORT_T98_FALLING);
                case "paramT98Rising":
                        return getFormatedProcessedValue((int)ReportDataIndex.REPORT_T98_RISING);
                case "paramBreakawayMomentum":
                        return getFormatedProcessedValue((int)ReportDataIndex.REPORT_BREAKAWAY_MOMENTUM);
                // Flag names are handled by the base, which returns the name itself if it does not
                // know it either.
                default:
                    return base.getCurrentValueAsObject(a_strVarName);
            }
        }

        public CFSTReportData(CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo, int a_nRawDataIndex) :
            base(a_descriptors, a_appInfo, a_nRawDataIndex)
        {
        }
    }
}
