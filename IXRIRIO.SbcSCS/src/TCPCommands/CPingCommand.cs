namespace IXRIRIO.SbcSCS.TCPCommands
{
	/// <summary>
	/// Command to measure the link: takes the client's dummy data and sends back as many bytes as asked.
	/// </summary>
	class CPingCommand : CTCPCommand
	{
		override internal void execute()
		{
			int nBytesToSend = this.m_tcpConnection.sbc.readInt32FromInputBuffer("BytesToSend");
			int nBytesToReceive = this.m_tcpConnection.sbc.readInt32FromInputBuffer("BytesToReceive");
			if (nBytesToSend > 0)
			{
				this.m_tcpConnection.sbc.readBYTEArrayFromInputBuffer("DummyData");
			}

			// the client's "to receive" is what the server sends
			if (nBytesToReceive > 0)
			{
				this.m_tcpConnection.sbc.writeBYTEArrayToSendBuffer(new byte[nBytesToReceive], "DummyData");
			}
		}
	}
}
