namespace IXRIRIO.SbcSCS.TCPCommands
{
	using System;

	using IXRIRIO.BaseInterfacesAndTypes;

	/// <summary>
	/// Command to remove a group of the client.
	/// </summary>
	class CClearGroupCommand : CTCPCommand
	{
		override internal void execute()
		{
			// read group
			string groupName = this.m_tcpConnection.sbc.readStringFromInputBuffer("groupName");

			// check if group is not exists
			if (!this.m_tcpConnection.groupsDict.ContainsKey(groupName))
			{
				throw new ArgumentException("There is no group:" + groupName, "strGroupName");
			}

			// The core knows the group once the client has read, written or registered it, also when
			// the device refused that call; a group the core never got is only dropped here.
			try
			{
				this.m_tcpConnection.clientConnnection.clearGroup(groupName);
			}
			catch (ArgumentException) when (this.m_tcpConnection.groupsDict[groupName].groupAction == GroupAction.NOTHING)
			{
			}
			this.m_tcpConnection.groupsDict.Remove(groupName);
		}
	}
}
