namespace IXRIRIO.SbcSCS.TCPCommands
{
	/// <summary>
	/// Command to tell the client whether the device is connected.
	/// </summary>
	class CIsDeviceConnectedCommand : CTCPCommand
	{
		override internal void execute()
		{
			this.m_tcpConnection.sbc.writeBOOLToSendBuffer(this.m_tcpConnection.clientConnnection.isDeviceConnected, "connected");
		}
	}
}
