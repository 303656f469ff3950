namespace IXRIRIO.SbcSCS.TCPCommands
{
	using IXRIRIO.BaseInterfacesAndTypes;

	/// <summary>
	/// Command to read the server properties from the server and send them to the client.
	/// </summary>
	class CReceiveServerPropertiesCommand : CTCPCommand
	{
		/// <summary>
		/// Read the server properties and return them to the client.
		/// </summary>
		override internal void execute()
		{
			TServerProperties serverProperties = this.m_tcpConnection.clientConnnection.getServerProperties();

            // The client reads these fields in this order, so the write order is part of the
            // protocol and must not change.
            this.m_tcpConnection.sbc.writeBOOLToSendBuffer(serverProperties.bAdditionalServices, "bAdditionalServices");
			this.m_tcpConnection.sbc.writeBOOLToSendBuffer(serverProperties.bMultiSCM, "bMultiSCM");
			// A read-only connection is reported as read-only even when the server itself allows
			// writes.
			this.m_tcpConnection.sbc.writeBOOLToSendBuffer(serverProperties.bReadOnly || this.m_tcpConnection.isReadOnly, "bReadOnly");
			this.m_tcpConnection.sbc.writeBOOLToSendBuffer(serverProperties.bWebServer, "bWebServer");
			this.m_tcpConnection.sbc.writeInt32ToSendBuffer(serverProperties.nMaxGroups, "nMaxGroups");
			this.m_tcpConnection.sbc.writeInt32ToSendBuffer(serverProperties.nMaxItems, "nMaxItems");
			this.m_tcpConnection.sbc.writeInt32ToSendBuffer(serverProperties.nServerCommandDelay, "nServerCommandDelay");
			this.m_tcpConnection.sbc.writeStringToSendBuffer(serverProperties.strComputerName, "strComputerName");
			this.m_tcpConnection.sbc.writeStringToSendBuffer(serverProperties.strServer, "strServer");
			this.m_tcpConnection.sbc.writeStringToSendBuffer(serverProperties.strUserName, "strUserName");
		}
	}
}
