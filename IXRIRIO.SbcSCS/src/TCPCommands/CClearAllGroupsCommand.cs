namespace IXRIRIO.SbcSCS.TCPCommands
{
	/// <summary>
	/// Command to remove all groups of the client.
	/// </summary>
	class CClearAllGroupsCommand : CTCPCommand
	{
		override internal void execute()
		{
			this.m_tcpConnection.clientConnnection.clearAllGroups();
			this.m_tcpConnection.groupsDict.Clear();
		}
	}
}
