using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using IXRIRIO.BaseInterfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommunicationTools;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SbcSCS.TCPCommands;

namespace IXRIRIO.SbcSCS
{
	/// <summary>
	/// Serves one TCP client of the server: takes the client's login, then reads one command per
	/// frame, executes it on the client connection of the core and answers with a return value
	/// (1: done, followed by the command's results; 0: failed, followed by the error message and
	/// the exception type) in one frame.
	/// </summary>
	public class CTCPConnectionThread : CMyBaseWorkerThread
	{
		/// <summary>
		/// The command codes the client sends, and the commands that execute them
		/// </summary>
		private static readonly Dictionary<byte, Type> s_commands = new Dictionary<byte, Type>()
		{
			{ 1, typeof(CReceiveServerPropertiesCommand) },
			{ 2, typeof(CSetLanguageCommand) },
			{ 3, typeof(CPingCommand) },
			{ 4, typeof(CSetScmTypeNameCommand) },
			{ 5, typeof(CGetModuleNameCommand) },
			{ 6, typeof(CGetPossibleConnectionsCommand) },
			{ 7, typeof(CSetConnectionCommand) },
			{ 8, typeof(CSetCommunicationParametersCommand) },
			{ 9, typeof(CGetCommunicationParameterCommand) },
			{ 10, typeof(CGetCommunicationParameterNamesCommand) },
			{ 11, typeof(CConnectToDeviceCommand) },
			{ 12, typeof(CIsDeviceConnectedCommand) },
			{ 13, typeof(CDisconnectFromDeviceCommand) },
			{ 20, typeof(CAddGroupCommand) },
			{ 21, typeof(CClearGroupCommand) },
			{ 22, typeof(CClearAllGroupsCommand) },
			{ 23, typeof(CReadGroupAsyncCommand) },
			{ 24, typeof(CReadGroupCyclicRegisterCommand) },
			{ 25, typeof(CGetGroupUpdateCommand) },
			{ 26, typeof(CWriteGroupAsyncCommand) },
			{ 27, typeof(CAbortAsyncGroupActionCommand) },
		};

		/// <summary>
		/// The command with which the client leaves
		/// </summary>
		private const byte CLOSE_COMMAND = 255;

		private const int LOGIN_TIMEOUT = 10000;

		private CSbcWrapper m_sbc = new CSbcWrapper(0);
		private IClientConnection m_clientConnection;
		private bool m_bReadOnly;
		private TTCPConnectionInfo m_connectionInfo;
		private Dictionary<string, CTCPGroup> m_groupsDict = new Dictionary<string, CTCPGroup>();

		/// <param name="a_sbc">the accepted connection, stream 0 open</param>
		/// <param name="a_clientConnection">the client connection of the core that executes the commands</param>
		/// <param name="a_bReadOnly">true: the client may not write</param>
		public CTCPConnectionThread(IfSbc a_sbc, IClientConnection a_clientConnection, bool a_bReadOnly)
		{
			m_sbc.sbc = a_sbc;
			m_clientConnection = a_clientConnection;
			m_bReadOnly = a_bReadOnly;
		}

		internal CSbcWrapper sbc
		{
			get { return m_sbc; }
		}

		internal IClientConnection clientConnnection
		{
			get { return m_clientConnection; }
		}

		internal bool isReadOnly
		{
			get { return m_bReadOnly; }
		}

		internal Dictionary<string, CTCPGroup> groupsDict
		{
			get { return m_groupsDict; }
		}

		/// <summary>
		/// Computer and user the client named at its login
		/// </summary>
		public TTCPConnectionInfo connectionInfo
		{
			get { return m_connectionInfo; }
		}

		/// <summary>
		/// True while the client is connected
		/// </summary>
		public bool isConnected
		{
			get { return m_sbc.stillConnected(); }
		}

