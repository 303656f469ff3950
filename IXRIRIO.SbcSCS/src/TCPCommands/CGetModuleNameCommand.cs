namespace IXRIRIO.SbcSCS.TCPCommands
{
	/// <summary>
	/// Command to send the client the name of the module the communication module belongs to.
	/// </summary>
	class CGetModuleNameCommand : CTCPCommand
	{
		override internal void execute()
		{
			this.m_tcpConnection.sbc.writeStringToSendBuffer(this.m_tcpConnection.clientConnnection.moduleName, "moduleName");
		}
	}
}
