namespace IXRIRIO.SbcSCS.TCPCommands
{
	using System.Linq;
	using IXRIRIO.BaseInterfacesAndTypes;

	/// <summary>
	/// Command to send the client the connections the communication module offers.
	/// </summary>
	class CGetPossibleConnectionsCommand : CTCPCommand
	{
		override internal void execute()
		{
			CConnectionInfo[] connections = this.m_tcpConnection.clientConnnection.getPossibleConnections().ToArray();

			// The client reads the strings first and the display names second, matched by index.
			this.m_tcpConnection.sbc.writeStringArrayToSendBuffer(connections.Select(c => c.connectionString).ToArray(), "connectionStrings");
			this.m_tcpConnection.sbc.writeStringArrayToSendBuffer(connections.Select(c => c.connectionDisplayName).ToArray(), "connectionDisplayNames");
		}
	}
}
