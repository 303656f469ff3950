using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using IXRIRIO.PureBaseTools;
using IXRIRIO.allSbcModules;
using IXRIRIO.SbcXML;
using IXRIRIO.SbcSELF;

using IXRIRIO.sbcTcp;

namespace IXRIRIO.CommunicationTools
{
    class CGenericServerAcceptThread : CMyBaseWorkerThread
    {
        private CScTCP m_server;
        public const int START_TIMEOUT = 5000;
        private SortedList<Guid, CFramer> m_HTTPFramers;
        private string m_strConnectionName;

        public CGenericServerAcceptThread(CScTCP a_server, string a_strConnectionName)
        {
            m_strConnectionName = a_strConnectionName;
            m_server = a_server;
            m_HTTPFramers = new SortedList<Guid, CFramer>();
        }

        private Queue m_clientsForNewConnections = new Queue();

        override protected int workerMain()
        {
            while (! m_bTerminate)
            {
                CScTCP client = (CScTCP)m_server.getServerConnection();
                if (client == null)
                {
                    System.Threading.Thread.Sleep(20);
                    continue;
                }

                // normal SELF communication or HTTP ?
                byte[] sample = null;
                try
                {
                    sample = client.peekBytes(4, true, START_TIMEOUT, false);
                }
                catch { }

                // no start of communication?
                if (sample == null)
                {
                    client.close();
                    continue;
                }

                bool b1 = (sample[0] == 'P' && sample[1] == 'O' &&
                          sample[2] == 'S' && sample[3] == 'T');
                bool b2 = (sample[0] == 'G' && sample[1] == 'E' &&
                          sample[2] == 'T' && sample[3] == ' ');

                // HTTP
                if (b1 || b2)
                {
                    // get header:
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    int i = 0;
                    do
                    {
                        sample = null;
                        try
                        {
                            sample = client.peekBytes(i + 1, true, START_TIMEOUT, false);
                        }
                        catch { }
                        if (sample == null)
                        {
                            client.close();
                            sb.Length = 0;
                            break;
                        }
                        sb.Append((char)sample[i]);
                        i++;
                        if (sb.Length > 2 && sb[sb.Length - 2] == '\r' && sb[sb.Length - 1] == '\n')
                            break;
                    } while (m_bTerminate == false);

                    if (m_bTerminate)
                    {
                        client.close();
                        break;
                    }

                    string strHeader = sb.ToString();

                    // no string received
                    if (strHeader == "")
                        continue;

                    // find guid
                    string[] tmp = strHeader.Split(new char[] { ' ' });
                    string strResource = tmp.Length > 1 ? tmp[1] : "";
                    int pos = strResource.LastIndexOf('/') + 1;
                    Guid sessionGuid;
                    if (strResource.Length - pos < 32 || !Guid.TryParse(strResource.Substring(pos, 32), out sessionGuid))
                    {
                        client.close();
                        continue;
                    }

                    checkClosedHTTPFramers();
                    if (m_HTTPFramers.ContainsKey(sessionGuid))
                    {
                        ((CHTTPFramer)m_HTTPFramers[sessionGuid]).setNewConnection(client);
                        continue;
                    }

                    // construct new IXRIRIO frame
                    CFramer ixririoServerFramer = new CHTTPFramer(new CXmlFormatter(), client, "", 0, m_strConnectionName);
                    m_HTTPFramers.Add(sessionGuid, ixririoServerFramer);
                    lock (m_clientsForNewConnections)
                        m_clientsForNewConnections.Enqueue(ixririoServerFramer);
                }
                // binary
                else
                {
                    // construct new IXRIRIO frame
                    CFramer ixririoServerFramer = new CBinaryFramer(new CSELFFormatter(), client, m_strConnectionName);
                    lock (m_clientsForNewConnections)
                        m_clientsForNewConnections.Enqueue(ixririoServerFramer);
                }
            }
            return 0;
        }

        public CFramer getServerConnection()
        {
            lock (m_clientsForNewConnections)
            {
                CFramer serverInterface = null;
                do
                {
                    if (serverInterface != null)
                        serverInterface.closeAll();

                    if (m_clientsForNewConnections.Count == 0)
                        return null;
                    serverInterface = (CFramer)m_clientsForNewConnections.Dequeue();
                } while (serverInterface.isConnected == false);

                return serverInterface;
            }
        }

        private void checkClosedHTTPFramers()
        {
            for (int i = 0; i < m_HTTPFramers.Count; i++)
            {
                if (((CHTTPFramer)m_HTTPFramers.Values[i]).isConnected == false)
                {
                    m_HTTPFramers.RemoveAt(i);
                    i--;
                }
            }
        }
    }
}
