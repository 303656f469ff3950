namespace IXRIRIO.SbcSCS.TCPCommands
{
	/// <summary>
	/// Command to select the connection the communication module uses.
	/// </summary>
	class CSetConnectionCommand : CTCPCommand
	{
		override internal void execute()
		{
			string strConnection = this.m_tcpConnection.sbc.readStringFromInputBuffer("connection");
			this.m_tcpConnection.clientConnnection.connection = strConnection;
		}
	}
}
