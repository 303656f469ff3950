namespace IXRIRIO.SbcSCS.TCPCommands
{
	using System.Collections.Generic;

	/// <summary>
	/// Command to set communication parameters of the communication module.
	/// </summary>
	class CSetCommunicationParametersCommand : CTCPCommand
	{
		override internal void execute()
		{
			// The count comes first, then the name and value of each parameter.
			int nCount = this.m_tcpConnection.sbc.readInt32FromInputBuffer("count");
			SortedList<string, string> parameters = new SortedList<string, string>();
			for (int i = 0; i < nCount; i++)
			{
				string strName = this.m_tcpConnection.sbc.readStringFromInputBuffer("parameterName");
				parameters[strName] = this.m_tcpConnection.sbc.readStringFromInputBuffer("parameterValue");
			}
			this.m_tcpConnection.clientConnnection.setCommunicationParameters(parameters);
		}
	}
}
