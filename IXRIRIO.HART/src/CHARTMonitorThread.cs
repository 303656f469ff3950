using System.Threading;
using IXRIRIO.PureBaseTools;
using System.Windows.Forms;
namespace IXRIRIO.HARTMonitor
{
    internal class CHARTMonitorThread : CMyBaseWorkerThread
    {
        private CHARTMonitorDlg m_dlg;
        private CHARTMonitor m_monitor;
        public CHARTMonitorThread(CHARTMonitor a_monitor)
        {
            m_monitor = a_monitor;
        }
        internal CHARTMonitorDlg monitorDlg
        {
            get { return m_dlg; }
        }
        protected override int workerMain()
        {
            // The dialog is created here so it belongs to the worker thread.
            m_dlg = new CHARTMonitorDlg();
            m_dlg.monitor = m_monitor;
            m_dlg.Show();

            while (!m_bTerminate)
            {
                // Pumps this thread's window messages so the dialog stays responsive; the 50 ms
                // sleep bounds the stop delay after m_bTerminate is set.
                Application.DoEvents();
                Thread.Sleep(50);
            }
            m_dlg.Close();
            m_dlg.Dispose();

            return 0;
        }
    }
}
