using IXRIRIO.allSbcModules;
using IXRIRIO.BaseInterfaces;

using IXRIRIO.sbcTcp;

namespace IXRIRIO.CommunicationTools
{
    public class CGenericServer
    {
        private CScTCP m_tcpServer = new CScTCP();
        private CGenericServerAcceptThread m_acceptThread;

        public void startServer(int a_nPort, bool a_bOnlyLocal, string a_strConnectionName)
        {
            lock (this)
            {
                // init and start listener socket
                if (a_bOnlyLocal)
                    m_tcpServer.server("127.0.0.1:" + a_nPort);
                else
                    m_tcpServer.server("" + a_nPort);
                m_acceptThread = new CGenericServerAcceptThread(m_tcpServer, a_strConnectionName);
                m_acceptThread.startThread();
                while (m_acceptThread.isRunning == false)
                {
                    System.Threading.Thread.Sleep(20);
                }
            }
        }

        public void stopServer()
        {
            lock (this)
            {
                m_tcpServer.close();
                if (m_acceptThread != null)
                {
                    m_acceptThread.stopThread();
                    m_acceptThread.waitForTerminate();
                    m_acceptThread = null;
                }
            }
        }

        public IfSbc getServerConnection(bool a_bKeepAlivePing)
        {
            lock (this)
            {
                if (m_acceptThread == null)
                    return null;

                CFramer serverConnection = m_acceptThread.getServerConnection();
                if (serverConnection != null)
                {
                    serverConnection.openStream(0, false, -1, 20);
                    serverConnection.keepAlivePing = a_bKeepAlivePing;
                }
                return serverConnection;
            }
        }
    }
}
