/*
 * Creates this test's config data and a_nReportCount reports, report i reading element i of every
 * descriptor's parameter array, and adds them to m_reports in index order.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    public class CPSTReportSIF : CReportSif
    {
        protected override void createReportInternal(int a_nReportCount, CDataDescriptor[] a_dataDescriptors, CDataDescriptor[] a_configDescriptors)
        {
            m_configData = new CPSTConfigData(a_configDescriptors, applicationInfo);
            for (int i = 0; i < a_nReportCount; i++)
            {
                CPSTReportData curReport = new CPSTReportData(a_dataDescriptors, applicationInfo, i);
                m_reports.Add(curReport);
            }
        }
    }
}
