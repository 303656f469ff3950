using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.CoreSCS
{
	// implements the standard direct connection to a device
	public class CDirectConnectionWrapper : IRemoteClientConnection, ILogging, IDisposable
	{
		/// <summary>
		/// Static, so constructing another wrapper replaces the core used by all existing wrappers.
		/// </summary>
		private static CCoreSCS m_coreSCS; // Use only one core instance
		private CCoreSCS m_ownerCore; // core that created m_clientConnection
		private TimeSpan m_pingTime;
		/// <summary>
		/// Set to null by Dispose; the forwarding members must not be called afterwards.
		/// </summary>
		private IClientConnection m_clientConnection = null;
		private bool m_bConnected = false;

		/// <summary>
		/// a_nPingTime is in milliseconds; the default 1000 gives a ping time of one second.
		/// </summary>
		public CDirectConnectionWrapper(int a_nPingTime = 1000)
		{
			// the host application instantiates only one instance of IRemoteClientConnection for each type of direct connectivity software module
			m_coreSCS = new CCoreSCS(this);
			// Each wrapper owns one client connection on the core; Dispose hands it back so the
			// device link can close once the last client leaves.
			m_ownerCore = m_coreSCS;
			m_clientConnection = m_ownerCore.createNewClientConnection();
			m_pingTime = TimeSpan.FromMilliseconds(a_nPingTime);
		}

		// bytes per second from server
		public int bytesPerSecondFromServer
		{
			get
			{
				return int.MaxValue; // unlimited for local connections
			}
		}

		// bytes per second to server
		public int bytesPerSecondToServer
		{
			get
			{
				return int.MaxValue; // unlimited for local connections
			}
		}

		public string connection
		{
			get
			{
				return m_clientConnection.connection;
			}
			set
			{
				m_clientConnection.connection = value;
			}
		}

		// true, if connection to device established
		public bool isDeviceConnected
		{
			get
			{
				return m_clientConnection.isDeviceConnected;
			}
		}

		// true, if the connection is locally to the device, e.g. com port or e.g. a copy of this object in a stack controller. False, if connection is to a server and multiple user have access.
		public bool isLocalConnection
		{
			get
			{
				return true;
			}
		}

		// true, if connection to server established
		public bool isServerConnected
		{
			get
			{
				// Only mirrors connectToServer and disconnectFromServer; no server is involved.
				return m_bConnected; // no server connected to direct connections
			}
		}

		// return language used by communication module (see STransmissionPrimitiveUtilitiesProxy.language)
		public string language
		{
			get
			{
				return m_clientConnection.language;
			}
			set
			{
				m_clientConnection.language = value;
			}
		}

		public string moduleName
		{
			get
			{
				return m_clientConnection.moduleName;
			}
		}

		public TimeSpan pingTime
		{
			get { return m_pingTime; }
		}

		public event RequestPasswordDelegate requestPasswordEvent;

		public string scmTypeName
		{
			get
			{
				return m_clientConnection.scmTypeName;
			}
		}

		// abort group action
		public void abortAsyncGroupAction(string a_strGroupName)
		{
			m_clientConnection.abortAsyncGroupAction(a_strGroupName);
		}

		// clears the descriptions for all RW group members
		public void clearAllGroups()
		{
			m_clientConnection.clearAllGroups();
		}

		// clears group definition
		public void clearGroup(string a_strGroupName)
		{
			m_clientConnection.clearGroup(a_strGroupName);
		}

		// requests an open communication connection to target device (directly or via server)
		public void connectToDevice()
		{
			m_clientConnection.connectToDevice();
		}

		// connect to server. a_paras can be empty/null. parameters for tcp connection: [server [, port:][, crypto id][, uname][, pword]]
		// interpreted as [tcpserver [, tcpport:][, crypto id][, uname][, captured pword]]
		public void connectToServer(object[] a_args)
		{
			m_bConnected = true;
		}

		// requests to close open communication connection to target device (directly or via server)
		public void disconnectFromDevice()
		{
			m_clientConnection.disconnectFromDevice();
		}

		// disconnect from server
		public void disconnectFromServer()
		{
			m_bConnected = false;
		}

		public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress)
		{
			m_clientConnection.getAsyncGroupState(a_strGroupName, out a_Error, out a_nProgress);
		}

		public string getCommunicationParameter(string a_strParameterName)
		{
			return m_clientConnection.getCommunicationParameter(a_strParameterName);
		}

		public IList<string> getCommunicationParameterNames()
		{
			return m_clientConnection.getCommunicationParameterNames();
		}

		// get current group members parameters.
		public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
		{
			return m_clientConnection.getGroupMembers(a_strGroupName);
		}

		// get information about possible connection possibilities of this scm (ignores current state of communication type, parameters, ...)
		public IList<CConnectionInfo> getPossibleConnections()
		{
			return m_clientConnection.getPossibleConnections();
		}

		/// <summary>
		/// Describes the local machine as a server with no command delay and no group or item
		/// limits.
		/// </summary>
		public TServerProperties getServerProperties()
		{
			TServerProperties serverInfo = new TServerProperties();
			serverInfo.nServerCommandDelay = 0;
			serverInfo.bAdditionalServices = false;
			serverInfo.bMultiSCM = false;
			serverInfo.bReadOnly = false;
			serverInfo.bWebServer = false;
			// int.MaxValue stands for no limit on groups and items.
			serverInfo.nMaxGroups = int.MaxValue;
			serverInfo.nMaxItems = int.MaxValue;
			serverInfo.strComputerName = System.Environment.MachineName;
			serverInfo.strServer = System.Environment.MachineName;
			serverInfo.strUserName = System.Environment.UserName;
			
			return serverInfo;
		}

		public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
		{
			m_clientConnection.readGroupAsync(a_strGroupName, a_Parameters);
		}

		// sends a cyclic read command to the server (if not already activated) and adds a_Parameter or the TTask with a_strGroupName to server's cyclic read command
		public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
		{
			m_clientConnection.readGroupCyclicRegister(a_strGroupName, a_Parameters);
		}

		// calls setCommunicationParameter for each entry in the a_communicationParameters
		public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
		{
			m_clientConnection.setCommunicationParameters(a_communicationParameters);
		}

		// set SCM client that should be used for communication
		public void setScmTypeName(string a_strTypeName)
		{
			m_clientConnection.setScmTypeName(a_strTypeName);
		}

		public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
		{
			m_clientConnection.writeGroupAsync(a_strGroupName, a_Parameters);
		}

		public int requestAdditionalService(string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams)
		{
			return m_clientConnection.requestAdditionalService(a_strName, a_strLocalParams, a_strRemoteParams);
		}

		public void releaseAdditonalService(int a_nHandle)
		{
			m_clientConnection.releaseAdditonalService(a_nHandle);
		}

        /// <summary>
        /// Safe to call more than once; the client connection is dropped from the core only the
        /// first time.
        /// </summary>
        public void Dispose()
        {
			if (m_clientConnection != null)
			{
				m_ownerCore.dropClientConnection(m_clientConnection);
				m_clientConnection = null;
			}
        }

		public void addLogLine(string a_strSource, string a_strMessage, int a_nPriority)
		{
			// currently dropping logs from direct connections
		}
	}
}
