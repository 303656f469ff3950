/*
 * Fetches the server's properties with command code 1 and exposes them as one TServerProperties
 * value once the whole reply has been read.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands {
    internal class CReceiveServerProperiesCommand : CTCPCommand {
        protected override byte commandCode => 1;
        internal BaseInterfacesAndTypes.TServerProperties serverProperties { get; private set; }

        protected override void read() {
            base.read();

            // The buffer is read in sequence, so these reads must stay in the server's order: four
            // booleans, three Int32 values, then three strings. Swapping any two would shift every
            // later field.
            BaseInterfacesAndTypes.TServerProperties serverProperties = new BaseInterfacesAndTypes.TServerProperties();
            serverProperties.bAdditionalServices = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("bAdditionalServices");
            serverProperties.bMultiSCM = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("bMultiSCM");
            serverProperties.bReadOnly = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("bReadOnly");
            serverProperties.bWebServer = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("bWebServer");
            serverProperties.nMaxGroups = m_tcpClientConnection.sbc.readInt32FromInputBuffer("nMaxGroups");
            serverProperties.nMaxItems = m_tcpClientConnection.sbc.readInt32FromInputBuffer("nMaxItems");
            serverProperties.nServerCommandDelay = m_tcpClientConnection.sbc.readInt32FromInputBuffer("nServerCommandDelay");
            serverProperties.strComputerName = m_tcpClientConnection.sbc.readStringFromInputBuffer("strComputerName");
            serverProperties.strServer = m_tcpClientConnection.sbc.readStringFromInputBuffer("strServer");
            serverProperties.strUserName = m_tcpClientConnection.sbc.readStringFromInputBuffer("strUserName");
            // The property is set only after every field was read, so an exception during a read
            // leaves the earlier value in place.
            this.serverProperties = serverProperties;
        } //read

    } // CReceiveServerProperiesCommand
} // namespace
