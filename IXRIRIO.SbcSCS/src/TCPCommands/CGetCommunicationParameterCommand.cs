namespace IXRIRIO.SbcSCS.TCPCommands
{
	/// <summary>
	/// Command to send the client the value of one communication parameter.
	/// </summary>
	class CGetCommunicationParameterCommand : CTCPCommand
	{
		override internal void execute()
		{
			string strName = this.m_tcpConnection.sbc.readStringFromInputBuffer("parameterName");
			this.m_tcpConnection.sbc.writeStringToSendBuffer(this.m_tcpConnection.clientConnnection.getCommunicationParameter(strName), "parameterValue");
		}
	}
}
