namespace IXRIRIO.SbcSCS.TCPCommands
{
	using System;

	using IXRIRIO.BaseInterfacesAndTypes;

	/// <summary>
	/// Command to read a group asynchronously.
	/// </summary>
	class CReadGroupAsyncCommand : CTCPCommand
	{
		/// <summary>
		/// Reads an asynchronous group. Returns immediatly; the values go to the client with the get group updates later.
		/// </summary>
		override internal void execute()
		{
			// read group
			string groupName = this.m_tcpConnection.sbc.readStringFromInputBuffer("groupName");

			// check if group is not exists
			if (!this.m_tcpConnection.groupsDict.ContainsKey(groupName))
			{
				throw new ArgumentException("There is no group:" + groupName, "strGroupName");
			}

			CTCPGroup group = this.m_tcpConnection.groupsDict[groupName];
			this.m_tcpConnection.clientConnnection.readGroupAsync(group.groupName, group.parameters);
			group.groupAction = GroupAction.READ_ASYNC;
		}
	}
}
