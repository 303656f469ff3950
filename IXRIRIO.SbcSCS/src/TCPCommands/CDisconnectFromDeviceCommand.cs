namespace IXRIRIO.SbcSCS.TCPCommands
{
	/// <summary>
	/// Command to close the link to the device.
	/// </summary>
	class CDisconnectFromDeviceCommand : CTCPCommand
	{
		override internal void execute()
		{
			this.m_tcpConnection.clientConnnection.disconnectFromDevice();
		}
	}
}
