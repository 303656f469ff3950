namespace IXRIRIO.SbcSCS.TCPCommands
{
	/// <summary>
	/// Command to open the link to the device.
	/// </summary>
	class CConnectToDeviceCommand : CTCPCommand
	{
		override internal void execute()
		{
			this.m_tcpConnection.clientConnnection.connectToDevice();
		}
	}
}
