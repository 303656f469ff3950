namespace IXRIRIO.SbcSCS.TCPCommands
{
	using System;

	using IXRIRIO.BaseInterfacesAndTypes;

	/// <summary>
	/// Command to read and write an asynchronous group until this connection is closed.
	/// </summary>
	class CWriteGroupAsyncCommand : CTCPCommand
	{
		/// <summary>
		/// Writes an asynchronous group until this connection is closed. Updated returned immediatly, with single get group updates later.
		/// </summary>
		override internal void execute()
		{
			// read group
			string groupName = this.m_tcpConnection.sbc.readStringFromInputBuffer("groupName");

			// check for read only
			if (this.m_tcpConnection.isReadOnly)
			{
				// Checked after the group name is read so the request is fully consumed from the
				// input buffer before failing.
				throw new InvalidOperationException("This is a read-only connection.");
			}

			// check if group is not exists
			if (!this.m_tcpConnection.groupsDict.ContainsKey(groupName))
			{
				throw new ArgumentException("There is no group:" + groupName, "strGroupName");
			}

			CTCPGroup group = this.m_tcpConnection.groupsDict[groupName];
			this.m_tcpConnection.clientConnnection.writeGroupAsync(group.groupName, group.parameters);
			// Marked only after the write was started, so a failing write leaves the previous
			// action in place.
			group.groupAction = GroupAction.WRITE_ASYNC;
		}
	}
}
