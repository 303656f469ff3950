/*
 * Sends command code 7 and then the chosen connection string, for example one obtained from the
 * possible connections command.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands {
    internal class CSetConnectionCommand : CTCPCommand {
        protected override byte commandCode => 7;
        internal string connection { private get; set; }

        protected override void send() {
            base.send();

            m_tcpClientConnection.sbc.writeStringToSendBuffer(this.connection, "connection");
        } // send

    } // CSetConnectionCommand
} // namespace
