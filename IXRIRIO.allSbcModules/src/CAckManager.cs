/*
 * Tracks acknowledgement-based flow control for up to four numbered streams in both directions. On
 * the sending side, sendPackage counts each outgoing package and blocks the caller while more are
 * unacknowledged than the peer's buffer size allows. It waits until ackRecv lowers the count and
 * signals the stream's event, the stream closes, or the ack thread stops. On the receiving side,
 * readPackage counts incoming packages on streams with acknowledgement enabled, and sendAck
 * collects and zeroes those counts. A background CAckThread polls needSendAck every 100 ms and
 * calls pong on the interface when any count has waited past 200 ms.
 */
using System;
using IXRIRIO.BaseInterfaces;
using System.Threading;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.allSbcModules
{
    public class CAckManager
    {
        /// <summary>
        /// Stream indices passed to every method must lie in 0..3; other values throw from the
        /// array access.
        /// </summary>
        private const int MAX_STREAMS = 4;

        private bool[] m_bSendAck = new bool[MAX_STREAMS];
        private int[] m_UnsendAck = new int[MAX_STREAMS];
        private DateTime[] m_FirstUnsendAckTime = new DateTime[MAX_STREAMS];

        /// <summary>
        /// A pending receive count older than this makes needSendAck return true.
        /// </summary>
        private static TimeSpan MAX_ACK_WAIT_TIME = new TimeSpan(0, 0, 0, 0, 200);

        // Buffer für die Pakete
        private int[] m_UnAckSended = new int[MAX_STREAMS];
        // Wieviele Packete die Gegenseite puffern kann
        private int[] m_AckBufferSize = new int[MAX_STREAMS];

        private AutoResetEvent[] m_BlockEvent = new AutoResetEvent[MAX_STREAMS];
        /// <summary>
        /// sendPackage stops waiting as soon as its stream's entry here is false.
        /// </summary>
        private volatile bool[] m_Opend = new bool[MAX_STREAMS];

        private CAckThread m_AckThread = new CAckThread();

        public CAckManager(IfSbc a_IfSbc)
        {
            m_AckThread.ackManager = this;
            m_AckThread.ifsbc = a_IfSbc;

            for (int i = 0; i < MAX_STREAMS; i++)
            {
                m_bSendAck[i] = false;
                m_UnsendAck[i] = 0;
                // -1 means no peer buffer size is known, which turns off blocking in sendPackage
                // until setAckBufferSize sets a real limit.
                m_AckBufferSize[i] = -1;
                m_FirstUnsendAckTime[i] = DateTime.Now;
                m_UnAckSended[i] = 0;

                // Auto-reset, so each Set releases one waiting sendPackage call, which then
                // rechecks its count.
                m_BlockEvent[i] = new System.Threading.AutoResetEvent(false);
            }
        }

        public void initStream(int a_nStream)
        {
            m_bSendAck[a_nStream] = false;
            m_UnsendAck[a_nStream] = 0;
            m_AckBufferSize[a_nStream] = -1;
            m_FirstUnsendAckTime[a_nStream] = DateTime.Now;
            m_UnAckSended[a_nStream] = 0;
            m_Opend[a_nStream] = false;
        }

        public void setSendAck(int a_nStream, bool a_bAck)
        {
            m_bSendAck[a_nStream] = a_bAck;
        }

        public void setAckBufferSize(int a_nStream, int a_nSize)
        {
            m_AckBufferSize[a_nStream] = a_nSize;
        }

        /// <summary>
        /// With a buffer size of 3 and 3 packages unacknowledged, the fourth call raises the count
        /// to 4 and waits until ackRecv brings it back to 3 or lower. It returns early if the ack
        /// thread is not running and stops waiting if the stream is not open.
        /// </summary>
        public void sendPackage(int a_nStream)
        {
            lock (m_UnAckSended)
            {
                m_UnAckSended[a_nStream] += 1;
            }
            if (m_AckBufferSize[a_nStream] != -1)
            {
                while (m_UnAckSended[a_nStream] > m_AckBufferSize[a_nStream])
                {
                    if (m_AckThread.isRunning == false)
                    {
                        return;
                    }
                    if (m_Opend[a_nStream] == false)
                    {
                        break;
                    }
                    // The 100 ms timeout lets the loop recheck the thread and open state even when
                    // no Set arrives.
                    m_BlockEvent[a_nStream].WaitOne(100, false);
                }
            }
        }

        /// <summary>
        /// Subtracts the count the peer acknowledged and wakes one blocked sender on that stream.
        /// </summary>
        public void ackRecv(int a_nStream, int a_nCount)
        {
            lock (m_UnAckSended)
            {
                m_UnAckSended[a_nStream] -= a_nCount;
            }
            m_BlockEvent[a_nStream].Set();
        }

        /// <summary>
        /// Builds one CAck per stream that has acknowledgement enabled and a nonzero pending count,
        /// and zeroes that count under the same lock readPackage uses. This keeps an increment from
        /// landing between the read and the reset. Returns an empty array when nothing is pending.
        /// </summary>
        public CAck[] sendAck()
        {
            lock (m_UnsendAck)
            {
                System.Collections.ArrayList tArrayList = new System.Collections.ArrayList();
                for (int i = 0; i < MAX_STREAMS; i++)
                {
                    if ((m_UnsendAck[i] != 0) && (m_bSendAck[i] == true))
                    {
                        tArrayList.Add(new CAck(i, m_UnsendAck[i]));
                        m_UnsendAck[i] = 0;
                    }
                }

                return (CAck[])tArrayList.ToArray(typeof(CAck));
            }
        }

        public void readPackage(int a_nStream)
        {
            // Streams with acknowledgement switched off never build up a count.
            if (m_bSendAck[a_nStream] == false)
            {
                return;
            }

            lock (m_UnsendAck)
            {
                // Only the first pending package starts the clock, so the 200 ms limit is measured
                // from the oldest unacknowledged package.
                if (m_UnsendAck[a_nStream] == 0)
                {
                    m_FirstUnsendAckTime[a_nStream] = DateTime.Now;
                }

                m_UnsendAck[a_nStream]++;
            }
        }

        public bool needSendAck()
        {
            bool bObsoleteTime = false;
            lock (m_UnsendAck)
            {
                for (int i = 0; i < MAX_STREAMS; i++)
                {
                    if ((m_UnsendAck[i] > 0) && (m_FirstUnsendAckTime[i] + MAX_ACK_WAIT_TIME < DateTime.Now))
                    {
                        bObsoleteTime = true;
                        break;
                    }
                }
            }
            return bObsoleteTime;
        }

        public void closeStream( int a_nStream)
        {
            // The stream is marked closed before the Set, so a sender woken by the Set leaves its
            // wait loop.
            m_Opend[a_nStream] = false;

            m_FirstUnsendAckTime[a_nStream] = DateTime.Now;
            m_UnAckSended[a_nStream] = 0;
            m_BlockEvent[a_nStream].Set();
        }

        public void openStream(int a_nStream)
        {
            m_FirstUnsendAckTime[a_nStream] = DateTime.Now;
            m_UnAckSended[a_nStream] = 0;
            m_Opend[a_nStream] = true;
        }

        public void startAckThread()
        {
            if (m_AckThread.isRunning == false)
            {
                m_AckThread.startThread();
            }
        }

        /// <summary>
        /// Blocks until the worker thread has finished.
        /// </summary>
        public void stopAckThread()
        {
            if (m_AckThread.isRunning == true)
            {
                m_AckThread.stopThread();
                m_AckThread.waitForTerminate();
            }
        }
    }

    #region AckThread

    class CAckThread : CMyBaseWorkerThread
    {
        private IfSbc m_IfSbc = null;
        private CAckManager m_ackManager = null;

        internal IfSbc ifsbc
        {
            set
            {
                m_IfSbc = value;
            }
        }

        internal CAckManager ackManager
        {
            set
            {
                m_ackManager = value;
            }
        }

        /// <summary>
        /// The termination flag is checked once per 100 ms sleep, so stopping can take that long
        /// plus one pong call.
        /// </summary>
        protected override int workerMain()
        {
            while (m_bTerminate != true)
            {
                // Nach Ack-Pakete schicken
                System.Threading.Thread.Sleep(100);
                if (m_ackManager.needSendAck())
                {
                    m_IfSbc.pong();
                }
                // Ends the loop on its own once the interface reports it is disconnected.
                if (m_IfSbc.isConnected == false)
                {
                    break;
                }
            }
            return 0;
        }
    }

    #endregion
}
