using System.Collections.Generic;
using System.Collections.ObjectModel;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    /// <summary>
    /// The report SIF as its overview uses it: the reports, which are active and which is shown,
    /// and the requests to read a report or to change its write protection.
    /// </summary>
    public interface IReportOverview
    {
        IList<CReportData> reports { get; }
        IEnumerable<int> activeReports { get; }
        int currentReportIndex { get; }
        bool readingReportData { get; }
        bool writingWriteProtection { get; }
        void setLastActiveReport(int a_nIndex);
        void requestReadReport(int a_nIndex);
        void requestWriteProtection(int a_nIndex);
    }

    /// <summary>The view of the report SIF; its online thread calls back on the view's invoke object and has the view updated.</summary>
    public interface IReportSIF_GUI : IfSIF4GUI
    {
        IInvokeObject invokeObject { get; }
        bool isVisible { get; }
        void updateOverview(ObservableCollection<CReportData> a_reports);
        void updateReportView();
        void updateDiagramView(int[] a_tableOfCurrentReportIndex);
    }
}
