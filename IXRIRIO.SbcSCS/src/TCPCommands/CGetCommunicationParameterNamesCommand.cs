namespace IXRIRIO.SbcSCS.TCPCommands
{
	using System.Linq;

	/// <summary>
	/// Command to send the client the names of the communication parameters the communication module knows.
	/// </summary>
	class CGetCommunicationParameterNamesCommand : CTCPCommand
	{
		override internal void execute()
		{
			this.m_tcpConnection.sbc.writeStringArrayToSendBuffer(this.m_tcpConnection.clientConnnection.getCommunicationParameterNames().ToArray(), "parameterNames");
		}
	}
}
