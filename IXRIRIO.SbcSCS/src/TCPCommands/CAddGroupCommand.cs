namespace IXRIRIO.SbcSCS.TCPCommands
{
	using System.Collections.Generic;

	using IXRIRIO.BaseInterfacesAndTypes;

	/// <summary>
	/// Command to add a group of parameters, which the client's later group commands name.
	/// </summary>
	class CAddGroupCommand : CTCPCommand
	{
		/// <summary>
		/// Keeps the group with the parameters the client sent; the device is not asked before the
		/// client reads, writes or registers the group.
		/// </summary>
		override internal void execute()
		{
			// read group
			string groupName = this.m_tcpConnection.sbc.readStringFromInputBuffer("groupName");
			// The client sends the data only for a group it writes.
			bool sendData = this.m_tcpConnection.sbc.readBOOLFromInputBuffer("sendData");
			string[] parameterIDs = this.m_tcpConnection.sbc.readStringArrayFromInputBuffer("parameterIDs");
			string[] data = null;
			if (sendData)
			{
				data = this.m_tcpConnection.sbc.readStringArrayFromInputBuffer("data");
			}
			this.m_tcpConnection.addLogLine("CAddGroupCommand groupName=" + groupName);
			this.m_tcpConnection.addLogLine("parameterIDs", parameterIDs);

			List<CReadWriteParameter> parameters = new List<CReadWriteParameter>(parameterIDs.Length);
			for (int i = 0; i < parameterIDs.Length; i++)
			{
				parameters.Add(new CReadWriteParameter() { id = parameterIDs[i], data = sendData ? data[i] : null });
			}
			this.m_tcpConnection.groupsDict.Add(groupName, new CTCPGroup(groupName, parameters));
		}
	}
}
