/*
 * Asks the server, with command code 12, whether the device is connected, and stores its boolean
 * answer in connected.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands {
    internal class CIsDeviceConnectedCommand : CTCPCommand {

        internal bool connected { get; private set; }

        protected override byte commandCode => 12;

        protected override void read() {
            base.read();

            this.connected = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("connected");
        } // read


        /// <summary>
        /// readBuffer waits up to 20000 ms (20 s) for this reply instead of the default timeout.
        /// </summary>
        protected override int getWaitTimeout() {
            return 20000;
        } // getWaitTimeout
    } // CIsDeviceConnectedCommand
} // namespace
