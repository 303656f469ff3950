/*
 * Sends a set of named string parameters with command code 8 as a count followed by name and value
 * pairs.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands {
	using System;
	using System.Collections.Generic;

    internal class CSetCommunicationParametersCommand : CTCPCommand {
        protected override byte commandCode => 8;
        internal SortedList<string, string> parameters { private get; set; }

        protected override void send() {
            base.send();

            // The count comes first so the receiver knows how many pairs follow; SortedList
            // enumerates by key, so the pairs go out in key order.
            m_tcpClientConnection.sbc.writeInt32ToSendBuffer(this.parameters.Count, "count");
            foreach (KeyValuePair<string, string> pair in this.parameters) {
                m_tcpClientConnection.sbc.writeStringToSendBuffer(pair.Key, "parameterName");
                m_tcpClientConnection.sbc.writeStringToSendBuffer(pair.Value, "parameterValue");
            } // foreach
        } // send

    } // CSetCommunicationParametersCommand
} // namespace
