/*
 * A serial connection that talks to no device. Send, receive and clear always report success
 * without moving any data, and open, close and timeout do nothing. The managed connection builds
 * one of these whenever its connection string begins with the fake header, so protocol code can
 * run without hardware.
 */
using System.Collections.Generic;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.Communication
{
    public class CFakeSerialConnection : CSerialConnection
    {
        #region Constants

        public const string CONNECTION_HEADER = "FAKE";

        #endregion

        #region Constructors

        public CFakeSerialConnection(ISerialProtocol a_serialProtocol) : base(a_serialProtocol, true)
        {
        }

        #endregion

        #region Methods

        public override bool clearCommunication()
        {
            return true;
        }

        protected override void closeConnectionInternal()
        {
        }

        public void onMonitorTimeout()
        {
        }

        public void onNoiseData(byte[] a_dataBytes)
        {
        }

        protected override void openConnectionInternal()
        {
        }

        /// <summary>
        /// Reports success but leaves a_buffer exactly as it was, so callers read whatever the
        /// buffer already held.
        /// </summary>
        public override bool receiveData(byte[] a_buffer, uint a_bytesCount)
        {
            return true;
        }

        public override bool sendData(byte[] a_dataBytes)
        {
            return true;
        }

        public override void setTimeout(int a_timeout)
        {
        }

        public static IEnumerable<string> detectFakePorts()
        {
            // Yields "FAKE1"; any name starting with this header selects this class in the managed
            // connection's open.
            return new string[] { CONNECTION_HEADER + "1" };
        }

        #endregion
    }
}
