/*
 * Asks the server, with command code 6, for the connections it offers and turns the reply into
 * CConnectionInfo objects. read only runs after the base class has seen a nonzero return byte.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands {
    internal class CGetPossibleConnectionsCommand : CTCPCommand {
        protected override byte commandCode => 6;
        internal BaseInterfacesAndTypes.CConnectionInfo[] possibleConnections { get; private set; }

        protected override void read() {
            base.read();

            string[] connectionStrings = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("connectionStrings");
            string[] connectionDisplayNames = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("connectionDisplayNames");
            // The result length follows connectionStrings, and each entry pairs the string and
            // display name found at the same index, so the server is expected to send both arrays
            // with equal length.
            this.possibleConnections = new BaseInterfacesAndTypes.CConnectionInfo[connectionStrings.Length];
            for (int i = 0; i < this.possibleConnections.Length; i += 1) {
                this.possibleConnections[i] = new BaseInterfacesAndTypes.CConnectionInfo(connectionStrings[i], connectionDisplayNames[i]);
            } // for
        } //read


    } // CGetPossibleConnectionsCommand
} // namespace
