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

			// The core knows the group only once the client has read, written or registered it.
			if (this.m_tcpConnection.groupsDict[groupName].groupAction != GroupAction.NOTHING)
			{
				((IClientDeviceCommunication)this.m_tcpConnection.clientConnnection).clearGroup(groupName);
			}
			this.m_tcpConnection.groupsDict.Remove(groupName);
		}
	}
}
