using System;

using IXRIRIO.allSbcModules;
using IXRIRIO.BaseInterfaces;
using IXRIRIO.CommunicationUtils.Exceptions;

using IXRIRIO.sbcTcp;

namespace IXRIRIO.CommunicationTools
{
    public class CGenericClient
    {
        public static IfSbc connectToServer(string a_strServerAddress, int a_nPort,
            int a_nProtocol, int a_nTimeout, bool a_bKeepAlive, string a_strConnectionName)
        {
            // do proxy work:
			string strProxyIP = null;
			int nProxyPort = 8080;  
			if ((a_nProtocol == 1) && (a_strServerAddress.IndexOf(":") > 0))
            {
                // parse proxy IP and port and adjust a_strServerAddress
				int pos1 = a_strServerAddress.IndexOf(":");
				int pos2 = a_strServerAddress.IndexOf(":", pos1 + 1);
				strProxyIP = a_strServerAddress.Substring(pos1 + 1, pos2 - pos1 - 1);
				nProxyPort = Int32.Parse(a_strServerAddress.Substring(pos2 + 1));
				a_strServerAddress = a_strServerAddress.Substring(0, pos1);
            }

            // connect
            CScTCP scTCPClientSocket = new CScTCP();
            try
            {
				// only in case of HTTP communication indirectly connecting to 
                // the server, else build connection to the server directly
				if (strProxyIP == null)
					scTCPClientSocket.client(a_strServerAddress + ":" + a_nPort);
				else
					scTCPClientSocket.client(strProxyIP + ":" + nProxyPort);

                // wait until the connection is established
                DateTime connectStart = DateTime.Now;
                while ((DateTime.Now - connectStart).TotalMilliseconds < a_nTimeout)
                {
                    if (scTCPClientSocket.isConnectedEx(false))
                        break;
                    System.Threading.Thread.Sleep(20);
                }
                if (scTCPClientSocket.isConnectedEx(false) == false)
                {
                    scTCPClientSocket.close();
                    throw new CNoAnswerException(scTCPClientSocket);
                }

                // construct new IXRIRIO frame and client thread
                CFramer ixririoClientFramer;
                if (a_nProtocol == 0)
                {
                    // binary client:
                    ixririoClientFramer = new CBinaryFramer(new SbcSELF.CSELFFormatter(), scTCPClientSocket, a_strConnectionName);
                }
                else
                {
                    // HTTP based XML client:
                    ixririoClientFramer = new CHTTPFramer(
						new SbcXML.CXmlFormatter(), scTCPClientSocket, a_strServerAddress, a_nPort, a_strConnectionName);
                }

                ixririoClientFramer.keepAlivePing = a_bKeepAlive;
                ixririoClientFramer.openStream(0, false, -1, 20);

                return ixririoClientFramer;
            }
            catch (Exception)
            {
                scTCPClientSocket.close();
                throw;
            }
        }
    }
}
