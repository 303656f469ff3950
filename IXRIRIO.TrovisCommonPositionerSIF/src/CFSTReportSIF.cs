/*
 * Builds the report set: one config data object and one report per index, where report i reads
 * element i of each descriptor's parameter array and is added to m_reports in index order; a count
 * of zero yields no reports.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    public class CFSTReportSIF : CReportSif
    {
        protected override void createReportInternal(int a_nReportCount, CDataDescriptor[] a_dataDescriptors, CDataDescriptor[] a_configDescriptors)
        {
            m_configData = new CFSTConfigData(a_configDescriptors, applicationInfo);
            for (int i = 0; i < a_nReportCount; i++)
            {
                CFSTReportData curReport = new CFSTReportData(a_dataDescriptors, applicationInfo, i);
                m_reports.Add(curReport);
            }
        }
    }
}
