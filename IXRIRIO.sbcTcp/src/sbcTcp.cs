/*
 * Two worker threads do the blocking socket work for CScTCP: one retries Connect until it
 * succeeds, the other binds, listens and accepts. Each reads and replaces the owner's sockets
 * through its internal properties and reports progress by setting the owner's status, which
 * triggers that setter's side effects. Their stopThread overrides close the socket the thread is
 * blocked on, so Connect or Accept returns and the loop can end. The endpoint or the port and bind
 * address, and the owner, must be set before the thread is started.
 */
using IXRIRIO.BaseInterfaces;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommunicationUtils;
using System;
using System.IO;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace IXRIRIO.sbcTcp
{
  ///////////////////////////////////////////
  // Hilfsklassen             

  // Client-Thread für Client-Klasse
  internal class CTCPClientThread: CMyBaseWorkerThread
  {
    // zu verbindende IP-Adresse
    private IPEndPoint m_Address;
    private CScTCP m_main;

    // Implementierung der Schnittstelle
    internal IPEndPoint address
    {
      set
      {
        m_Address = value;
      }
    }
    // Implementierung der Schnittstelle
    internal CScTCP main
    {
      set
      {
        m_main = value;
      }
    }

    // TCP-Client-Socket verbinden
    protected override int workerMain()
    {
      // Retries every 100 ms until connected or terminated; after each failed attempt the socket
      // is closed and a new one created.
      while (!m_bTerminate)
      {
        try
        {
          m_main.clientSocket.Blocking = true;
          m_main.clientSocket.Connect(m_Address);
          // Setting connected makes the owner's status setter read the registry settings and open
          // the log.
          m_main.status = CScTCP.TStatus.connected;
          // jetzt in Wartezustand
        }
        catch (Exception x)
        {
          System.Diagnostics.Trace.WriteLine(x.Message);
          // falls Verbindung unterbrochen wurde
          if (m_bTerminate)
            return 0;
          m_main.clientSocket.Close();
          m_main.clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
          m_main.clientSocket.Blocking = true;
          System.Threading.Thread.Sleep(100);
          continue;
        }
        break;
      }
      return 0;
    }

    // überschriebene Methode
    public override void stopThread()
    {
      // Closing the client socket makes a blocking Connect fail; the worker's catch then returns
      // if the terminate flag is set.
      base.stopThread();
      m_main.clientSocket.Close();
    }
  }

  // Server-Thread für Server-Klasse
  internal class CTCPServerThread: CMyBaseWorkerThread
  {
    private ushort m_nPort;
    private CScTCP m_main;
    private IPAddress m_BindAddress = IPAddress.Any;

    // Implementierung der Schnittstelle
    internal ushort port
    {
      set
      {
        m_nPort = value;
      }
    }

    // Implementierung der Schnittstelle
    public IPAddress bindAddress
    {
      set
      {
        m_BindAddress = value;
      }
    }

    // Implementierung der Schnittstelle
    internal CScTCP main
    {
      set
      {
        m_main = value;
      }
    }

    /// <summary>
    /// Accepts only while status is serverWaiting; after an accept it sets serverAccepted and
    /// checks every 20 ms until getServerConnection hands the socket off, while the backlog of 10
    /// holds further clients.
    /// </summary>
    protected override int workerMain()
    {
      try
      {
        m_main.serverSocket.Blocking = true;
        IPEndPoint localEndPoint = new IPEndPoint(m_BindAddress, (int)m_nPort);
        m_main.serverSocket.Bind(localEndPoint);
        m_main.serverSocket.Listen(10);
        while (!m_bTerminate)
        {
          if (m_main.status != CScTCP.TStatus.serverWaiting)
            System.Threading.Thread.Sleep(20);
          else
          {
            // Accept blocks; when stopThread closes the listener it throws, and the catch ends the
            // thread.
            m_main.clientSocket = m_main.serverSocket.Accept();
            m_main.clientSocket.Blocking = true;
            m_main.status = CScTCP.TStatus.serverAccepted;
          }
        }
      }
      catch (Exception x)
      {
        System.Diagnostics.Trace.WriteLine(x.Message);
        // falls Verbindung unterbrochen wurde
        if (m_bTerminate)
          return 0;
        // Other failures, e.g. a port that is already bound, close and drop the listener while
        // status stays serverWaiting.
        m_main.serverSocket.Close();
        m_main.serverSocket = null;
      }
      return 0;
    }

    // überschriebene Methode
    public override void stopThread()
    {
      base.stopThread();
      // The listener is read once, so a null set by the worker's catch after the check is never
      // used.
      Socket listener = m_main.serverSocket;
      if (listener != null)
        listener.Close();
    }
  }
}