		protected override int workerMain()
		{
			try
			{
				// login: the client names itself, the server accepts without password (answer 0)
				m_sbc.readBuffer(LOGIN_TIMEOUT);
				m_connectionInfo.clientComputerName = m_sbc.readStringFromInputBuffer("ComputerName");
				m_connectionInfo.clientUserName = m_sbc.readStringFromInputBuffer("UserName");
				addLogLine("login of " + m_connectionInfo.clientUserName + " at " + m_connectionInfo.clientComputerName);
				m_sbc.clearWriteBuffer();
				m_sbc.writeBYTEToSendBuffer(0, "ServerAnswer");
				m_sbc.writeBuffer();

				while (!m_bTerminate && m_sbc.stillConnected())
				{
					if (!m_sbc.isDataAvailable(100))
						continue;

					byte nCommand = m_sbc.readBYTEFromInputBuffer("Command");
					if (nCommand == CLOSE_COMMAND)
						break;
					executeCommand(nCommand);
				}
			}
			catch (Exception e)
			{
				addLogLine("connection ended: " + e.Message);
			}
			finally
			{
				m_sbc.closeAll();
			}
			return 0;
		}

		private void executeCommand(byte a_nCommand)
		{
			m_sbc.clearWriteBuffer();
			try
			{
				Type commandType;
				if (!s_commands.TryGetValue(a_nCommand, out commandType))
					throw new NotSupportedException("The server does not support command " + a_nCommand.ToString() + ".");
				CTCPCommand command = (CTCPCommand)Activator.CreateInstance(commandType, true);
				command.setTCPConnection(this);
				m_sbc.writeBYTEToSendBuffer(1, "ReturnValue");
				command.execute();
			}
			catch (Exception e)
			{
				addLogLine("command " + a_nCommand.ToString() + " failed: " + e.ToString(), 0);
				// the answer holds only the error, and what the command left unread is dropped
				m_sbc.clearWriteBuffer();
				m_sbc.writeBYTEToSendBuffer(0, "ReturnValue");
				m_sbc.writeStringToSendBuffer(e.Message, "ErrorMessage");
				m_sbc.writeStringToSendBuffer(e.GetType().AssemblyQualifiedName, "ExceptionType");
				try
				{
					m_sbc.dropCurrentBlock();
				}
				catch (Exception)
				{
				}
			}
			m_sbc.writeBuffer();
		}

		/// <summary>
		/// Stops serving and closes the connection
		/// </summary>
		public override void stopThread()
		{
			base.stopThread();
			m_sbc.closeAll();
		}

		internal void addLogLine(string a_strMessage)
		{
			addLogLine(a_strMessage, 1);
		}

		internal void addLogLine(string a_strMessage, int a_nPriority)
		{
			Trace.WriteLine("SbcSCS(" + a_nPriority.ToString() + "): " + a_strMessage);
		}

		internal void addLogLine(string a_strName, string[] a_strValues)
		{
			addLogLineStringArray(a_strName, a_strValues);
		}

		internal void addLogLineStringArray(string a_strName, string[] a_strValues)
		{
			addLogLine(a_strName + "=" + (a_strValues == null ? "null" : "[" + string.Join(", ", a_strValues) + "]"));
		}

		internal void addLogLineErrorArray(string a_strName, byte[] a_errors)
		{
			StringBuilder sb = new StringBuilder();
			if (a_errors != null)
				foreach (byte error in a_errors)
					sb.Append((sb.Length > 0 ? ", " : "") + ((RWParameterErrorEnum)error).ToString());
			addLogLine(a_strName + "=" + (a_errors == null ? "null" : "[" + sb.ToString() + "]"));
		}

		internal void addLogLineTimeStampArray(string a_strName, int[] a_nLow, int[] a_nHigh)
		{
			StringBuilder sb = new StringBuilder();
			if (a_nLow != null)
				for (int i = 0; i < a_nLow.Length; i++)
					sb.Append((i > 0 ? ", " : "") + ((uint)a_nLow[i] + ((long)(uint)a_nHigh[i] << 32)).ToString());
			addLogLine(a_strName + "=" + (a_nLow == null ? "null" : "[" + sb.ToString() + "]"));
		}
	}
}
