/*
 * Sends command code 4 and then scmTypeName; the reply carries nothing beyond the return byte.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands {
    internal class CSetScmTypeNameCommand : CTCPCommand {

        protected override byte commandCode => 4;

        internal string scmTypeName { private get; set; }

        protected override void send() {
            base.send();

            this.m_tcpClientConnection.sbc.writeStringToSendBuffer(this.scmTypeName, "scmTypeName");
        } // send


    } // CSetScmTypeNameCommand
} // namespace
