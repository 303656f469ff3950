/*
 * Sends a ping with command code 3 that carries an optional random payload and asks the server to
 * answer with a given number of dummy bytes. Both sizes are set before execute.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands {
	using System;

    internal class CPingCommand : CTCPCommand {

        /// <summary>
        /// Both sizes can be set from outside but read only inside the command; they default to 0.
        /// </summary>
        internal int bytesToSend { private get; set; }
        internal int bytesToReceive { private get; set; }

        protected override void read() {

            base.read();

            // receive dummy data
            if (bytesToReceive > 0) {
                // The returned dummy bytes are read only to take them out of the input buffer, and
                // their content is not kept.
                m_tcpClientConnection.sbc.readBYTEArrayFromInputBuffer("DummyData");
            } // if
            
        } // read

        protected override void send() {
            base.send();

            // send bytes to send and bytes to receive
            m_tcpClientConnection.sbc.writeInt32ToSendBuffer(this.bytesToSend, "BytesToSend");
            m_tcpClientConnection.sbc.writeInt32ToSendBuffer(this.bytesToReceive, "BytesToReceive");

            // send dummy data
            if (this.bytesToSend > 0) {
                // For example, bytesToSend = 4 sends four random bytes after the two counts; zero
                // or a negative count sends only the counts.
                byte[] data = new byte[this.bytesToSend];
                Random rnd = new Random();
                rnd.NextBytes(data);
                m_tcpClientConnection.sbc.writeBYTEArrayToSendBuffer(data, "DummyData");
            } // if
        } // send

        protected override byte commandCode => 3;
    } // CPingCommand
} // namespace
