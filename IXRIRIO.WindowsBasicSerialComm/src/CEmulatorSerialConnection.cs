/*
 * Emulates a serial connection by exchanging data with a local emulator over TCP on the loopback
 * address, at port 54330 plus a device number taken from the connection string. Opening the
 * connection only sets a flag; the socket is opened on the first sendData and closed after any
 * send or receive failure, so the next send reconnects. In both directions each message is a
 * 4-byte length followed by the payload. Received payloads are buffered byte by byte in a queue,
 * so receiveData can return exactly the requested count across message boundaries.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Linq;
using System.Text;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.BasicSerialComm
{
    public class CEmulatorSerialConnection : CSerialConnection
    {
        TcpClient m_tcpClient;
        NetworkStream m_tcpStream;
        BinaryReader m_binaryReader;

        bool m_bConnected;

        public const string CONNECTION_HEADER = "EMULATOR";

        /// <summary>
        /// Holds received bytes not yet handed out by receiveData, including leftovers from a
        /// longer message.
        /// </summary>
        Queue<byte> m_receiveQueue = new Queue<byte>(256);

        /// <summary>
        /// Timeout in milliseconds, applied to the socket on each connect.
        /// </summary>
        int m_nTimeout = 1500;

        public CEmulatorSerialConnection(ISerialProtocol a_SerialProtocol) : 
            base(a_SerialProtocol, true)
        {  
        }

        protected override void openConnectionInternal()
        {
            // No socket is opened here; sendData opens it when it is needed.
            this.m_bConnected = true;
        }

        private void openTCPConnection()
        {
            if (m_tcpClient != null && m_tcpClient.Connected)
                closeConnectionInternal();

            m_tcpClient = new TcpClient();

            try
            {
                // Takes the text before the first ';', strips the header and parses the rest. For
                // example, "EMULATOR3;..." gives 3, so the port is 54333. Only socket errors are
                // translated below; a parse error propagates to the caller.
                int nDevice = int.Parse(m_SerialProtocol.connection.Split(';')[0].Substring(CEmulatorSerialConnection.CONNECTION_HEADER.Length));
                m_tcpClient.Connect(IPAddress.Loopback, 54330 + nDevice);
                m_tcpClient.ReceiveTimeout = m_nTimeout;
                m_tcpClient.SendTimeout = m_nTimeout;

                m_tcpStream = m_tcpClient.GetStream();
                m_binaryReader = new BinaryReader(m_tcpStream);
            }
            catch (SocketException)
            {
                m_tcpClient = null;
                throw new System.Exception(m_SerialProtocol.rm.getString("strUnableToConnectToEmulatorException"));
            }
        }

        protected override void closeConnectionInternal()
        {
            m_bConnected = false;
            closeTCPConnection();
        }

        private void closeTCPConnection()
        {
            if (m_tcpClient != null)
            {
                if (m_tcpClient.Connected)
                    m_tcpClient.Close();
                m_tcpClient = null;
                // The stream is closed and cleared as well, so a later reconnect creates a fresh
                // stream and reader.
                m_tcpStream.Close();
                m_tcpStream = null;
            }
        }

        //*** SetTimeout ***
        public override void setTimeout(int a_nTimeout)
        {
            m_nTimeout = a_nTimeout;
            // With no live socket the value is only stored and takes effect at the next connect.
            if (m_bConnected && m_tcpClient != null)
            {
                m_tcpClient.ReceiveTimeout = a_nTimeout;
                m_tcpClient.SendTimeout = a_nTimeout;
            }
        }

        //*** ClearCommunication ***
        public override bool clearCommunication()
        {
            // Drops the buffered bytes first, then discards whatever is already waiting on the
            // socket without blocking.
            m_receiveQueue.Clear();
            if (m_tcpClient == null)
                return true;

            while (m_tcpStream.DataAvailable)
                m_tcpStream.ReadByte();

            return true;
        }

        //*** SendData ***
        public override bool sendData(byte[] a_nData)
        {
            try
            {
                // A missing or dropped socket is reopened here, so the first send after open, or
                // after a failure, connects.
                if (m_tcpClient == null || !m_tcpClient.Connected)
                    openTCPConnection();
                sendTCPData(a_nData);
            }
            catch (System.Exception)
            {
                closeTCPConnection();
            }
            // Returns true in every case; a failed send only closes the socket.
            return true;
        }

        private void sendTCPData(byte[] a_nData)
        {
            // Length prefix in the machine's byte order. A 3-byte payload writes 7 bytes in total.
            m_tcpStream.Write(System.BitConverter.GetBytes(a_nData.Length), 0, 4);
            m_tcpStream.Write(a_nData, 0, a_nData.Length);
        }

        //*** ReceiveData ***
        public override bool receiveData(byte[] a_nArray, uint a_nCount)
        {
            try
            {
                // Blocks, reading whole messages, until enough bytes are queued. If 2 bytes are
                // requested and a 5-byte message arrives, 3 stay queued for the next call.
                while ((uint)m_receiveQueue.Count < a_nCount)
                    readIntoQueue();
                
                for (int i = 0; i < a_nCount; ++i)
                    a_nArray[i] = m_receiveQueue.Dequeue();
            }
            catch (System.Exception)
            {
                // Any exception, including a read timeout, lands here and closes the socket.
                m_SerialProtocol.onMonitorTimeout();
                m_SerialProtocol.addLogLine("receiveData from device FAILED !", 1);
                closeTCPConnection();
                return false;
            }

            return true;
        }

        private void readIntoQueue()
        {
            // Reads one framed message: a 4-byte length, then that many bytes, all appended to the
            // queue.
            int count = m_binaryReader.ReadInt32();
            byte[] receiveArray = m_binaryReader.ReadBytes(count);
            for (int i = 0; i < count; ++i)
                m_receiveQueue.Enqueue(receiveArray[i]);
        }

        // detects a list of accessible ports of type CONNECTION_HEADER
        public static IEnumerable<CConnectionInfo> detectEmulatorPorts()
        {
            List<string> availablePorts = new List<string>();

            //Detect, if device IXRIRIO Device Emulator is has been installed before, or is used in installation by some other
            bool bEmulatorInstalled = false;
            // The emulator counts as installed if its key exists in any of the three registry
            // locations checked.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG\\SDE");
            if( key != null )
            {
                bEmulatorInstalled = true;
                key.Close();
            }
            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\IXRIRIO AG\\SDE");
            if (key != null)
            {
                bEmulatorInstalled = true;
                key.Close();
            }

            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\IXRIRIO AG\\SDE");
            if (key != null)
            {
                bEmulatorInstalled = true;
                key.Close();
            }

            if( bEmulatorInstalled )
            {
                // in the release version the emulator is installed as single connectable app, 
                // but still can connect to up to 16 devices with available ports from 54330 to 54345
                // defined in order to have a similar interface as for the real device
                for (int i = 0; i < 16; ++i)
                    availablePorts.Add(CONNECTION_HEADER + i.ToString());
            }

            // Each name becomes a connection entry with a null second argument.
            return availablePorts.Select(s => new CConnectionInfo(s, null)).ToArray();
        }
    }
}
