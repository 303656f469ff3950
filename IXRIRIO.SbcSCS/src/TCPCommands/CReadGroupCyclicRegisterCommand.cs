namespace IXRIRIO.SbcSCS.TCPCommands
{
	using System;

	using IXRIRIO.BaseInterfacesAndTypes;

	/// <summary>
	/// Command to register a group for cyclic reading until it is cleared or this connection is closed.
	/// </summary>
	class CReadGroupCyclicRegisterCommand : CTCPCommand
	{
		/// <summary>
		/// Registers the group for cyclic reading; each new value goes to the client with the get group updates.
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
			this.m_tcpConnection.clientConnnection.readGroupCyclicRegister(group.groupName, group.parameters);
			group.groupAction = GroupAction.CYCLIC;
		}
	}
}
