/*
 * Wraps one TCP stream that is opened either as a client, whose worker thread retries the connect,
 * or as a server, whose worker thread accepts connections; callers read and write bytes once
 * status reaches connected. The status field drives everything: server and client set a waiting
 * state and start the matching thread, the threads move it to connected or serverAccepted, and
 * close returns it to nothing. Reads first drain an internal byte queue that holds bytes pushed
 * back by peeks and incomplete reads, then poll the socket. A reader-writer lock lets reads,
 * writes, close and status checks share the socket, while reconnect takes it exclusively to swap
 * in a new one. Registry settings can turn on a hex log of sent and received bytes and slow down
 * sending.
 */
using IXRIRIO.BaseInterfaces;
using IXRIRIO.CommunicationUtils.Exceptions;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommunicationUtils;
using System;
using System.IO;
using System.Threading;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using Microsoft.Win32;


namespace IXRIRIO.sbcTcp
{
  // Komponente mit der eine TCP-Verbindung aufgebaut werden kann.
  public class CScTCP : IfSc
  {
    /// <summary>
    /// Log folder from the registry value "Monitor", always ending in a backslash once set; empty
    /// means no log file is written.
    /// </summary>
    private String m_strLogPath = "";
    private StreamWriter m_LogStreamWriter;
    /// <summary>
    /// Readable description of the connection, set by the status setter; close appends " closed" to
    /// it.
    /// </summary>
    private string m_strConnection = "";
    /// <summary>
    /// Set when a read or a poll finds the peer gone; lets read and write throw a connection-lost
    /// exception instead of a not-connected one while status is nothing.
    /// </summary>
    private bool m_bConnectionLost;  // Ganze Verbindung verloren

    // Client-Verbindung
    private Socket m_clientSocket;
    // oder Server-Verbindung
    private Socket m_serverSocket;

    // verzögerung bei jedem Senden (ms)
    private int m_nDelay;

    // Datenrate für Senden
    private int m_nSpeedLimit = Int32.MaxValue;

    // true, falls als Server gestartet
    private bool m_bServer;
    // gespeicherte Adresse
    private string m_strAddress;

    // Basis des Interface
    // Client-Thread
    private CTCPClientThread m_clientThread = new CTCPClientThread();
    // Server-Thread
    private CTCPServerThread m_serverThread = new CTCPServerThread();

    // Eingangs-Queue
    private CInputQueue m_Inputbuffer = new CInputQueue();

    // Status, if connected
    internal enum TStatus
    {
      /// <summary>
      /// Transitions: nothing -&gt; serverWaiting -&gt; serverAccepted (the thread accepted a
      /// socket) -&gt; serverWaiting again once getServerConnection hands that socket off; nothing
      /// -&gt; clientWaiting -&gt; connected; close returns any state to nothing.
      /// </summary>
      nothing = 0,
      serverWaiting,
      clientWaiting,
      connected,
      serverAccepted
    }

    // aktueller Status
    private volatile TStatus m_Status;
    // bei Senden/Empfangen muss die Verbindung gesichert werden, da der Verbindungsaufbau im seperaten Thread stattfindet
    private ReaderWriterLock m_ReconnectSync = new ReaderWriterLock();

    // Initialisierung für Client-Socket
    internal Socket clientSocket
    {
      get
        {
          // Waits with no timeout while reconnect holds the writer lock, so callers never get the
          // socket in the middle of a swap.
          m_ReconnectSync.AcquireReaderLock(-1);
          try
            {
              return m_clientSocket;
            }
          finally
            {
              m_ReconnectSync.ReleaseReaderLock();
            }
        }
      set
        {
          // The setter takes no lock; the client thread replaces the socket here between connect
          // attempts.
          m_clientSocket = value;
        }
    }

    // Initialisierung für Server-Socket
    internal Socket serverSocket
    {
      get
        {
          return m_serverSocket;
        }
      set
        {
          m_serverSocket = value;
        }
    }

