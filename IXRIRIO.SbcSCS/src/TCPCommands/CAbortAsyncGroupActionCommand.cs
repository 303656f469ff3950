namespace IXRIRIO.SbcSCS.TCPCommands
{
	using IXRIRIO.BaseInterfacesAndTypes;

	/// <summary>
	/// Command to abort the asynchronous read or write of a group.
	/// </summary>
	class CAbortAsyncGroupActionCommand : CTCPCommand
	{
		override internal void execute()
		{
			// read group
			string groupName = this.m_tcpConnection.sbc.readStringFromInputBuffer("groupName");

			// The core checks the group: it knows it once the client has read or written it.
			this.m_tcpConnection.clientConnnection.abortAsyncGroupAction(groupName);
		}
	}
}
