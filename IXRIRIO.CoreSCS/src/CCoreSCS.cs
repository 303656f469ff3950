using System;
using System.Collections.Generic;
using System.Text;
using IXRIRIO.GenericSCM2;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// The CoreSCS is the main server of Classic.Net.
    /// </summary>
    public class CCoreSCS
    {
        #region properties

        /// <summary>
        /// Gets the log of the CoreSCS
        /// </summary>
        public ILogging log
        {
            get { return m_log; }
        }


        /// <summary>
        /// Holds a pointer to the platform provider that is need to create a new appDomain, or null, if no such provider is installed.
        /// </summary>
        public static ICoreSCSPlatformProvider provider { internal get; set; }


        #endregion

        #region private member

        /// <summary>
        /// The logger
        /// </summary>
        private ILogging m_log = new CLog();

        /// <summary>
        /// Holds a pointer to all ClientConnection.
        /// </summary>
        private List<IClientConnection> m_clientConnections = new List<IClientConnection>();

        /// <summary>
        /// Holds a pointer to all CDeviceConnections.
        /// </summary>
        private List<CDeviceConnection> m_deviceConnections = new List<CDeviceConnection>();
        #endregion


        #region Constructors
        /// <summary>
        /// Creates the CoreSCS. If no logger is given the CoreSCS creates one.
        /// </summary>
        public CCoreSCS()
        {

        }

        /// <summary>
        /// Creates the CoreSCS. Sets an external logger, that is given as the parameter.
        /// </summary>
        /// <param name="a_externalLogging">The external logger</param>
        public CCoreSCS(ILogging a_externalLogging)
        {
            m_log = a_externalLogging;
        }

        #endregion

        /// <summary>
        /// Gets all DeviceConnections
        /// </summary>
        internal IList<CDeviceConnection> deviceConnections
        {
            get
            {
                lock (this)
                {
                    // Returns a copy, so callers can loop over it while other threads add or drop
                    // device connections.
                    return m_deviceConnections.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns a newly created DeviceConnection.
        /// </summary>
        /// <param name="m_strSCMTypeName"></param>
        /// <returns></returns>
        internal CDeviceConnection createNewDeviceConnection(string m_strSCMTypeName)
        {
            lock (this)
            {
                CDeviceConnection connection = new CDeviceConnection(this, m_strSCMTypeName);
                m_deviceConnections.Add(connection);
                return connection;
            }
        }


        /// <summary>
        /// Drops a DeviceConnection.
        /// </summary>
        /// <param name="a_deviceConnection"></param>
        internal void dropDeviceConnection(CDeviceConnection a_deviceConnection)
        {
            lock (this)
            {
                m_deviceConnections.Remove(a_deviceConnection);
            }
        }

        #region private methods
        /// <summary>
        /// Converts a byte array to a string.
        /// </summary>
        /// <param name="a_nByteArray">The byte array</param>
        /// <returns>The string</returns>
        private string byteArrayToString(byte[] a_nByteArray)
        {
            StringBuilder s = new StringBuilder(a_nByteArray.Length * 2);
            foreach (byte b in a_nByteArray)
            {
                s.AppendFormat("{0:X2}", b);
            }
            return s.ToString();
        }

        /// <summary>
        /// Converts a string to byteArray
        /// </summary>
        /// <param name="a_strString">The string</param>
        /// <returns>The byte array</returns>
        private byte[] stringToByteArray(string a_strString)
        {
            byte[] b = new byte[a_strString.Length / 2];
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = Convert.ToByte(a_strString.Substring(i * 2, 2), 16);
            }
            return b;
        }


        /// <summary>
        /// Converts a string array to a string
        /// </summary>
        /// <param name="a_strArray">The array</param>
        /// <returns>The string</returns>
        private string stringArrayToString(string[] a_strArray)
        {
            string s = "";
            foreach (string str in a_strArray)
            {
                if (s != "") s = s + "\r\n";
                s = s + str;
            }
            return s;
        }

        /// <summary>
        /// Converts a string to a string array
        /// </summary>
        /// <param name="a_strString">The stirng</param>
        /// <returns>The string array</returns>
        private string[] stringToStringArray(string a_strString)
        {
            return a_strString.Replace("\r\n", "\r").Split('\r');
        }
        #endregion


        #region public methods

        /// <summary>
        /// Returns a copy of log entries
        /// </summary>
        /// <returns></returns>
        public IList<TLogEntry> getLogEntries()
        {
            // Only the built-in CLog keeps entries that can be read back; an external logger can
            // only be written to.
            if (m_log is CLog)
            {
                return ((CLog)m_log).getLog();
            }
            else
            {
                throw new InvalidOperationException("The Server was created with an external logging. Calling getLogEntries() is invalid in this case.");
            }
        }

        /// <summary>
        /// Closes the CoreSCS. Releases all client and devc connections, so that they might be re-created using the newClientConnection() method.
        /// </summary>
        public void close()
        {
            lock (this)
            {
                // dropClientConnection removes the entry each time, so this loop always ends; it
                // takes the same lock again, which a monitor allows.
                while (m_clientConnections.Count > 0)
                {
                    dropClientConnection(m_clientConnections[0]);
                }
            }
        }
        /// <summary>
        /// This method creates a new client connection. The returned IClientConnection Interface allows to create a arbitrary number of iClientConnections. They are indepenent from each other and might address the SCMs or device over same 
        /// connections or different connections.
        /// </summary>
        /// <returns></returns>
        public IClientConnection createNewClientConnection()
        {
            lock (this)
            {
                CClientConnection clientConnection = new CClientConnection(this);                
                m_clientConnections.Add(clientConnection);
                return clientConnection;
            }
        }



        /// <summary>
        /// This function drops the client connection. The connection must have previously been allocated with newClientConnection.
        /// </summary>
        /// <param name="a_ClientConnection">The connection to drop.</param>
        public void dropClientConnection(IClientConnection a_ClientConnection)
        {
            lock (this)
            {
                // Throws for a connection that was never created here or was already dropped.
                if (!m_clientConnections.Contains(a_ClientConnection))
                    throw new ArgumentException("The connection is not connected", "a_ClientConnection");
                if (a_ClientConnection is CClientConnection)
                {
                    // Detaches the client from its shared device connection before the client is
                    // forgotten, so the device connection no longer counts it.
                    CDeviceConnection deviceConnection = ((CClientConnection)a_ClientConnection).deviceConnection;
                    if (deviceConnection != null)
                        deviceConnection.removeClientConnection((CClientConnection)a_ClientConnection);
                }
                m_clientConnections.Remove(a_ClientConnection);
            }
        }

        #endregion

        internal void addLogLine(string a_strMessage, int a_nPriority)
        {
            m_log.addLogLine("CoreSCS", a_strMessage, a_nPriority);
        }
    }
}
