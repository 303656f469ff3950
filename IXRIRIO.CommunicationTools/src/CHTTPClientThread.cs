using System;

using IXRIRIO.HTTPUtils;
using IXRIRIO.CommunicationUtils.Exceptions;
using IXRIRIO.BaseInterfaces;

using System.Threading;
using System.Diagnostics;

using IXRIRIO.sbcTcp;

namespace IXRIRIO.CommunicationTools
{
    class CHTTPClientThread : CHTTPThread
    {
        // all time related in milliseconds
        private const int MAX_IDLE_TIME = 250;

        // commands to send to the HTTP server
        private CHTTPClientRequestBuilder m_HTTPClientRequestBuilder;
        private long m_nPackedNr;

        private enum TClientStatus
        {
            canSend,
            waitingForResponse
        }
        private TClientStatus m_Status;
        private DateTime m_lastActionTime = DateTime.Now;
        private string m_strServerAddress;

        // local methods
        public CHTTPClientThread(Guid a_sessionGuid, string a_strMimeType, string a_strServerAddress,
            IfSc a_ixririoConnection, int a_nTimeout)
            : base(a_ixririoConnection, a_nTimeout)
        {
            // set the session guid
            m_sessionGuid = a_sessionGuid;

            // setup the client side of the connection
            m_HTTPClientRequestBuilder = new CHTTPClientRequestBuilder();
            m_HTTPClientRequestBuilder.HTTP1_1 = true;
            m_HTTPClientRequestBuilder.host = a_strServerAddress;
            m_HTTPClientRequestBuilder.connection = CHTTPUtils.Connection.keepAlive;
            m_HTTPClientRequestBuilder.acceptedMimeTypes = new string[] { "text/xml", "application/octet-stream" };
            m_HTTPClientRequestBuilder.mimeType = a_strMimeType;
            m_strServerAddress = a_strServerAddress;

            // special HTTP
            Random rand = new Random();
            m_nPackedNr = rand.Next(1 << 24);
        }

        protected override int workerMain()
        {
            try
            {
                while (m_bTerminate == false)
                {
                    switch (m_Status)
                    {
                        case TClientStatus.canSend:
                            if (m_dataToSend == null)
                            {
                                if ((DateTime.Now - m_lastActionTime).TotalMilliseconds > MAX_IDLE_TIME)
                                {
                                    sendRequest(null);
                                }
                                else
                                {
                                    System.Threading.Thread.Sleep(20);
                                }
                            }
                            else
                            {
                                sendRequest(m_dataToSend);
                                m_dataToSend = null;
                            }
                            break;

                        case TClientStatus.waitingForResponse:
                            {
                                byte[] receivedData = receiveResponse();
                                if (receivedData != null)
                                    lock (m_receivedData)
                                        m_receivedData.Enqueue(receivedData);

                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                // the framer takes the closed connection as lost communication
                m_ixririoConnection.close();
            }
            return 0;
        }

        private void sendRequest(byte[] a_Data)
        {
            byte[] sendData = null;
            string[] strHTTPHeader = null;

            m_HTTPClientRequestBuilder.URI = "HTTP://" + m_strServerAddress + "/" +
                m_sessionGuid.ToString("N") + m_nPackedNr.ToString();
            if (m_HTTPClientRequestBuilder.mimeType == "text/xml")
                m_HTTPClientRequestBuilder.URI += ".xml";
            m_nPackedNr++;

            // only PING: POST without data (fast send operation)
            if (a_Data == null)
            {
                m_HTTPClientRequestBuilder.HTTPCommand = CHTTPUtils.HTTPCommands.strPOST;
                m_HTTPClientRequestBuilder.contentLength = 0;
            }
            // actual data package
            else
            {
                m_HTTPClientRequestBuilder.HTTPCommand = CHTTPUtils.HTTPCommands.strGET;
                m_HTTPClientRequestBuilder.contentLength = a_Data.Length;
            }

            // put data and header together
            strHTTPHeader = m_HTTPClientRequestBuilder.generate();
            sendData = generateSendData(a_Data, strHTTPHeader);

            // thread sync
            m_ixririoConnectionSync.AcquireReaderLock(Timeout.Infinite);
            try
            {
                // send now
                m_ixririoConnection.writeBytes(sendData);
            }
            finally
            {
                // thread sync
                m_ixririoConnectionSync.ReleaseReaderLock();
            }

            m_lastActionTime = DateTime.Now;
            m_Status = TClientStatus.waitingForResponse;
        }

        private byte[] receiveResponse()
        {
            // thread sync
            m_ixririoConnectionSync.AcquireReaderLock(Timeout.Infinite);
            try
            {
                byte[] a_sample = m_ixririoConnection.peekBytes(4, true, 100, false);
                if (a_sample == null)
                    return null;
            }
            catch (CConnectionLostException)
            {
                return null;
            }
            finally
            {
                // thread sync
                m_ixririoConnectionSync.ReleaseReaderLock();
            }

            int nContentLength = 0;
            bool bDisconnectAfterReceive = false;

            // retrieve receive header
            CHTTPClientResponseParser responseParser = new CHTTPClientResponseParser();
            responseParser.parse(readHeader());
            nContentLength = responseParser.contentLength;

            // status code needs to be 2xx
            if ((responseParser.code / 100) != 2)
            {
                m_ixririoConnection.close();
                throw new CConnectionLostException(this);
            }

            // check disconnect
            if (responseParser.HTTP1_1)
            {
                bDisconnectAfterReceive = (responseParser.connection == CHTTPUtils.Connection.close);
            }
            else
            {
                bDisconnectAfterReceive = (responseParser.connection != CHTTPUtils.Connection.keepAlive);
            }

            // retrieve data
            byte[] receivedData = null;
            if (nContentLength > 0)
            {
                // thread sync
                m_ixririoConnectionSync.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    receivedData = m_ixririoConnection.readBytes(nContentLength, true, m_nTimeout);
                }
                finally
                {
                    // thread sync
                    m_ixririoConnectionSync.ReleaseReaderLock();
                }
            }
            if (bDisconnectAfterReceive)
            {
                ((CScTCP)m_ixririoConnection).reconnect();
            }

            m_lastActionTime = DateTime.Now;
            m_Status = TClientStatus.canSend;
            return receivedData;
        }
    }
}
