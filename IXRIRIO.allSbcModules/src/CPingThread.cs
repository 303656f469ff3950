/*
 * Watches the connection for silence by comparing, every 100 ms, the time since the last frame
 * (reported through communicationNow) with two limits. A server closes all streams after 30
 * seconds without traffic. A client sends one ping after 15 seconds idle and closes after 30
 * seconds or when a ping throws. ifsbc must be set before the thread runs.
 */
using System;
using IXRIRIO.BaseInterfaces;

using IXRIRIO.PureBaseTools;

namespace IXRIRIO.allSbcModules
{
  class CPingThread : CMyBaseWorkerThread
  {
    static TimeSpan MAX_IDLE_TIME = new TimeSpan(0,0,0,15,0);
    static TimeSpan MAX_PING_TIME = new TimeSpan(0,0,0,30,0);

    /// <summary>
    /// True while a ping is outstanding, so no further ping is sent until communicationNow clears
    /// it.
    /// </summary>
    private volatile bool m_bPingWaiting = false;
    private DateTime m_lastCommunicationTime;
    private IfSbc m_IfSbc;

    public CPingThread()
    {
       m_lastCommunicationTime = DateTime.Now;
    }

    internal void communicationNow()
    {
      m_lastCommunicationTime = DateTime.Now;
      m_bPingWaiting = false;
    }

    internal IfSbc ifsbc{set{m_IfSbc = value;}}

    protected override int workerMain() 
    {
      while (!m_bTerminate) {
        System.Threading.Thread.Sleep(100);
        if (m_IfSbc.isServer) {
          if (DateTime.Now - m_lastCommunicationTime > MAX_PING_TIME) {
            ((CFramer)m_IfSbc ).closeAllAsync();
            return 0;
          }
        } else {
          if (DateTime.Now - m_lastCommunicationTime > MAX_IDLE_TIME && !m_bPingWaiting) {
            try {
              m_bPingWaiting = m_IfSbc.ping();
            }
            catch{
              ((CFramer)m_IfSbc ).closeAllAsync();
              return 0;
            }
          }
          if (DateTime.Now - m_lastCommunicationTime > MAX_PING_TIME) {
            ((CFramer)m_IfSbc ).closeAllAsync();
            return 0;
          }
          if (!m_IfSbc.isConnected){
            return 0;
          }
        }
      }
      return 0;
    }
  }
}
