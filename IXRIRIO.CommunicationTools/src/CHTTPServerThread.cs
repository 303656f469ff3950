using System;

using IXRIRIO.HTTPUtils;
using IXRIRIO.CommunicationUtils.Exceptions;
using IXRIRIO.BaseInterfaces;

using System.Diagnostics;
using System.Threading;

using IXRIRIO.sbcTcp;

namespace IXRIRIO.CommunicationTools
{
    class CHTTPServerThread : CHTTPThread
    {
        private enum TServerStatus
        {
            canSendAfterDataReceived,
            canSendAfterNODataReceived,
            waitingForRequest
        }

        private TServerStatus m_Status = TServerStatus.waitingForRequest;
        private const int MAX_WAIT_TIME = 100;
        private DateTime m_LastReceivedDateTime;
        private bool m_bHTTP1_1;

        private CHTTPServerAnswerBuilder m_HTTPServerAnswerBuilder;

        public CHTTPServerThread(string a_strMimeType, IfSc a_ixririoConnection, int a_nTimeout) :
            base(a_ixririoConnection, a_nTimeout)
        {
            // construct http server standard answer
            m_HTTPServerAnswerBuilder = new CHTTPServerAnswerBuilder();
            m_HTTPServerAnswerBuilder.dontCache = true;
            m_HTTPServerAnswerBuilder.mineType = a_strMimeType;
        }

        protected override int workerMain()
        {
            try
            {
                while (m_bTerminate == false)
                {
                    switch (m_Status)
                    {
                        case TServerStatus.canSendAfterNODataReceived:
                            sendResponse(Interlocked.Exchange(ref m_dataToSend, null));
                            break;

                        case TServerStatus.canSendAfterDataReceived:
                            // ok, we have nothing to send yet
                            if (m_dataToSend == null)
                            {
                                // last message a certain timespan in the past?
                                if ((DateTime.Now - m_LastReceivedDateTime).TotalMilliseconds > MAX_WAIT_TIME)
                                {
                                    sendResponse(null);
                                }
                                // wait for intra-server dispatching
                                else
                                {
                                    System.Threading.Thread.Sleep(20);
                                }
                            }
                            else
                            {
                                sendResponse(m_dataToSend);
                                m_dataToSend = null;
                            }
                            break;

                        case TServerStatus.waitingForRequest:
                            {
                                byte[] receivedData = receiveRequest();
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

        private void sendResponse(byte[] a_Data)
        {
            byte[] sendData = null;
            string[] strHTTPHeader = null;

            m_HTTPServerAnswerBuilder.lastModified = DateTime.Now;

            // prepare state data of response
            if (a_Data != null)
            {
                m_HTTPServerAnswerBuilder.code = 200;
                m_HTTPServerAnswerBuilder.codeReason = "OK";
                m_HTTPServerAnswerBuilder.contentLength = a_Data.Length;
            }
            else
            {
                m_HTTPServerAnswerBuilder.code = 204;
                m_HTTPServerAnswerBuilder.codeReason = "NO CONTENT";
                m_HTTPServerAnswerBuilder.contentLength = 0;
            }

            // final stuff and put parts together
            m_HTTPServerAnswerBuilder.connection = CHTTPUtils.Connection.close;
            m_HTTPServerAnswerBuilder.HTTP1_1 = m_bHTTP1_1;
            strHTTPHeader = m_HTTPServerAnswerBuilder.generate();
            sendData = generateSendData(a_Data, strHTTPHeader);

            // thread sync
            m_ixririoConnectionSync.AcquireReaderLock(Timeout.Infinite);
            try
            {
                // send now
                m_ixririoConnection.writeBytes(sendData);
                m_ixririoConnection.close();
            }
            finally
            {
                // thread sync
                m_ixririoConnectionSync.ReleaseReaderLock();
            }

            m_Status = TServerStatus.waitingForRequest;
        }

        private byte[] receiveRequest()
        {
            // thread sync
            m_ixririoConnectionSync.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (!m_ixririoConnection.isConnected)
                {
                    System.Threading.Thread.Sleep(20);
                    return null;
                }
                byte[] a_sample = m_ixririoConnection.peekBytes(4, true, 20, false);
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

            CHTTPServerHeaderParser serverHeaderParser = new CHTTPServerHeaderParser();
            serverHeaderParser.parse(readHeader());
            nContentLength = serverHeaderParser.contentLength;
            m_bHTTP1_1 = serverHeaderParser.HTTP1_1;

            // find guid
            int pos = serverHeaderParser.URI.LastIndexOf('/') + 1;
            m_sessionGuid = new Guid(serverHeaderParser.URI.Substring(pos, 32));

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

            // we did receive a request
            m_LastReceivedDateTime = DateTime.Now;
            if (receivedData == null)
                m_Status = TServerStatus.canSendAfterNODataReceived;
            else
                m_Status = TServerStatus.canSendAfterDataReceived;

            return receivedData;
        }

        public void setNewConnection(IfSc a_newConnection)
        {
            // thread sync
            m_ixririoConnectionSync.AcquireWriterLock(Timeout.Infinite);
            m_ixririoConnection = a_newConnection;
            // thread sync
            m_ixririoConnectionSync.ReleaseWriterLock();
        }
    }
}
