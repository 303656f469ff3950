/*
 * Sends the language string with command code 2; the reply carries nothing beyond the return byte.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands {
    internal class CSetLanguageCommand : CTCPCommand {

        internal string language { private get; set; }

        protected override void send() {
            base.send();
            this.m_tcpClientConnection.sbc.writeStringToSendBuffer(this.language, "Language");
        } // send

        protected override byte commandCode => 2;

        /// <summary>
        /// Only calls the base version, so sending, the return check and read work as in
        /// CTCPCommand.
        /// </summary>
        protected override void executeInternal() {
            base.executeInternal();
        } //execute
    } // CSetLanguageCommand
} // namespace
