/*
 * Counts and times writes on the connection's message buffer and runs a background loop that sends
 * a ping after 15 seconds with no completed write. The loop skips a pass while the connection is
 * still being set up or a write is in progress. It ends when the server is no longer connected or
 * Dispose is called, and after a failed ping it disconnects the client and stops.
 */
using System;
using System.Threading;
using IXRIRIO.CommunicationTools;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SbcSCSClient
{
  class CPingSbcWrapper : CSbcWrapper, IDisposable
  {
    CTCPClientConnection m_TCPClientConnection;
    Thread m_IdleThread;
    int m_nLocked; //number of writeBuffer calls in progress, <= 0 means not locked
    volatile bool m_bTerminate;

    /// <summary>
    /// Set after each writeBuffer that returns without an exception; checkIdle compares it with the
    /// current time.
    /// </summary>
    DateTime m_lastCommunication = DateTime.Now;

    internal CPingSbcWrapper(CTCPClientConnection a_TCPClientConnection)
      : base(0)
    {
      m_TCPClientConnection = a_TCPClientConnection;
      m_IdleThread = new Thread(checkIdle);
      m_IdleThread.Start();
      m_IdleThread.IsBackground = true;
    }
   
    public override void writeBuffer()
    {
      // The counter goes up before the write and down in finally, so checkIdle does not ping in
      // the middle of another message.
      Interlocked.Increment(ref m_nLocked);
      try
      {
        base.writeBuffer();
      }
      finally
      {
        Interlocked.Decrement(ref m_nLocked);
      }
      m_lastCommunication = System.DateTime.Now;
    }

    public void Dispose()
    {
      m_bTerminate = true;
    }

    [MTAThread]
    internal void checkIdle()
    {
      while (!m_bTerminate)
      {
        Thread.Sleep(1000);

        if (m_TCPClientConnection.isServerConnecting())
        {
          continue;
        }

        if (m_nLocked > 0)
        {
          continue;
        }

        if (!m_TCPClientConnection.isServerConnected)
        {
          return;
        }

        if ((DateTime.Now - m_lastCommunication).TotalSeconds < 15)
        {
          continue;
        }

        try
        {
          if (!m_bTerminate)
          {
            m_TCPClientConnection.ping(0, 0);
          }
        }
        catch (System.Exception)
        {
          // Errors while disconnecting are ignored because the loop stops right after.
          try
          {
            m_TCPClientConnection.disconnectFromServer();
          }
          catch (System.Exception)
          {
          }
          break;
        }
      }

    }

  }
}
