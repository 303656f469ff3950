/*
 * Shows the monitor dialog on a worker thread: workerMain creates the dialog, links it to the
 * monitor, pumps its messages until termination is requested, then closes and disposes it.
 */
using System.Threading;
using IXRIRIO.PureBaseTools;
using System.Windows.Forms;
namespace IXRIRIO.SSPMonitor
{
    internal class CSSPMonitorThread : CMyBaseWorkerThread
    {
        private CSSPMonitorDlg m_dlg;
        private CSSPMonitor m_monitor;
        public CSSPMonitorThread(CSSPMonitor a_monitor)
        {
            m_monitor = a_monitor;
        }
        /// <summary>
        /// Null until workerMain has created the dialog.
        /// </summary>
        internal CSSPMonitorDlg monitorDlg
        {
            get { return m_dlg; }
        }
        protected override int workerMain()
        {
            m_dlg = new CSSPMonitorDlg();
            m_dlg.monitor = m_monitor;
            m_dlg.Show();

            while (!m_bTerminate)
            {
                // Handles pending messages, then sleeps 50 ms, so the dialog stays responsive and
                // the terminate flag is checked between passes.
                Application.DoEvents();
                Thread.Sleep(50);
            }
            m_dlg.Close();
            m_dlg.Dispose();

            return 0;
        }
    }
}