    // aktuellen Status holen / setzen
    internal TStatus status
    {
      get
        {
          return m_Status;
        }
      set
        {
          lock (this)
            {
              m_Status = value;
              // Each time the status becomes connected, the settings are read again from the
              // current user's registry; Delay and SpeedLimit must be 32-bit integers, otherwise
              // they keep their previous values.
              if (m_Status == TStatus.connected)
              {
                m_strLogPath = "";
                RegistryKey look = Registry.CurrentUser.OpenSubKey(@"Software\IXRIRIO AG\sbcTcp");
                if (look != null)
                {
                  Object o = look.GetValue("Monitor");
                  if ((o != null) && (o is String))
                  {
                    m_strLogPath = o.ToString();
                    if (!m_strLogPath.EndsWith(@"\"))
                      m_strLogPath += @"\";
                  }
                  o = look.GetValue("Delay");
                  if ((o != null) && (o is Int32))
                    m_nDelay = (Int32)o;
                  o = look.GetValue("SpeedLimit");
                  if ((o != null) && (o is Int32))
                    m_nSpeedLimit = (Int32)o;
                }
                if (m_strLogPath != "")
                {
                  // A log file from an earlier connection is closed first, so at most one writer
                  // is open per instance.
                  if (m_LogStreamWriter != null)
                  {
                    m_LogStreamWriter.Close();
                    m_LogStreamWriter = null;
                  }
                  // The file name is the local endpoint with ':' replaced by '_', since Windows
                  // file names can't contain colons, then "_at_" and the absolute millisecond
                  // count; the file is overwritten and written as ASCII.
                  m_LogStreamWriter = new StreamWriter(m_strLogPath + m_clientSocket.LocalEndPoint.ToString().Replace(":", "_") + "_at_" + CPerformanceCounter.getAbsoluteMS().ToString() + ".log", false, Encoding.ASCII);
                }
                // Needs m_clientSocket to be set and connected, because both endpoints are read
                // from it.
                m_strConnection = m_clientSocket.LocalEndPoint.ToString() + "  <->  " + m_clientSocket.RemoteEndPoint.ToString();
                if (m_LogStreamWriter != null)
                  m_LogStreamWriter.WriteLine(m_strConnection);
              }
              if (m_Status == TStatus.clientWaiting)
                m_strConnection = "client waiting for server";
              if (m_Status == TStatus.serverWaiting)
                m_strConnection = "server waiting for client";
              if (m_Status == TStatus.serverAccepted)
                m_strConnection = "server connected with client";
              // Going back to nothing closes the log file.
              if (m_Status == TStatus.nothing)
              {
                if (m_LogStreamWriter != null)
                {
                  m_LogStreamWriter.Close();
                  m_LogStreamWriter = null;
                }
              }
            }
        }
    }

    /// <summary>
    /// close stops whatever runs in the current state; the server thread is also stopped here
    /// because close only stops it in the server states.
    /// </summary>
    ~CScTCP()
    {
      close();
      if (m_serverThread.isRunning)
      {
        m_serverThread.stopThread();
        m_serverThread.waitForTerminate();
      }
    }

    // TCP-Server starten
    public void server(string a_strAddress)
    {
      if (a_strAddress == null)
        throw new NullReferenceException("a_strAddress darf nicht null sein");

      lock (this)
      {
        // Only an idle instance can start; a call while waiting or connected throws.
        if (status != TStatus.nothing)
          throw new CAlreadyInUseException(this);

        // erster Teil des Strings ist Port
        try
        {
          // "port" binds to all interfaces and "ip:port" binds to that IP; a leading colon
          // (":5000") gives position 0, so the whole string reaches the port conversion and fails.
          int nSepPos = a_strAddress.IndexOf(":");
          if (nSepPos <= 0)
          {
            m_serverThread.port = Convert.ToUInt16(a_strAddress);
            m_serverThread.bindAddress = IPAddress.Any;
          }
          else
          {
            // Convert.ToUInt16 rejects anything outside 0..65535, and the catch turns every parse
            // error into CIllegalPortException.
            m_serverThread.port = Convert.ToUInt16(a_strAddress.Substring(nSepPos + 1));
            m_serverThread.bindAddress = IPAddress.Parse(a_strAddress.Substring(0, nSepPos));
          }
        }
        catch
        {
          // Exception für falsche Portangabe ausgeben
          throw new CIllegalPortException(this);
        }

        // Status ändern
        status = TStatus.serverWaiting;

        // falls Exception aufgetreten ist
        m_bConnectionLost = false;

        // Socket erstellen
        m_serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        // Server-Thread starten
        m_serverThread.main = this;
        // Status is set to serverWaiting before the thread starts, because the thread only accepts
        // while it sees that state.
        m_serverThread.startThread();

        // Adresse speichern
        m_strAddress = a_strAddress;
        // Marks the instance as a server; getServerConnection sets the same flag on the instances
        // it creates.
        m_bServer = true;
      }
    }

    // TCP-Client starten
    public void client(string a_strAddress)
    {
      lock (this)
      {
        // Port extrahieren
        if (a_strAddress.IndexOf(':') < 0)
          throw new CIllegalPortException(this);
        int nPort = 0;
        try
        {
          // The port is the text after the first colon, e.g. "host:8080" gives 8080; "host:1:2"
          // leaves "1:2", which fails conversion.
          nPort = System.Convert.ToUInt16(a_strAddress.Substring(a_strAddress.IndexOf(':') + 1));
        }
        catch
        {
          // Exception für falsche Portangabe ausgeben
          throw new CIllegalPortException(this);
        }

        // Host als IP-Adresse oder über DNS auflösen
        string strHost = a_strAddress.Substring(0, a_strAddress.IndexOf(':'));
        try
        {
          // A string that is not an IP address falls back to DNS, and only the first IPv4 address
          // found is used.
          m_clientThread.address = new IPEndPoint(IPAddress.Parse(strHost), nPort);
        }
        catch (FormatException)
        {
          try
          {
            // Array.Find returns null if no IPv4 address exists, so the IPEndPoint constructor
            // throws; that error and lookup errors both become CNoAnswerException.
            m_clientThread.address = new IPEndPoint(Array.Find(Dns.GetHostEntry(strHost).AddressList, delegate(IPAddress a) { return a.AddressFamily == AddressFamily.InterNetwork; }), nPort);
          }
          catch (Exception)
          {
            throw new CNoAnswerException(this);
          }
        }

        // falls der Speciher bereits belegt ist
        if (status != TStatus.nothing)
          throw new CAlreadyInUseException(this);

        // falls Exception aufgetreten ist
        m_bConnectionLost = false;
        // Client-Socket erstellen
        m_clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        // Client-Thread starten
        m_clientThread.main = this;
        // Status is set before the thread starts so that a fast connect, which sets connected in
        // the thread, isn't overwritten by clientWaiting.
        status = TStatus.clientWaiting;
        m_clientThread.startThread();

        // Adresse speichern
        m_strAddress = a_strAddress;
        m_bServer = false;
      }
    }

    /// <summary>
    /// The string given to the last server or client call, unchanged.
    /// </summary>
    public string address
    {
      get { return m_strAddress; }
    }

    public void close()
    {
      // Holds a reader lock so close can't run while reconnect swaps the socket; readBytes and
      // isConnectedEx call close while already holding a reader lock, which ReaderWriterLock
      // allows on the same thread.
      m_ReconnectSync.AcquireReaderLock(-1);
      m_strConnection += " closed";
      // Ganz am Ende muss die Verbindung aufgehoben werden
      try
      {
        // Each state tears down what is live in it: connected shuts down the data socket, the
        // waiting states stop the thread blocked in Accept or Connect, and serverAccepted also
        // closes the accepted socket.
        switch (status)
        {
          case TStatus.connected:
            if (m_clientSocket.Connected)
              lock(this)
              {
                m_clientSocket.Shutdown(SocketShutdown.Both);
                m_clientSocket.Close();
              }
            break;
          case TStatus.serverWaiting:
            lock (this)
            {
              m_serverThread.stopThread();
              m_serverThread.waitForTerminate();
            }
            break;
          case TStatus.serverAccepted:
            lock (this)
            {
              m_serverThread.stopThread();
              m_serverThread.waitForTerminate();
              m_clientSocket.Close();
            }
            break;
          case TStatus.clientWaiting:
            lock(this)
            {
              m_clientThread.stopThread();
              m_clientThread.waitForTerminate();
            }
            break;
        }
      }
      catch
      {
      }
      finally
      {
        // Runs even when teardown threw, so the instance always ends in nothing with both sockets
        // dropped and can be started again.
        lock (this)
        {
          m_clientSocket = null;
          m_serverSocket = null;
          status = TStatus.nothing;
        }
        m_ReconnectSync.ReleaseReaderLock();
      }
    }

    /// <summary>
    /// Returns true only when status is connected and the socket still looks alive; if another
    /// thread holds this object's monitor, e.g. a blocking readBytes, it returns a_bDefaultValue
    /// instead of waiting.
    /// </summary>
    public bool isConnectedEx(bool a_bDefaultValue)
    {
      m_ReconnectSync.AcquireReaderLock(-1);
      try
      {
        if (m_clientSocket == null)
          return false;
        if (status != TStatus.connected)
          return false;
        if (System.Threading.Monitor.TryEnter(this))
        {
          try
          {
            if (m_clientSocket == null)
              return false;
            try
            {
              // Readable with zero bytes available means the peer closed the stream, so the
              // connection is marked lost; status is left as it is on this path.
              if (m_clientSocket.Poll(1, SelectMode.SelectRead) && m_clientSocket.Available == 0)
              {
                m_bConnectionLost = true;
                return false;
              }
            }
            catch (Exception x)
            {
              // Poll errors are only traced; the Connected check below decides the result.
              Trace.WriteLine(x.Message);
            }
            // Falls Vrebindung verloren wurde
            if ((m_clientSocket == null) || !m_clientSocket.Connected)
            {
              m_bConnectionLost = true;
              close();
              return false;
            }
            return true;
          }
          finally
          {
            System.Threading.Monitor.Exit(this);
          }
        }
        else
          return a_bDefaultValue;
      }
      catch
      {
        // Any exception, including one from close, is reported as not connected.
        return false;
      }
      finally
      {
        m_ReconnectSync.ReleaseReaderLock();
      }
    }

    // testen ob Verbindung aufgebaut wurde
    public bool isConnected
    {
      // true, falls Verbindung verfügbar
      get { return isConnectedEx(true); }
    }

    // prüfen ob eine TCPServer-Komponente vorliegt
    public bool isServer
    {
      get
      {
        return m_bServer;
      }
    }

    /// <summary>
    /// Reads like readBytes, then pushes the bytes back to the front of the input queue in reverse
    /// order, so the next read returns them in their original order: for [1,2,3], 3 then 2 then 1
    /// are put at the exit, leaving 1 first.
    /// </summary>
    public byte[] peekBytes(Int32 a_nCount, bool a_bMustHaveSize, Int32 a_nTimeout, bool a_bThrowExceptions)
    {
      byte[] result = readBytes(a_nCount, a_bMustHaveSize, a_nTimeout, a_bThrowExceptions);
      if (result != null)
        for (int i = result.Length - 1; i >= 0; i--)
          m_Inputbuffer.enqueueAtExit(result[i]);
      return result;
    }

    /// <summary>
    /// This overload always throws on failure instead of returning null.
    /// </summary>
    public byte[] readBytes(Int32 a_nCount, bool a_bMustHaveSize, Int32 a_nTimeout)
    {
      return readBytes(a_nCount, a_bMustHaveSize, a_nTimeout, true);
    }

    // Anzahl von Bytes vom TCP-Socket lesen
    public byte[] readBytes(Int32 a_nCount, bool a_bMustHaveSize, Int32 a_nTimeout, bool a_bThrowExceptions)
    {
      if (a_nCount <= 0)
        throw new System.ArgumentException("Der Parameter darf nicht kleiner oder gleich 0 sein", "a_nCount");

      if (a_nTimeout <= 0)
        throw new System.ArgumentException("Der Parameter darf nicht kleiner oder gleich 0 sein", "a_nTimeout");

      // The whole read holds this object's monitor, so reads run one at a time and isConnectedEx
      // returns its default meanwhile.
      lock (this)
      {
        if (m_Status != TStatus.connected)
        {
          if (a_bThrowExceptions == false)
            return null;
          else
          {
            if (m_bConnectionLost)
              throw new CConnectionLostException(this);
            else
              throw new CNotConnectedException(this);
          }
        }

        m_ReconnectSync.AcquireReaderLock(-1);
        try
        {
          // A socket closed underneath raises a SocketException, which the catch below turns into
          // connection lost.
          if (!m_clientSocket.Connected) throw new SocketException();
          // Anzahl bereits empfangen Bytes
          byte[] result = new byte[a_nCount];
          int nStillToReceive = a_nCount;

          // mit Bytes aus dem Puffer auffüllen, falls vorhanden
          if (m_Inputbuffer.count > 0)
          {
            // Queued bytes come first: with 3 queued and a_nCount 10, 3 are copied and 7 are still
            // to receive; with 12 queued, 10 are taken and returned without touching the socket.
            int nCount = Math.Min(m_Inputbuffer.count, a_nCount);
            for (int i = 0; i < nCount; i++)
              result[i] = m_Inputbuffer.dequeue();
            nStillToReceive -= nCount;
            if (nStillToReceive == 0)
              return result;
          }

          // The variable holds the start time; the loop runs until a_nTimeout ms have passed since
          // this point.
          DateTime endTime = DateTime.Now;
          do
          {
            // Poll takes microseconds, hence the factor 1000 on the millisecond timeout.
            if (m_clientSocket.Poll(a_nTimeout * 1000, SelectMode.SelectRead))
            {
              if (m_clientSocket.Available > 0)
              {
                // Empfangen von Bytes
                int nStart = a_nCount - nStillToReceive;
                // Receive may return fewer bytes than asked; nStart puts them after those already
                // in result.
                int nLength = m_clientSocket.Receive(result, nStart, nStillToReceive, SocketFlags.None);
                if (m_LogStreamWriter != null)
                {
                  StringBuilder sb = new StringBuilder();
                  sb.Append("Received (" + CPerformanceCounter.getAbsoluteMS().ToString() + "): ");
                  for (int i = 0; i < nLength; i++)
                  {
                    // Each byte is logged as two hex digits, e.g. 0x0A becomes "0A".
                    string str = result[nStart + i].ToString("X");
                    if (str.Length < 2)
                      str = "0" + str;
                    sb.Append(str);
                    sb.Append(" ");
                  }
                  m_LogStreamWriter.WriteLine(sb.ToString());
                  m_LogStreamWriter.Flush();
                }
                // Below, without a_bMustHaveSize the loop ends after the first poll, whatever
                // amount arrived; with it, the loop continues until full or timed out.
                nStillToReceive -= nLength;
              }
              else
              {
                close();
                m_bConnectionLost = true;
                if (a_bThrowExceptions == false)
                  return null;
                else
                  throw new CConnectionLostException(this);
              }
            }

            // Bedingung: weiterlesen, solange noch Daten fehlen und die volle Größe gefordert ist
            if (!((nStillToReceive > 0) & a_bMustHaveSize))
              break;

          }
          while (a_nTimeout > ((TimeSpan)(DateTime.Now - endTime)).TotalMilliseconds);

          // Falls nicht genug Bytes von Client gesendet wurden
          if ((a_bMustHaveSize == true) && (nStillToReceive > 0))
          {
            // ins Inputbuffer kopieren, falls doch kein vollständiges Paket empfangen wurde und MUSTHAVESIZE auf true gesetzt ist
            for (int i = 0; i < (a_nCount - nStillToReceive); i++)
              m_Inputbuffer.enqueue(result[i]);
            // The partial bytes were queued just above, so the next read starts with them: asking
            // for 10 and getting 4 queues those 4 and returns null.
            return null;
          }
          else if (nStillToReceive == a_nCount)
            return null;

          // falls nicht exakt so viele bytes empfangen wurden
          if (nStillToReceive > 0)
          {
            // Without a_bMustHaveSize a short read is trimmed, e.g. 10 asked and 4 received gives
            // a 4-byte array; zero received has already returned null.
            byte[] tbResult = new byte[a_nCount - nStillToReceive];
            for (int i = 0; i < a_nCount - nStillToReceive; i++)
              tbResult[i] = result[i];
            result = tbResult;
          }
          return result;
        }
        catch (Exception x)
        {
          // Any failure, including the connection-lost exception thrown inside the loop, closes
          // the connection and throws connection lost regardless of a_bThrowExceptions.
          Trace.WriteLine(x.Message);
          close();
          m_bConnectionLost = true;
          throw new CConnectionLostException(this);
        }
        finally
        {
          m_ReconnectSync.ReleaseReaderLock();
        }
      }
    }

    // TCP-Daten schreiben
    public void writeBytes(byte[] a_Buffer)
    {
      if (a_Buffer == null)
        throw new System.NullReferenceException("a_Buffer darf nicht null sein");

      // Writes take only the reader lock, not this object's monitor, so they can run while a read
      // is blocked.
      m_ReconnectSync.AcquireReaderLock(-1);
      try
      {
        if (m_Status != TStatus.connected)
        {
          if (m_bConnectionLost)
            throw new CConnectionLostException(this);
          else
            throw new CNotConnectedException(this);
        }

        try
        {
          if (!m_clientSocket.Connected) throw new SocketException();

          // Verzögerung bei jedem Senden simulieren
          int n = m_nDelay + (a_Buffer.Length * 1000 / m_nSpeedLimit);
          // The pause is Delay ms plus the buffer's transfer time at SpeedLimit bytes per second,
          // e.g. Delay 10 and 1000 bytes at 20000 gives 10 + 50 = 60 ms; 20 ms or less is skipped,
          // and the default limit adds 0.
          if (n > 20)
            System.Threading.Thread.Sleep(n);

          // blockierendes Senden: mit Timeout von 15 Sekunden, genau dann, wenn länger als 15 Sekunden dauert, bis das Paket gesendet werden kann 
          // es wird von anderen Kommunikationskomponenten unterstellt, dass dies ein Verbindungsproblem ist, nicht ein Problem der Gegenstelle,
          // die einfach für mehr als 15 Sekunden ihre Daten nicht lesen kann. Verbindung also passiv als defekt erklären.
          m_clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 15000 + a_Buffer.Length);
          // The send timeout set above grows by one ms per byte, e.g. 5000 bytes give 20000 ms.
          m_clientSocket.Send(a_Buffer);
          if (m_LogStreamWriter != null)
          {
            StringBuilder sb = new StringBuilder();
            sb.Append("Send    (" + CPerformanceCounter.getAbsoluteMS().ToString() + "): ");
            foreach (byte b in a_Buffer)
            {
              string str = b.ToString("X");
              if (str.Length < 2)
                str = "0" + str;
              sb.Append(str);
              sb.Append(" ");
            }
            m_LogStreamWriter.WriteLine(sb.ToString());
            m_LogStreamWriter.Flush();
          }
        }
        catch
        {
          // Any error, a timeout or a closed socket included, closes the connection and reports it
          // lost.
          close();
          throw new CConnectionLostException(this);
        }
      }
      finally
      {
        m_ReconnectSync.ReleaseReaderLock();
      }
    }

    /// <summary>
    /// Hands the accepted socket to a new instance that is already connected, so its status setter
    /// reads the settings and opens its own log. It then sets this one back to serverWaiting so the
    /// server thread accepts the next client; returns null while no client is waiting.
    /// </summary>
    public IfSc getServerConnection()
    {
      lock (this)
      {
        if (status != TStatus.serverAccepted)
          return null;
        
        CScTCP sc = new CScTCP();
        sc.clientSocket = clientSocket;
        sc.status = TStatus.connected;
        sc.m_bServer = true;

        status = TStatus.serverWaiting;
        return sc;
      }
    }

    // neu connecten
    public void reconnect()
    {
      // The writer lock waits for all current readers (reads, writes, close, isConnectedEx) and
      // blocks new ones while the socket is replaced.
      m_ReconnectSync.AcquireWriterLock(-1);
      try
      {
        // Connects a fresh socket to the same remote endpoint without changing status; any failure
        // closes the instance and reports the connection lost.
        EndPoint ep = m_clientSocket.RemoteEndPoint;
        m_clientSocket.Close();
        m_clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        m_clientSocket.Blocking = true;
        m_clientSocket.Connect(ep);
        if (!m_clientSocket.Connected)
          throw new Exception();
      }
      catch
      {
        close();
        throw new CConnectionLostException(this);
      }
      finally
      {
        m_ReconnectSync.ReleaseWriterLock();
      }
    }

    // für externe, zusätzliche Kommunikation
    public Socket getClientSocket()
    {
      // Returned without the lock; reconnect or close may replace or null the field afterwards.
      return m_clientSocket;
    }
  }
}
