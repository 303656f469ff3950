namespace IXRIRIO.SbcSCS.TCPCommands
{
	/// <summary>
	/// Command to set the language of the texts the communication module returns.
	/// </summary>
	class CSetLanguageCommand : CTCPCommand
	{
		override internal void execute()
		{
			string strLanguage = this.m_tcpConnection.sbc.readStringFromInputBuffer("Language");
			this.m_tcpConnection.clientConnnection.language = strLanguage;
		}
	}
}
