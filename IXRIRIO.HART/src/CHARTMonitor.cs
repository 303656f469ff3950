/*
 * Forwards HART communication events (sent and received bytes, noise, timeouts, errors, settings
 * changes) to a monitor dialog owned by a CHARTMonitorThread. start creates and starts that
 * thread, and stop stops it, waits for it to end and drops the reference. Each event handler first
 * copies the thread reference to a local. It then does nothing unless monitoring is on and both
 * the thread and its dialog exist.
 */
using System.Windows.Forms;
using System.Threading;

using IXRIRIO.CommunicationDatabase;
using IXRIRIO.HartCommunicationDatabase;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.HART;

namespace IXRIRIO.HARTMonitor
{
	/// <summary>
	/// Displays the status of a communication with a HART device
	/// in a monitor dialog running on its own thread
	/// </summary>
	public class CHARTMonitor : IHARTMonitor
    {

        #region Private Members

        private CHARTMonitorThread m_monitorThread;
        /// <summary>
        /// Volatile so the handler checks read the latest value written by start and stop.
        /// </summary>
        private volatile bool      m_bWorking;

        #endregion Private Members

        #region Public Members


        private CCommunicationDatabase<CHartReadCommand, CHartWriteCommand> m_database ;

        public CCommunicationDatabase<CHartReadCommand, CHartWriteCommand> database {
            get { return m_database; }
            set { m_database = value; }
        }

        #endregion Public Members

        #region IHARTMonitor Members

        public void start()
        {
            // A second start while working creates no new thread.
            if (!m_bWorking) {
                m_monitorThread = new CHARTMonitorThread( this);
                // Windows Forms dialogs need a single-threaded apartment.
                m_monitorThread.apartment = ApartmentState.STA;
                m_monitorThread.startThread();
            }

            m_bWorking = true;
        }

        public void stop()
        {

            if (m_bWorking) {
                m_monitorThread.stopThread();
                // Waiting here means the thread has ended before its reference is cleared. A
                // repeated stop is skipped by the guard.
                m_monitorThread.waitForTerminate();
                m_monitorThread = null;
            }

            m_bWorking = false;
        }

        public void onTimeout()
        {
            // The local copy keeps the reference from becoming null between the check and the call
            // if stop runs concurrently.
            CHARTMonitorThread monitorThread = m_monitorThread;
            if (!m_bWorking || monitorThread == null)
                return;

            if (monitorThread.monitorDlg == null)
                return;

            // The timeout is stamped with the current counter time, not a time passed in.
            monitorThread.monitorDlg.addTimeout( CPerformanceCounter.getAbsoluteUS());
        }

        public void onError( string a_strError)
        {
            CHARTMonitorThread monitorThread = m_monitorThread;
            if (!m_bWorking || monitorThread == null)
                return;

            if (monitorThread.monitorDlg == null)
                return;

            monitorThread.monitorDlg.addError(a_strError, CPerformanceCounter.getAbsoluteUS());
        }

        public void onNoiseData( byte[] a_nNoiseData )
        {
            CHARTMonitorThread monitorThread = m_monitorThread;
            if (!m_bWorking || monitorThread == null)
                return;

            if (monitorThread.monitorDlg == null)
                return;

            // Noise carries no timing of its own, so start and end come from two separate reads of
            // the counter, and no command is attached.
            monitorThread.monitorDlg.addNoise(new CMonitorDataset( a_nNoiseData  , CPerformanceCounter.getAbsoluteUS(), CPerformanceCounter.getAbsoluteUS() , null));
        }

        public void onSendData( byte [] a_CommandBytes, long a_nSendStart, long a_nSendEnd
                              , CCommunicationCommand<CHartReadCommand, CHartWriteCommand> a_Command )
        {
            CHARTMonitorThread monitorThread = m_monitorThread;
            if (!m_bWorking || monitorThread == null)
                return;

            if (monitorThread.monitorDlg == null)
                return;

            // Send timestamps and the originating command come from the caller.
            monitorThread.monitorDlg.addSendData(new CMonitorDataset( a_CommandBytes, a_nSendStart, a_nSendEnd, a_Command ));
        }

        public void onReceivedData(   byte[] a_ResponseBytes, long a_nReceiveStart, long a_nReceiveEnd )
        {
            CHARTMonitorThread monitorThread = m_monitorThread;
            if (!m_bWorking || monitorThread == null)
                return;

            if (monitorThread.monitorDlg == null)
                return;

            // A received frame gets the caller's times but no command, unlike sent data.
            monitorThread.monitorDlg.addReceivedData( new CMonitorDataset( a_ResponseBytes, a_nReceiveStart, a_nReceiveEnd, null));
        }

        public void updateHARTSettings(IHARTSettings a_HARTObject)
        {
            CHARTMonitorThread monitorThread = m_monitorThread;
            if (!m_bWorking || monitorThread == null)
                return;

            if (monitorThread.monitorDlg == null)
                return;

            monitorThread.monitorDlg.updateHARTSettings(a_HARTObject);
        }
        #endregion  IHARTMonitor Members

    } // CHARTMonitor    
}
