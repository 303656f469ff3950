using System;
using System.Threading;

using IXRIRIO.allSbcModules;
using IXRIRIO.BaseInterfaces;
using IXRIRIO.sbcTcp;
using IXRIRIO.SbcXML;

using IXRIRIO.CommunicationUtils.Exceptions;

namespace IXRIRIO.CommunicationTools
{
    public class CHTTPFramer : CFramer
    {
        private CHTTPThread m_thread;
        private Guid m_sessionGuid;
        private DateTime m_firstNotConnected = DateTime.Now;

        private enum TConnectState
        {
            notConnected,
            connected,
            wasConnected
        };

        private TConnectState m_connectState = TConnectState.connected;

        public CHTTPFramer(CFormatter a_Formatter, IfSc a_IfSc, string a_strServerAddress, int a_nServerPort, string a_strConnectionName) :
            base(a_Formatter, a_IfSc, a_strConnectionName)
        {
            // content type
            string strContentType = "application/octet-stream";
            if (a_Formatter.GetType() == typeof(CXmlFormatter))
                strContentType = "text/xml";

            // if server or client
            if (a_IfSc.isServer)
                m_thread = new CHTTPServerThread(strContentType, m_ixririoConnection, timeout);
            else
            {
                m_sessionGuid = Guid.NewGuid();
                m_thread = new CHTTPClientThread(m_sessionGuid, strContentType, a_strServerAddress + ":" + a_nServerPort, m_ixririoConnection, timeout);
            }

            // start thread        
            m_thread.startThread();
        }

        public override void closeAll()
        {
            lock (this)
            {
                base.closeAll();
                if (m_thread != null)
                {
                    m_thread.stopThread();
                    m_thread.waitForTerminate();
                    m_thread = null;
                }
            }
        }

        // Override all methods of the base class
        // Most methods refer to formatters which are used for all operations
        // except for the actual sending of the data
        public override void sendFrame()
        {
            // build all HTTP related things here!
            // if a get was send, just send any data if available
            byte[] a_formattedData = writeFormatter.write();
            m_thread.sendData(a_formattedData);
        }

        public override bool readNextFrame()
        {
            if (m_thread == null)
                return false;

            // retrieve last sent data
            byte[] a_formattedData = m_thread.readData();
            if (a_formattedData == null)
            {
                System.Threading.Thread.Sleep(20);
                a_formattedData = m_thread.readData();
            }
            if (a_formattedData == null)
                return false;

            // parse frame
            readFormatter.read(a_formattedData);
            return true;
        }

        public void setNewConnection(IfSc a_newConnection)
        {
            if (m_thread == null)
                return;
            m_ixririoConnectionSync.AcquireWriterLock(Timeout.Infinite);
            m_ixririoConnection = a_newConnection;
            ((CHTTPServerThread)m_thread).setNewConnection(a_newConnection);
            m_ixririoConnectionSync.ReleaseWriterLock();
        }

        private bool isConnectedInternal()
        {
            if (m_ixririoConnection.isConnected)
            {
                m_connectState = TConnectState.connected;
                return true;
            }

            switch (m_connectState)
            {
                case TConnectState.connected:
                    m_connectState = TConnectState.wasConnected;
                    m_firstNotConnected = DateTime.Now;
                    goto case TConnectState.notConnected;

                case TConnectState.wasConnected:
					if ((DateTime.Now - m_firstNotConnected).TotalMilliseconds > 5000)
						m_connectState = TConnectState.notConnected;
					goto case TConnectState.notConnected;

                case TConnectState.notConnected:
                    if (m_connectState == TConnectState.notConnected)
                        return false;
                    return true;
            }
            throw new Exception();
        }

        public override bool isConnected
        {
            get
            {
                return isConnectedInternal();
            }
        }

        // local overwritten methods
        public override int getProtocolNumber()
        {
            return 1;
        }
    }
}
