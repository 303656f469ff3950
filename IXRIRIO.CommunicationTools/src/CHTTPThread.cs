using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseInterfaces;
using System.Threading;

namespace IXRIRIO.CommunicationTools
{
    abstract class CHTTPThread : CMyBaseWorkerThread
    {
        protected int m_nTimeout;
        protected IfSc m_ixririoConnection;
        protected byte[] m_dataToSend;
        protected Guid m_sessionGuid;
        public Guid sessionGuid
        {
            get
            {
                return m_sessionGuid;
            }
            set
            {
                m_sessionGuid = value;
            }
        }

        protected Queue m_receivedData = new Queue();
        protected ReaderWriterLock m_ixririoConnectionSync = new ReaderWriterLock();

        public CHTTPThread(IfSc a_ixririoConnection, int a_nTimeout)
        {
            m_nTimeout = a_nTimeout;
            m_ixririoConnection = a_ixririoConnection;
        }

        protected byte[] generateSendData(byte[] a_Data, string[] a_strHeader)
        {
            int nTotalLength = 0;
            if (a_Data != null)
                nTotalLength = a_Data.Length;
            foreach (string s in a_strHeader)
            {
                nTotalLength += System.Text.Encoding.ASCII.GetByteCount(s);
                nTotalLength += 2;
            }
            nTotalLength += 2;
            byte[] sendData = new byte[nTotalLength];
            int act = 0;
            foreach (string s in a_strHeader)
            {
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(s + "\r\n");
                bytes.CopyTo(sendData, act);
                act += bytes.Length;
            }
            sendData[act] = 0x0D;
            act++;
            sendData[act] = 0x0A;
            act++;
            if (a_Data != null)
                a_Data.CopyTo(sendData, act);
            return sendData;
        }

        protected string[] readHeader()
        {
            // thread sync
            m_ixririoConnectionSync.AcquireReaderLock(Timeout.Infinite);
            try
            {
                System.Collections.ArrayList strHeaderList = new System.Collections.ArrayList();
                StringBuilder sb = new StringBuilder();
                bool bHeaderIsRead = false;
                int nBytesRead = 0;

                byte[] data = m_ixririoConnection.peekBytes(4, true, m_nTimeout, true);
                while (bHeaderIsRead == false)
                {
                    // byte for byte
                    for (int i = 0; i < data.Length; i++)
                    {
                        sb.Append((char)data[i]);
                        nBytesRead++;

                        // new line
                        if (sb.Length >= 2 &&
                            sb[sb.Length - 2] == '\r' &&
                            sb[sb.Length - 1] == '\n')
                        {
                            // if double carriage return, stop
                            sb.Length -= 2;
                            if (sb.Length == 0)
                            {
                                bHeaderIsRead = true;
                                break;
                            }

                            // add next header line
                            strHeaderList.Add(sb.ToString());
                            sb.Length = 0;
                        }
                    }

                    // if proceed to receive data reliable
                    if (bHeaderIsRead == false)
                    {
                        // consume all already read data
                        m_ixririoConnection.readBytes(data.Length, true, 100);

                        // and read next 100 bytes
                        data = m_ixririoConnection.peekBytes(100, false, m_nTimeout, true);

                        // reset read bytes, as we retrieved new data
                        nBytesRead = 0;
                    }
                }

                // remove bytes read from receive buffer
                m_ixririoConnection.readBytes(nBytesRead, true, 100);

                return (string[])strHeaderList.ToArray(typeof(string));
            }
            finally
            {
                // thread sync
                m_ixririoConnectionSync.ReleaseReaderLock();
            }
        }

        public void sendData(byte[] a_Data)
        {
            while (m_dataToSend != null && isRunning)
            {
                System.Threading.Thread.Sleep(20);
            }
            m_dataToSend = a_Data;
        }

        public byte[] readData()
        {
            lock (m_receivedData)
            {
                if (m_receivedData.Count == 0)
                    return null;
                return (byte[])m_receivedData.Dequeue();
            }
        }
    }
}
