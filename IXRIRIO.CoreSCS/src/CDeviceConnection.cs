/*
 * Shares one SCM instance, created by type name through the platform provider, among every client
 * connection registered with it. Clients are counted in m_clientConnections. The device is
 * connected while at least one client wants a connection and disconnected when none does. The SCM
 * is disposed when the last client is removed. Calls into the SCM are serialised with lock(this).
 * Group cancellation uses its own lock so that SCM progress callbacks can mark actions cancelled.
 * Cyclic reads from all clients are merged into one request.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.CoreSCS
{
	class CDeviceConnection
	{
		private CCoreSCS m_coreSCS;
		private ISCM m_scm;
		private string m_strSCMTypeName;
		/// <summary>
		/// Records whether this object has asked the SCM to connect; it does not report the SCM's
		/// own link state.
		/// </summary>
		private bool m_bConnected = false;
		private List<CClientConnectionBase> m_clientConnections = new List<CClientConnectionBase>();
		/// <summary>
		/// Holds the guids of groups whose running read or write should be cancelled; each value
		/// equals its key.
		/// </summary>
		private Dictionary<string, string> m_strCancelGroupGUIDDict = new Dictionary<string, string>();

		// will be called by client connection to create a new SCM conection instance
		internal CDeviceConnection(CCoreSCS a_coreSCS, string a_strSCMTypeName)
		{
			m_strSCMTypeName = a_strSCMTypeName;
			m_coreSCS = a_coreSCS;

			try
			{
				m_scm = CCoreSCS.provider.createNewSCMInstance(m_strSCMTypeName);
				a_coreSCS.addLogLine("Loaded SCM:" + m_scm.GetType().FullName, 0);
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				// A TargetInvocationException comes from a constructor run through reflection, so
				// the useful cause is logged before the exception is rethrown unchanged.
				a_coreSCS.addLogLine("TargetInvocationException inner Exception:" + e.InnerException.ToString(), 0);
				throw;
			}

			// The SCM writes its log lines into the core's log.
			m_scm.log = m_coreSCS.log;
		}

		internal CCoreSCS coreSCS
		{
			get { return m_coreSCS; }
		}

		internal void addClientConnection(CClientConnectionBase a_clientConnection)
		{
			lock (this)
			{
				m_clientConnections.Add(a_clientConnection);
			}
		}

		internal void removeClientConnection(CClientConnectionBase a_clientConnection)
		{
			lock (this)
			{
				m_clientConnections.Remove(a_clientConnection);
				// The status is updated first, so a removed client that was connected no longer
				// keeps the device connected and the SCM disconnects before it is disposed.
				updateConnectionStatus();
				if (m_clientConnections.Count == 0)
				{
					m_coreSCS.dropDeviceConnection(this);
					// release the instance of the SCM; causes disconnecting the device
					if (m_scm is IDisposable)
						((IDisposable)m_scm).Dispose();
					// After this the instance has no SCM, so it must not be used again.
					m_scm = null;
				}
			}
		}

		internal string moduleName
		{
			get
			{
				return m_scm.moduleName;
			}
		}

		internal IList<CConnectionInfo> getPossibleConnections()
		{
			return m_scm.getPossibleConnections();
		}

		// return language used by communication module (see STransmissionPrimitiveUtilitiesProxy.language)
		internal string language
		{
			get
			{
				return m_scm.language;
			}
			set
			{
				m_scm.language = value;
			}
		}

		internal string connection
		{
			get
			{
				return m_scm.connection;
			}
			set
			{
				m_scm.connection = value;
			}
		}

		internal bool isConnectionCompatible(CClientConnectionBase a_askingClientConnection, string a_strSCMTypeName, string a_strConnection, SortedList<string, string> a_communicationSettingsList)
		{
			if (m_strSCMTypeName != a_strSCMTypeName)
				return false;

			lock (this)
			{
				// A device connection with no clients, or with only the asking client, can be
				// reconfigured freely, so any connection and settings count as compatible.
				if (m_clientConnections.Count == 0 || (m_clientConnections.Count == 1 && m_clientConnections[0] == a_askingClientConnection))
					return true; // is this the only client using this device connection?
			}

			lock (this)
			{
				// A connection shared with other clients is only reused when its connection string
				// matches exactly and the SCM accepts the requested parameter set.
				if (m_scm.connection != a_strConnection)
					return false;

				return m_scm.isCommunicationParameterSetCompatible(a_communicationSettingsList);
			}
		}

		internal void setCommunicationParameters(SortedList<string, string> a_communicationParametersList)
		{
			lock (this)
			{
				foreach (KeyValuePair<string, string> entry in a_communicationParametersList)
					m_scm.setCommunicationParameter(entry.Key, entry.Value);
			}
		}

		internal string getCommunicationParameter(string a_strParameterName)
		{
			lock (this)
			{
				return m_scm.getCommunicationParameter(a_strParameterName);
			}
		}

		internal IList<string> getCommunicationParameterNames()
		{
			lock (this)
			{
				return m_scm.getCommunicationParameterNames();
			}
		}

		internal void connectToDevice()
		{
			updateConnectionStatus();
		}

		internal void disconnectFromDevice()
		{
			updateConnectionStatus();
		}


		private void updateConnectionStatus()
		{
			// as soon as any of the clients wants a connection, connect to device.
			// when none of the clients is connected disconnect from device
			lock (this)
			{
				bool bAnyConnected = false;
				foreach (CClientConnectionBase client in m_clientConnections)
				{
					if (client.isConnected)
					{
						bAnyConnected = true;
						break;
					}
				}

				// The SCM is called only on a change. Example: two clients connected, one
				// disconnects, bAnyConnected stays true and nothing happens. When the second also
				// disconnects, disconnectFromDevice runs once.
				if (m_bConnected && !bAnyConnected)
				{
					m_scm.disconnectFromDevice();
					m_bConnected = false;
				}
				else if (!m_bConnected && bAnyConnected)
				{
					m_scm.connectToDevice();
					m_bConnected = true;
				}
			}
		}

		internal bool isDeviceConnected()
		{
			lock (this)
			{
				// If no connection was requested, the SCM is not asked.
				if (!m_bConnected)
					return false;

				return m_scm.isDeviceConnected();
			}
		}

		internal void readGroupAsync(CClientGroup a_group)
		{
			lock (this)
			{
				// The group guid becomes the action name, which readWriteProgress matches against
				// the cancel dictionary.
				m_scm.readParametersFromDeviceAsync(a_group.guid, a_group.parameters, readWriteProgress);
			}
		}

		internal void writeGroupAsync(CClientGroup a_group)
		{
			lock (this)
			{
				m_scm.writeParametersToDeviceAsync(a_group.guid, a_group.parameters, readWriteProgress);
			}
		}
		
		internal void abortAsyncGroupAction(CClientGroup a_group)
		{
			lock (m_strCancelGroupGUIDDict)
			{
				// An entry is removed only when a progress event with that guid arrives, so
				// completed groups are not recorded.
				if (a_group.isGroupCompleted())
					return;

				if (!m_strCancelGroupGUIDDict.ContainsKey(a_group.guid))
					m_strCancelGroupGUIDDict.Add(a_group.guid, a_group.guid);
			}
		}

        void readWriteProgress(object sender, CProgressEventArgs args)
        {
			lock (m_strCancelGroupGUIDDict)
			{
				if (m_strCancelGroupGUIDDict.ContainsKey(args.actionName))
				{
					// Cancellation is one-shot: the entry is consumed by the first progress event
					// for that action.
					args.cancel = true;
					m_strCancelGroupGUIDDict.Remove(args.actionName);
				}
			}
        }

		internal void updateCyclicParameters()
		{
			lock (this)
			{
				// Builds one entry per parameter id across all clients' cyclic groups. Example:
				// two clients both reading id "A" cyclically produce a single entry whose
				// clientReadWriteParameters holds both client parameters.
				List<CReadWriteParameter> cyclicRWParameters = new List<CReadWriteParameter>();
				Dictionary<string, CCyclicReadWriteParameter> cyclicParametersDict = new Dictionary<string, CCyclicReadWriteParameter>();
				foreach (CClientConnectionBase client in m_clientConnections)
				{
					foreach (CClientGroup group in client.groupsDict.Values)
					{
						if (group.isCyclicGroup)
						{
							foreach (CReadWriteParameter rwParameter in group.parameters)
							{
								if (!cyclicParametersDict.ContainsKey(rwParameter.id))
								{
									CCyclicReadWriteParameter cyclicRWParameter = new CCyclicReadWriteParameter() { id = rwParameter.id };
									cyclicRWParameters.Add(cyclicRWParameter);
									cyclicParametersDict.Add(rwParameter.id, cyclicRWParameter);
								}
								cyclicParametersDict[rwParameter.id].clientReadWriteParameters.Add(rwParameter);
							}
						}
					}
				}
				m_scm.readParametersCyclic(cyclicRWParameters);
			}
		}

		internal string getScmTypeName()
		{
			return m_strSCMTypeName;
		}
	}
}
