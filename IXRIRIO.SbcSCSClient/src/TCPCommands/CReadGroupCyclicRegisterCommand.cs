/*
 * Sends command code 24 and then groupName; the reply carries nothing beyond the return byte the
 * base class checks.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands {
    internal class CReadGroupCyclicRegisterCommand : CTCPCommand {
        protected override byte commandCode => 24;
        internal string groupName { private get; set; }

        protected override void send() {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(this.groupName, "groupName");
        } // send
    } // CReadGroupCyclicRegisterCommand
} // namespace
