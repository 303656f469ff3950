/*
 * Client side of a TCP link to a remote service: it connects and authenticates, measures link
 * speed, then forwards device and group requests as small command objects that write a request and
 * read the reply through m_sbc. connectToServer builds the link, runs the handshake in
 * serverConnect, sends the language, caches the server properties and starts the group manager
 * thread. Group calls are then delegated to that thread's tables. Loss of the link is noticed in
 * isServerConnectedInternal, which tears everything down, and the instance itself is the lock used
 * by the handshake and by teardown.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommunicationTools;
using IXRIRIO.PureBaseTools;

using MD5 = System.Security.Cryptography.MD5CryptoServiceProvider;

using IXRIRIO.SbcSCSClient.TCPCommands;

namespace IXRIRIO.SbcSCSClient
{
  /// <summary>
  /// This class implements the interface IXRIRIO.BaseInterfacesAndTypes.IClientConnection
  /// and the additional functions connectToServer, clearAllGroups, pingTime, connectToDevice,
  /// disconnectFromDevice, isDeviceConnected, language.
  /// A client will use an instance of this type to talk to a remote client that
  /// uses a CTCPServerConnection instance to provide some service for the client.
  /// For a client to talk to a CTCPServerConnection instance it first needs to call
  /// the connectToServer method to connect to a particular server.
  /// After this the isServerConnected method will return true if this has succeeded
  /// and the client can start communicating with the remote client.
  /// The disconnectFromServer method will disconnect the client from the remote client.
  /// Before the client can communicate with a device by either an asynchronous/synchronous
  /// read or write, the client must call the connectToDevice function.
  /// If the client is done with the communication the disconnectFromDevice function will
  /// close the connection.
  /// All this function will return immediately without blocking, the error information for
  /// a group can be determined by calling the getAsyncGroupState function.
  /// </summary>
  public class CTCPClientConnection : IRemoteClientConnection, IClientConnection, IClientDeviceCommunication
  {
    CSbcWrapper m_sbc; //holds the connection to the client and the connection state (if connected)
    internal CSbcWrapper sbc { get { return m_sbc; } }
    CBaseLanguageResourceManager m_rm;
    internal CBaseLanguageResourceManager rm { get { return m_rm; } }
    /// <summary>
    /// True only during connectToServer; while set, isServerConnectedInternal reports connected and
    /// the idle pinger holds off.
    /// </summary>
    bool m_bServerConnecting = false;

    /// <summary>
    /// Created only after a completed connect and stopped on disconnect or detected loss; the group
    /// methods reach it after testNotConnectedToServer.
    /// </summary>
    CGroupManagerThread m_groupManagerThread;

    TServerProperties m_serverProperties;

    /// <summary>
    /// Loads the message texts used in exception messages and selects eng; nothing is sent until
    /// connectToServer.
    /// </summary>
    public CTCPClientConnection()
    {
      m_rm = new CBaseLanguageResourceManager();
      m_rm.loadFromXMLFile("SbcSCSClientLanguages.xml");
      m_rm.setLanguage("eng"); //setting default language
      isLocalConnection = false;
    }

    /// <summary>
    /// Ten seconds, used for the connect attempt and for each handshake reply.
    /// </summary>
    internal static readonly TimeSpan DEFAULT_TIMEOUT = new TimeSpan(0, 0, 10);

    TimeSpan m_TimeoutNormal = DEFAULT_TIMEOUT; //use that for normal requests.

    /// <summary>
    /// a_args holds the host as a string, the port as an int and an int passed on as the guaranteed
    /// receive value, in that order; the casts throw InvalidCastException on other types.
    /// </summary>
    public void connectToServer(object[] a_args)
    {
      string a_strIpAddressOrName = (string)a_args[0];
      isLocalConnection = a_strIpAddressOrName == "127.0.0.1" || a_strIpAddressOrName.ToLowerInvariant().Trim() == "localhost";
      int a_nPort = (int)a_args[1];
      int a_nGuaranteedBPSRec = (int)a_args[2];

      // A wrapper left from a lost link does not block a new connect; only one whose link still
      // reports connected throws.
      if (m_sbc != null)
      {
        if (m_sbc != null && m_sbc.sbc != null)
        {
          if (m_sbc.sbc.isConnected)
          {
            throw new InvalidOperationException(m_rm.getString("strAlreadyConnectedToServerException"));
          }
        }
      }

      try
      {
        m_bServerConnecting = true;
        // The pinger is created before the socket so the handshake goes through it; its idle loop
        // waits while m_bServerConnecting is set.
        m_sbc = new CPingSbcWrapper(this);
        m_sbc.sbc = CGenericClient.connectToServer(a_strIpAddressOrName, a_nPort, a_nGuaranteedBPSRec, (int)m_TimeoutNormal.TotalMilliseconds, false, "client->CTCPServer");

        serverConnect();

        if (m_sbc == null)
        {
          return;
        }

        setLanguageInternal();

        receiveServerPropertiesInternal();

        m_groupManagerThread = new CGroupManagerThread(this);
        m_groupManagerThread.startThread();
      }
      catch (System.Exception)
      {
        // A failure at any step closes and disposes the partial link so a later connectToServer
        // starts over, then rethrows the original exception.
        if (m_sbc != null)
        {
          m_sbc.closeAll();
          ((CPingSbcWrapper)m_sbc).Dispose();
          m_sbc = null;
        }
        throw;
      }
      finally
      {
        // Cleared in finally so a failed connect does not leave isServerConnected reporting true.
        m_bServerConnecting = false;
      }
    }

    /// <summary>
    /// Checks only that a wrapper exists, not that the link is still up.
    /// </summary>
    void testNotConnectedToServer()
    {
      if (m_sbc == null)
      {
        throw new Exception(m_rm.getString("strNotConnectedException"));
      }
    }

    /// <summary>
    /// Called from isServerConnected with the instance lock held. A wrapper whose link reports
    /// disconnected is treated as lost: the pinger is disposed, the link closed, the poller
    /// stopped, m_sbc cleared and false returned.
    /// </summary>
    internal bool isServerConnectedInternal()
    {
      if (m_bServerConnecting)
      {
        return true;
      }
      try
      {
        if (m_sbc != null)
        {
          if (m_sbc.sbc.isConnected)
          {
            return true;
          }
          throw new Exception(m_rm.getString("strConnectionToServerLostException"));
        }
        return false;
      }
      catch (Exception)
      {
        if (m_sbc != null)
        {
          ((CPingSbcWrapper)m_sbc).Dispose();
          m_sbc.closeAll();
        }
        lock (this)
        {
          if (m_groupManagerThread != null)
          {
            m_groupManagerThread.stopThread();
            m_groupManagerThread = null;
          }
          m_sbc = null;
        }
        return false;
      }
    }

    public bool isLocalConnection { get; private set; }

    public bool isServerConnected
    {
      get
      {
        // If another thread holds the lock, for example during a handshake or disconnect, this
        // does not wait and only reports whether a wrapper exists.
        if (Monitor.TryEnter(this))
        {
          try
          {
            return isServerConnectedInternal();
          }
          finally
          {
            Monitor.Exit(this);
          }
        }
        else
        {
          return m_sbc != null;
        }
      }
    }

    /// <summary>
    /// Stops the poller first so it does not send on a link being closed, then throws if there is
    /// no wrapper. A live link gets the close command; the wrapper is released either way, and an
    /// exception follows if the link was already down.
    /// </summary>
    public void disconnectFromServer()
    {
      lock (this)
      {
        if (m_groupManagerThread != null)
        {
          m_groupManagerThread.stopThread();
          m_groupManagerThread = null;
        }

        testNotConnectedToServer();

        // Read once so the same value decides both whether the close command is sent and whether
        // to throw afterwards.
        bool bIsConnected = m_sbc.sbc.isConnected;
        if (bIsConnected)
        {
          m_sbc.clearWriteBuffer();
          m_sbc.writeBYTEToSendBuffer((byte)ETCPCommandCodes.eClose, "Command");
          m_sbc.writeBuffer();
        }

        m_sbc.closeAll();
        ((CPingSbcWrapper)m_sbc).Dispose();
        m_sbc = null;

        if (!bIsConnected)
        {
          throw new Exception(m_rm.getString("strNotConnectedException"));
        }
      }
    }

    /// <summary>
    /// Sends machine and user name, then loops while the server answers 1: each pass asks
    /// requestPasswordEvent for a password and replies with the MD5 hash of the ASCII text
    /// challenge, colon, password. Answer 2, or a null password, closes the link and throws; any
    /// other answer ends the loop. Link speed is measured afterwards.
    /// </summary>
    void serverConnect()
    {
      string password = "";
      lock (this)
      {
        m_sbc.clearWriteBuffer();
        m_sbc.writeStringToSendBuffer(Environment.MachineName, "ComputerName");
        m_sbc.writeStringToSendBuffer(Environment.UserName, "UserName");
        m_sbc.writeBuffer();
        m_sbc.readBuffer((int)DEFAULT_TIMEOUT.TotalMilliseconds);
        m_sbc.clearWriteBuffer();
        byte anwserByte = m_sbc.readBYTEFromInputBuffer("ServerAnswer");
        while (anwserByte == 1) //1:passwordRequest
        {
          string challenge = m_sbc.readStringFromInputBuffer("Challenge");
          CPasswordRequestEventArgs pw = new CPasswordRequestEventArgs();
          if (requestPasswordEvent != null)
          {
            requestPasswordEvent(this, pw);
          }
          password = pw.password;
          if (password == null)
          {
            m_sbc.closeAll();
            ((CPingSbcWrapper)m_sbc).Dispose();
            m_sbc = null;
            throw new Exception(m_rm.getString("strPasswordFailedException"));
          }

          MD5 md5 = new MD5();
          // Only the hash goes over the link; the password itself is kept as the shared secret
          // below.
          Byte[] challengeResponse = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(challenge + ":" + pw.password));
          m_sbc.writeBYTEArrayToSendBuffer(challengeResponse, "Password");
          m_sbc.writeBuffer();
          m_sbc.readBuffer((int)DEFAULT_TIMEOUT.TotalMilliseconds);
          m_sbc.clearWriteBuffer();
          anwserByte = m_sbc.readBYTEFromInputBuffer("ServerAnswer");
          if (anwserByte == 2) //passwordError
          {
            m_sbc.closeAll();
            ((CPingSbcWrapper)m_sbc).Dispose();
            m_sbc = null;
            throw new Exception(m_rm.getString("strPasswordFailedException"));
          }
        }
      }

      //Set the password as shared secret
      m_sbc.sbc.setSharedSecrect(0, password);

      //test ping time;
      DateTime t0 = DateTime.Now;
      ping(0, 0);
      ping(0, 0);
      ping(0, 0);
      ping(0, 0);
      DateTime t1 = DateTime.Now;
      TimeSpan ts = t1 - t0;
      // Mean of four round trips: 80 ms in total gives a pingTime of 20 ms, which the group poller
      // doubles as its wait.
      pingTime = new TimeSpan(ts.Ticks / 4);

      const int minTime = 100;
      //measure upload
      int bytes = 64;
      // The payload grows sixteenfold per try, 1024, 16384 and then 262144 bytes, until one
      // transfer takes at least 100 ms; the bytes < 131072 test stops it after the 262144-byte try
      // at the latest.
      do
      {
        bytes *= 16;
        t0 = DateTime.Now;
        ping(bytes, 0);
        t1 = DateTime.Now;
        ts = t1 - t0;
      } while (ts.TotalMilliseconds < minTime && bytes < 131072);
      TimeSpan timeSpan = t1 - t0;
      if (timeSpan.TotalSeconds != 0)
      {
        // Uses only the last try, for example 16384 bytes in 0.2 s gives 81920.
        bytesPerSecondToServer = (int)(bytes / timeSpan.TotalSeconds);
      }
      else
      {
        bytesPerSecondToServer = int.MaxValue; //inconceivable fast
      }

      //measure download
      bytes = 64;
      // Same search as above, with the payload in the reply instead of the request.
      do
      {
        bytes *= 16;
        t0 = DateTime.Now;
        ping(0, bytes);
        t1 = DateTime.Now;
        ts = t1 - t0;
      } while (ts.TotalMilliseconds < minTime && bytes < 131072);
      timeSpan = t1 - t0;
      if (timeSpan.TotalSeconds != 0)
      {
        bytesPerSecondFromServer = (int)(bytes / timeSpan.TotalSeconds);
      }
      else
      {
        bytesPerSecondFromServer = int.MaxValue; //inconceivable fast
      }
    }

    /// <summary>
    /// Read by the idle pinger so it does not ping during connect.
    /// </summary>
    internal bool isServerConnecting()
    {
      return m_bServerConnecting;
    }

    public TimeSpan pingTime { get; private set; }
    public int bytesPerSecondToServer { get; private set; }
    public int bytesPerSecondFromServer { get; private set; }

    /// <summary>
    /// Throws if not connected; the server drops all groups before the local tables are emptied.
    /// </summary>
    public void clearAllGroups()
    {
      testNotConnectedToServer();
      m_groupManagerThread.clearAllGroups();
    }

    string m_strModuleName = null;

    /// <summary>
    /// Requested from the server on first read and cached; later reads do not contact the server.
    /// </summary>
    public string moduleName
    {
      get
      {
        if (m_strModuleName == null)
        {
          TCPCommands.CGetModuleNameCommand getModuleNameCommand = new TCPCommands.CGetModuleNameCommand();
          getModuleNameCommand.execute(this);
          m_strModuleName = getModuleNameCommand.moduleName;
        }
        return m_strModuleName;
      }
    }

    string m_strScmTypeName = null;

    /// <summary>
    /// The local value is stored only after the command returns, so scmTypeName holds the last
    /// value the server accepted.
    /// </summary>
    public void setScmTypeName(string a_strTypeName)
    {
      TCPCommands.CSetScmTypeNameCommand setScmTypeNameCommand = new TCPCommands.CSetScmTypeNameCommand();
      setScmTypeNameCommand.scmTypeName = a_strTypeName;
      setScmTypeNameCommand.execute(this);
      m_strScmTypeName = a_strTypeName;
    }

    public void connectToDevice()
    {
      TCPCommands.CConnectToDeviceCommand connectToDeviceCommand = new TCPCommands.CConnectToDeviceCommand();
      connectToDeviceCommand.execute(this);
    }

    public void disconnectFromDevice()
    {
      TCPCommands.CDisconnectFromDeviceCommand disconnectFromDeviceCommand = new TCPCommands.CDisconnectFromDeviceCommand();
      disconnectFromDeviceCommand.execute(this);
    }

    public bool isDeviceConnected
    {
      get
      {
        TCPCommands.CIsDeviceConnectedCommand isDeviceConnectedCommand = new TCPCommands.CIsDeviceConnectedCommand();
        isDeviceConnectedCommand.execute(this);
        return isDeviceConnectedCommand.connected;
      }
    }

    public event RequestPasswordDelegate requestPasswordEvent;

    string m_strConnection = null;

    public string connection
    {
      get
      {
        return m_strConnection;
      }
      // As with setScmTypeName, the stored value changes only after the command returns.
      set
      {
        TCPCommands.CSetConnectionCommand setConnectionCommand = new TCPCommands.CSetConnectionCommand();
        setConnectionCommand.connection = value;
        setConnectionCommand.execute(this);
        m_strConnection = value;
      }
    }

    public IList<CConnectionInfo> getPossibleConnections()
    {
      TCPCommands.CGetPossibleConnectionsCommand getPossibleConnectionsCommand = new TCPCommands.CGetPossibleConnectionsCommand();
      getPossibleConnectionsCommand.execute(this);
      return getPossibleConnectionsCommand.possibleConnections;
    }

    public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
    {
      TCPCommands.CSetCommunicationParametersCommand setCommunicationParametersCommand = new TCPCommands.CSetCommunicationParametersCommand();
      setCommunicationParametersCommand.parameters = a_communicationParameters;
      setCommunicationParametersCommand.execute(this);
    }

    public string getCommunicationParameter(string a_strParameterName)
    {
      TCPCommands.CGetCommunicationParameterCommand getCommunicationParameterCommand = new TCPCommands.CGetCommunicationParameterCommand();
      getCommunicationParameterCommand.parameterName = a_strParameterName;
      getCommunicationParameterCommand.execute(this);
      return getCommunicationParameterCommand.parameterValue;
    }

    public IList<string> getCommunicationParameterNames()
    {
      TCPCommands.CGetCommunicationParameterNamesCommand getCommunicationParameterNamesCommand = new TCPCommands.CGetCommunicationParameterNamesCommand();
      getCommunicationParameterNamesCommand.execute(this);
      return getCommunicationParameterNamesCommand.parameterNames;
    }

    public TServerProperties getServerProperties()
    {
      testNotConnectedToServer();
      return m_serverProperties;
    }

    /// <summary>
    /// Setting updates the local message texts and, when a wrapper exists, sends the language to
    /// the server.
    /// </summary>
    public string language
    {
      get
      {
        return m_rm.getLanguage();
      }
      set
      {
        m_rm.setLanguage(value);
        setLanguageInternal();
      }
    }

    public void releaseAdditonalService(int a_nHandle)
    {
      throw new NotSupportedException();
    }

    public int requestAdditionalService(string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams)
    {
      throw new NotSupportedException();
    }

    public string scmTypeName
    {
      get
      {
        return m_strScmTypeName;
      }
    }

    public void clearGroup(string a_strGroupName)
    {
      testNotConnectedToServer();
      m_groupManagerThread.clearGroup(a_strGroupName);
    }

    /// <summary>
    /// Registers the group locally and on the server, then starts the read. If starting fails, the
    /// group is cleared again so the name can be reused, and the error is rethrown; progress is
    /// then read through getAsyncGroupState.
    /// </summary>
    public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
    {
      testNotConnectedToServer();
      m_groupManagerThread.addGroup(a_strGroupName, a_Parameters, false);
      try
      {
        TCPCommands.CReadGroupAsyncCommand readGroupAsyncCommand = new TCPCommands.CReadGroupAsyncCommand();
        readGroupAsyncCommand.groupName = a_strGroupName;
        readGroupAsyncCommand.execute(this);
      }
      catch (System.Exception)
      {
        m_groupManagerThread.clearGroup(a_strGroupName);
        throw;
      }
    }

    public void abortAsyncGroupAction(string a_strGroupName)
    {
      TCPCommands.CAbortAsyncGroupActionCommand abortAsyncGroupActionCommand = new TCPCommands.CAbortAsyncGroupActionCommand();
      abortAsyncGroupActionCommand.groupName = a_strGroupName;
      abortAsyncGroupActionCommand.execute(this);
    }

    /// <summary>
    /// Like readGroupAsync, but the group is registered with the parameters' data so the server has
    /// the values to write.
    /// </summary>
    public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
    {
      testNotConnectedToServer();
      m_groupManagerThread.addGroup(a_strGroupName, a_Parameters, true);
      try
      {
        TCPCommands.CWriteGroupAsyncCommand writeGroupAsyncCommand = new TCPCommands.CWriteGroupAsyncCommand();
        writeGroupAsyncCommand.groupName = a_strGroupName;
        writeGroupAsyncCommand.execute(this);
      }
      catch (System.Exception)
      {
        m_groupManagerThread.clearGroup(a_strGroupName);
        throw;
      }
    }

    public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress)
    {
      testNotConnectedToServer();
      m_groupManagerThread.getAsyncGroupState(a_strGroupName, out a_Error, out a_nProgress);
    }

    /// <summary>
    /// Same registration and rollback pattern for a cyclic read registration; the poller keeps
    /// copying the latest values into the caller's parameters.
    /// </summary>
    public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
    {
      testNotConnectedToServer();
      m_groupManagerThread.addGroup(a_strGroupName, a_Parameters, false);
      try
      {
        TCPCommands.CReadGroupCyclicRegisterCommand readGroupCyclicRegisterCommand = new TCPCommands.CReadGroupCyclicRegisterCommand();
        readGroupCyclicRegisterCommand.groupName = a_strGroupName;
        readGroupCyclicRegisterCommand.execute(this);
      }
      catch (System.Exception)
      {
        m_groupManagerThread.clearGroup(a_strGroupName);
        throw;
      }

      return;
    }

    public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
    {
      testNotConnectedToServer();
      return m_groupManagerThread.getGroupMembers(a_strGroupName);
    }

    /// <summary>
    /// The two counts set the payload size in each direction; zero and zero give the plain round
    /// trip used for pingTime and by the idle pinger.
    /// </summary>
    internal void ping(int a_nBytesToSend, int a_nBytesToReceive)
    {
      TCPCommands.CPingCommand pingCommand = new TCPCommands.CPingCommand();
      pingCommand.bytesToSend = a_nBytesToSend;
      pingCommand.bytesToReceive = a_nBytesToReceive;
      pingCommand.execute(this);
    }

    /// <summary>
    /// Skipped when there is no wrapper, so a language set while disconnected only changes local
    /// texts until the next connect.
    /// </summary>
    void setLanguageInternal()
    {
      if (m_sbc != null)
      {
        TCPCommands.CSetLanguageCommand setLanguageCommand = new TCPCommands.CSetLanguageCommand();
        setLanguageCommand.language = language;
        setLanguageCommand.execute(this);
      }
    }

    /// <summary>
    /// The result is kept in m_serverProperties and returned by getServerProperties without another
    /// request.
    /// </summary>
    void receiveServerPropertiesInternal()
    {
      TCPCommands.CReceiveServerProperiesCommand receiveServerPropertiesCommand = new TCPCommands.CReceiveServerProperiesCommand();
      receiveServerPropertiesCommand.execute(this);
      m_serverProperties = receiveServerPropertiesCommand.serverProperties;
    }
  }
}
