using System.Threading;

using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SSPMonitor
{
    /// <summary>
    /// Displays the status of a communication with a SSP device
    /// in a monitor dialog running on its own thread
    /// </summary>
    public class CSSPMonitor : ISSPMonitor
    {
        #region Private Members

        private CSSPMonitorThread m_monitorThread;
        private volatile bool     m_bWorking;
        private CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand> m_database;

        #endregion Private Members

        #region Public Members

        public CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand> database
        {
            get { return m_database; }
            set { m_database = value; }
        }

        #endregion Public Members

        #region ISSPMonitor Members

        public void start()
        {
            if (!m_bWorking)
            {
                m_monitorThread = new CSSPMonitorThread(this);
                // The monitor dialog is a Windows Forms window, so its thread must be a
                // single-threaded apartment.
                m_monitorThread.apartment = ApartmentState.STA;
                m_monitorThread.startThread();
            }
            m_bWorking = true;
        }

        public void stop()
        {
            if (m_bWorking)
            {
                m_monitorThread.stopThread();
                m_monitorThread.waitForTerminate();
                m_monitorThread = null;
            }
            m_bWorking = false;
        }

        public void onTimeout()
        {
            CSSPMonitorDlg dlg = monitorDlg;
            if (dlg == null)
                return;
            dlg.addTimeout(CPerformanceCounter.getAbsoluteUS());
        }

        public void onNoiseData(byte[] a_nNoiseData)
        {
            CSSPMonitorDlg dlg = monitorDlg;
            if (dlg == null)
                return;
            long nNow = CPerformanceCounter.getAbsoluteUS();
            dlg.addNoise(new CMonitorDataset(a_nNoiseData, nNow, nNow, null));
        }

        public void onSendData(byte[] a_CommandBytes, long a_nSendStart, long a_nSendEnd, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_Command)
        {
            CSSPMonitorDlg dlg = monitorDlg;
            if (dlg == null)
                return;
            dlg.addSendData(new CMonitorDataset(a_CommandBytes, a_nSendStart, a_nSendEnd, a_Command));
        }

        public void onReceivedData(byte[] a_ResponseBytes, long a_nReceiveStart, long a_nReceiveEnd)
        {
            CSSPMonitorDlg dlg = monitorDlg;
            if (dlg == null)
                return;
            dlg.addReceivedData(new CMonitorDataset(a_ResponseBytes, a_nReceiveStart, a_nReceiveEnd, null));
        }

        public void updateSSPSettings(ISSPSettings a_SSPObject)
        {
            CSSPMonitorDlg dlg = monitorDlg;
            if (dlg == null)
                return;
            dlg.updateSSPSettings(a_SSPObject);
        }

        /// <summary>
        /// The dialog has no row for single communication parameters; its settings list shows
        /// them through updateSSPSettings.
        /// </summary>
        public void setCommunicationParameter(string a_strName, string a_strValue)
        {
        }

        #endregion ISSPMonitor Members

        /// <summary>
        /// The dialog is created on the monitor thread after start() returns, so events arriving
        /// before it exists, or while the monitor is stopped, are dropped.
        /// </summary>
        private CSSPMonitorDlg monitorDlg
        {
            get
            {
                if (!m_bWorking)
                    return null;
                CSSPMonitorThread thread = m_monitorThread;
                return thread == null ? null : thread.monitorDlg;
            }
        }
    }
}
