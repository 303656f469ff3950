using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BasicSerialComm;

namespace IXRIRIO.HART
{
    /// <summary>
    /// The Windows serial connections for HART modems, and HART-IP for connections that start with
    /// its header.
    /// </summary>
    public class CHARTWindowsSerialCommProvider : CWindowsBasicSerialCommProvider
    {
        public CHARTWindowsSerialCommProvider() : base(new string[] { "EMULATOR", "COM", "WINUSB", "USB" })
        {
        }

        public override CSerialConnection createNewConnectionInstance(ISerialProtocol a_protocol)
        {
            if (a_protocol.connection != null && a_protocol.connection.StartsWith(CHARTIPConnection.CONNECTION_HEADER))
                return new CHARTIPConnection(a_protocol);
            return base.createNewConnectionInstance(a_protocol);
        }

        public override IList<CConnectionInfo> getPossibleConnections()
        {
            List<CConnectionInfo> connections = new List<CConnectionInfo>(base.getPossibleConnections());
            connections.AddRange(CHARTIPConnection.getPossibleConnections());
            return connections;
        }
    }
}
