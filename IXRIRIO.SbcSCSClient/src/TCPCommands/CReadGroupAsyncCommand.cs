/*
 * Sends command code 23 and then groupName; the reply carries nothing beyond the return byte the
 * base class checks.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands {
    internal class CReadGroupAsyncCommand : CTCPCommand {
        protected override byte commandCode => 23;
        internal string groupName { private get; set; }

        protected override void send() {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(this.groupName, "groupName");
        } // send
    } // CReadGroupAsyncCommand
} // namespace
