/*
 * Carries HART frames from a serial-style protocol layer over HART-IP, using TCP or, when the TCP
 * connect completes without connecting, UDP. Opening picks the transport, resets the sequence
 * number and runs the session-initiate exchange, whose server inactivity timeout drives a one-shot
 * keep-alive timer. sendData strips the 0xFF preamble and sends a token-passing PDU; the following
 * receiveData calls read the reply, prefix five 0xFF bytes and hand the bytes out piecewise like a
 * serial read. Sends, reads and keep-alives all lock on the timer object. CHARTResponseByte
 * classifies HART response status bytes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BasicSerialComm;
using System.Threading;



namespace IXRIRIO.HART
{
    /// <summary>
    /// Behaves as a serial connection toward the protocol layer; the transport client, sequence
    /// number and pending-response buffer below are shared by sendData, receiveData and the
    /// keep-alive callback.
    /// </summary>
    public class CHARTIPConnection : CSerialConnection
    {
        #region Private Members/Constants
        /// <summary>
        /// Required prefix of the first ';'-separated part of the connection string, followed by
        /// host and port separated by ':', in the form "HART-IP:&lt;host&gt;:&lt;port&gt;".
        /// </summary>
        public const string CONNECTION_HEADER = "HART-IP:";
        /// <summary>
        /// After a successful open exactly one of m_tcpClient and m_udpClient is non-null, and
        /// every send and read branches on whether m_udpClient is non-null.
        /// </summary>
        private TcpClient m_tcpClient = null;

        private UdpClient m_udpClient = null;

        /// <summary>
        /// Written into every request header and compared with every response header; reset to 0 on
        /// open, incremented before each PDU and keep-alive request, and wraps from 65535 to 0 in
        /// the default unchecked context.
        /// </summary>
        private ushort m_nSequenceNr = 0;
        /// <summary>
        /// Server inactivity timeout in milliseconds, taken from the session-initiate response; the
        /// keep-alive period is half of it.
        /// </summary>
        private int m_nServerTimeout = 0;

        /// <summary>
        /// Only bounds the wait for the TCP connect in openConnectionInternal.
        /// </summary>
        private readonly TimeSpan CONNECTION_TIMEOUT = TimeSpan.FromSeconds(5);

        private const byte HART_IP_PROTOCOL_VERSION = 1;

        /// <summary>
        /// Fixed length of every HART-IP header; the byte-count field in a header includes these 8
        /// bytes.
        /// </summary>
        private const ushort HEADER_SIZE = 8;
        /// <summary>
        /// Body length of the session-initiate request and response: one master-type byte plus a
        /// 4-byte inactivity timeout.
        /// </summary>
        private const ushort SESSION_INIT_MESSAGE_SIZE = 5;

        private const byte PRIMARY_MASTER = 1;

        /// <summary>
        /// Number of 0xFF bytes prepended to each received PDU so the protocol layer sees a
        /// serial-style frame.
        /// </summary>
        private const byte PREAMBLE_COUNT = 5;

        /// <summary>
        /// Used as the socket timeout and also as the overall deadline that readData checks with a
        /// stopwatch between reads.
        /// </summary>
        private const int RECEIVE_TIMEOUT = 5000;
        private const int SEND_TIMEOUT = 5000;

        private const int CONNECT_TIMEOUT = 5000;

        /// <summary>
        /// Holds UDP datagram bytes not yet consumed; one datagram can serve several readData calls
        /// (header, then body), so leftovers stay here until they are read or cleared.
        /// </summary>
        private Queue<byte> m_udpReceiveQueue = new Queue<byte>();

        /// <summary>
        /// Used when the server reports an inactivity timeout of 0, or a value that is negative as
        /// a signed int.
        /// </summary>
        private const int DEFAULT_SERVER_TIMEOUT = 30000;

        private enum MessageType
        {
            Request = 0,
            Response = 1,
            PublishNotification = 2,
            NAK = 15 //Server busy
        }

        private enum MessageIdentifier
        {
            SessionInitiate = 0,
            SessionClose = 1,
            KeepAlive = 2,
            TokenPassingPDU = 3,
            Discovery = 128
        }


        /// <summary>
        /// The timer instance also serves as the lock object for every send, read and keep-alive
        /// exchange.
        /// </summary>
        private Timer m_keepAliveTimer = null;             // timer to send "Keep-alive" frames
        private volatile bool m_bTimerDisposed = false;    // disposal flag for the timer

        /// <summary>
        /// Set by sendData; the next receiveData call then reads a fresh HART-IP response instead
        /// of serving bytes from m_lastResponse.
        /// </summary>
        private bool m_bWaitingForResponse = false;
        /// <summary>
        /// Preamble plus PDU body of the last response, consumed from m_nLastResponseOffset onward
        /// by successive receiveData calls.
        /// </summary>
        private byte[] m_lastResponse = null;
        private int m_nLastResponseOffset = 0;

        /// <summary>
        /// Classification of a HART-IP header status code: Error makes receiveResponse throw with
        /// the text, while Success and Warning let the message through.
        /// </summary>
        private struct TReturnStatus
        {
            public enum Class
            {
                Success,
                Warning,
                Error
            }

            public Class statusClass;
            public String text;
        }

        #region Return status mapping

        /// <summary>
        /// Status codes accepted in a session-initiate response, keyed by the header status byte;
        /// any code not listed is rejected by receiveResponse as undefined.
        /// </summary>
        private readonly Dictionary<int, TReturnStatus> SESSION_INITIATE_RETURN_STATUS_DICT = new Dictionary<int, TReturnStatus>()
        {
            {
                0,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Success,
                    text = ""
                }
            },
            {
                8,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Warning,
                    text = "Set to Nearest Possible Value (Inactivity time value)"
                }
            },
            {
                14,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Warning,
                    text = "Version not supported"
                }
            },
            {
                2,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Error,
                    text = "Invalid Selection (Invalid master type)"
                }
            },
            {
                5,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Error,
                    text = "Too few data bytes received"
                }
            },
            {
                6,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Error,
                    text = "Device specific command error"
                }
            },
            {
                15,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Error,
                    text = "All available sessions in use"
                }
            },
            {
                16,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Error,
                    text = "Access restricted, session already established"
                }
            }
        };

        /// <summary>
        /// Accepted status codes for a session-close response; only 0 passes.
        /// </summary>
        private readonly Dictionary<int, TReturnStatus> SESSION_CLOSE_RETURN_STATUS_DICT = new Dictionary<int, TReturnStatus>()
        {
            {
                0,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Success,
                    text = ""
                }
            },
            {
                6,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Error,
                    text = "Device specific command error"
                }
            }
        };

        /// <summary>
        /// Accepted status codes for a token-passing PDU response; only 0 passes, since every other
        /// entry is an error.
        /// </summary>
        private readonly Dictionary<int, TReturnStatus> HART_PDU_RETURN_STATUS_DICT = new Dictionary<int, TReturnStatus>()
        {
            {
                0,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Success,
                    text = ""
                }
            },
            {
                5,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Error,
                    text = "Too few data bytes received"
                }
            },
            {
                6,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Error,
                    text = "Device specific command error"
                }
            },
            {
                15,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Error,
                    text = "Unsupported message ID"
                }
            },
            {
                16,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Error,
                    text = "Access restricted (server resources exhausted)"
                }
            }
        };

        /// <summary>
        /// Accepted status codes for a keep-alive response; only 0 passes.
        /// </summary>
        private readonly Dictionary<int, TReturnStatus> KEEP_ALIVE_RETURN_STATUS_DICT = new Dictionary<int, TReturnStatus>()
        {
            {
                0,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Success,
                    text = ""
                }
            },
            {
                6,
                new TReturnStatus()
                {
                    statusClass = TReturnStatus.Class.Error,
                    text = "Device specific command error"
                }
            }
        };

        #endregion

        #endregion Private Members/Constants

        #region Constructors

        public CHARTIPConnection(ISerialProtocol a_protocol) : base(a_protocol, true)
        { }

        #endregion Constructors

        #region Protected Members
        #region Overriden Methods

        // not thread safe - needs to be called in a locked section
        public override bool clearCommunication()
        {
            // Drops only the buffered UDP bytes; TCP stream data and m_lastResponse are left as
            // they are.
            m_udpReceiveQueue.Clear();

            return true;
        }

        protected override void closeConnectionInternal()
        {
            // Setting the flag under the lock makes a keep-alive callback that is waiting for the
            // lock return without sending once it gets the lock.
            lock (m_keepAliveTimer)
            {
                m_bTimerDisposed = true;
                m_keepAliveTimer.Dispose();
            }

            // TCP sessions are ended by closing the socket; only the UDP path sends an explicit
            // session-close message.
            if (m_tcpClient != null)
            {
                m_tcpClient.Close();
                m_tcpClient = null;
            }

            if (m_udpClient != null)
            {
                // close the connection
                try
                {
                    // Runs before Dispose because it needs the UDP socket; its reply is checked
                    // against the session-close status table.
                    sendSesstionClose();
                }
                catch
                {
                    // ok, this can go wrong...
                }

                // and clean up
                m_udpClient.Dispose();
                m_udpClient = null;
            }

            // Drops bytes left over from the closed UDP session, so a later open starts with an
            // empty queue.
            m_udpReceiveQueue.Clear();
        }

        protected override void openConnectionInternal()
        {
            // first separate the connection header from the communication settings
            String[] strConnectionSplit = m_SerialProtocol.connection.Split(';');

            // check if valid HART-IP over ethernet header
            if (!strConnectionSplit[0].StartsWith(CONNECTION_HEADER))
            {
                // Connection strings whose first part lacks the HART-IP prefix are rejected before
                // any socket is created.
                throw new NotSupportedException();
            }

            // now separate the IP Address and the port
            String[] strEthernetParamSplit = strConnectionSplit[0].Substring(CONNECTION_HEADER.Length).Split(':');

            // Both host and port must be present; without a second ':'-separated part the indexing
            // of element 1 throws.
            String strIP = strEthernetParamSplit[0];
            String strPort = strEthernetParamSplit[1];

            try
            {
                m_tcpClient = new TcpClient();
                m_tcpClient.ReceiveTimeout = RECEIVE_TIMEOUT;
                m_tcpClient.SendTimeout = SEND_TIMEOUT;

                // An asynchronous connect lets the wait below be bounded by CONNECTION_TIMEOUT
                // rather than by the socket's own connect timeout.
                IAsyncResult ar = m_tcpClient.BeginConnect(strIP, Int32.Parse(strPort), null, null);
                System.Threading.WaitHandle wh = ar.AsyncWaitHandle;
                try
                {
                    // No completion within 5 seconds counts as a failure; the TimeoutException
                    // reaches the catch below, which cleans up and rethrows.
                    if (!ar.AsyncWaitHandle.WaitOne(CONNECTION_TIMEOUT, false))
                    {
                        m_tcpClient.Close();
                        throw new TimeoutException("Unable to connect to:" + strIP + ":" + strPort + ". Server did not respond within the timeout (" + CONNECTION_TIMEOUT.ToString() + ")");
                    }

                    // The connect can complete without connecting, for example when it is refused;
                    // then the same host and port are used over UDP, where the session-initiate
                    // exchange is the first real contact.
                    if (m_tcpClient.Client.Connected == true)
                    {
                        m_tcpClient.EndConnect(ar);
                        m_udpClient = null;
                    }
                    else
                    {
                        // we have an UDP connection
                        m_tcpClient.Dispose();
                        m_tcpClient = null;
                        //just sending UDP connection
                        m_udpClient = new UdpClient(strIP, Int32.Parse(strPort));
                        m_udpClient.Client.SendTimeout = SEND_TIMEOUT;
                        m_udpClient.Client.ReceiveTimeout = RECEIVE_TIMEOUT;
                    }
                }
                finally
                {
                    wh.Close();
                }

                // Session initiate is sent with sequence number 0; neither it nor session close
                // increments the counter.
                m_nSequenceNr = 0;

                // Throws on a timeout or any Error status, which aborts the open through the catch
                // below before the keep-alive timer exists.
                sendSessionInitiate();

                // start timer for "Keep-alive" frames
                m_bTimerDisposed = false;
                // Created without a due time; setKeepAlive arms it only after the session initiate
                // has set m_nServerTimeout.
                m_keepAliveTimer = new Timer(keepAliveTimer);
                setKeepAlive();
            }
            catch
            {
                // Whichever transport was created is closed and the exception is rethrown, so a
                // failed open leaves both clients null.
                if (m_tcpClient != null)
                {
                    m_tcpClient.Close();
                    m_tcpClient = null;
                }
                if (m_udpClient != null)
                {
                    m_udpClient.Close();
                    m_udpClient = null;
                }
                throw;
            }
        }

        private void sendSesstionClose()
        {
            // Does nothing on TCP; on UDP, a missing reply within the read deadline throws, which
            // closeConnectionInternal swallows.
            if (m_udpClient != null)
            {
                List<byte> request = new List<byte>();
                addHartIPHeader(request, MessageIdentifier.SessionClose, 5);
                m_udpClient.Send(request.ToArray(), request.Count);
                byte[] tmp;
                if (receiveResponse(MessageIdentifier.SessionClose, out tmp) == false)
                    throw new Exception("Timeout.");
            }
        }

        private void sendSessionInitiate()
        {
            List<byte> request = new List<byte>();

            // The header byte count is 5 + 8 = 13, matching the master-type byte and the four
            // timeout bytes added next.
            addHartIPHeader(request, MessageIdentifier.SessionInitiate, SESSION_INIT_MESSAGE_SIZE);

            request.Add(PRIMARY_MASTER);
            // UDP requests an inactivity timeout of 0x00007530 = 30000 ms as four big-endian
            // bytes; TCP sends all four bytes as 0.
            if (m_udpClient != null)
            {
                //just for UDP connections
                //Inactivity close timer: 30 seconds
                request.Add(0);
                request.Add(0);
                request.Add(0x75);
                request.Add(0x30);
            }
            else
            {
                request.Add(0);
                request.Add(0);
                request.Add(0);
                request.Add(0);
            }

            if (m_udpClient != null)
                m_udpClient.Send(request.ToArray(), request.Count);
            else
                m_tcpClient.GetStream().Write(request.ToArray(), 0, request.Count);

            // 2nd. parse response
            byte[] responseMessage;
            if (receiveResponse(MessageIdentifier.SessionInitiate, out responseMessage) == false)
                throw new Exception("Timeout.");

            // The body must be exactly 5 bytes: the echoed master type and the server's inactivity
            // timeout.
            if (responseMessage.Length != SESSION_INIT_MESSAGE_SIZE)
                throw new InvalidOperationException("Wrong number of bytes received.");

            // Only a primary-master session is requested, so any other echoed master type is
            // refused.
            if (responseMessage[0] != PRIMARY_MASTER)
                throw new NotSupportedException("Not supported master type received.");

            // server inactivity timeout in milliseconds
            m_nServerTimeout = (responseMessage[1] << 24);
            // Together with the line above, this builds a big-endian 32-bit value; for example,
            // bytes 00 00 75 30 give 30000 ms, and a first byte of 0x80 or more makes the int
            // negative.
            m_nServerTimeout += (responseMessage[2] << 16);
            m_nServerTimeout += (responseMessage[3] << 8);
            m_nServerTimeout += responseMessage[4];

            // Both 0 and negative results fall back to 30000 ms, so the keep-alive period is never
            // 0 or negative.
            if (m_nServerTimeout <= 0)
                m_nServerTimeout = DEFAULT_SERVER_TIMEOUT;
        }

        /// <summary>
        /// Serves the protocol layer's fixed-size reads from one HART-IP response per sendData.
        /// Example: a 10-byte PDU reply becomes a 15-byte buffer starting with five 0xFF bytes; a
        /// read of 5 returns the preamble and moves the offset to 5, a read of 10 returns the rest,
        /// and any further read finds too few bytes left and is reported as a timeout. Exceptions
        /// from receiveResponse, such as a wrong sequence number or an Error status, are reported
        /// through onMonitorError and return false.
        /// </summary>
        public override bool receiveData(byte[] a_nArray, uint a_nCount)
        {
            lock (m_keepAliveTimer)
            {
                try
                {
                    // if we should wait for a response
                    if (m_bWaitingForResponse)
                    {
                        // read response
                        byte[] response;
                        // The read happens under the timer lock, so a keep-alive exchange cannot
                        // interleave with reading this reply.
                        if (receiveResponse(MessageIdentifier.TokenPassingPDU, out response) == false)
                        {
                            // yes -> handle timeout as it would be a serial connection
                            m_SerialProtocol.onMonitorTimeout();
                            return (false);
                        }

                        // now add some fake data for the real response
                        m_lastResponse = Enumerable.Repeat((byte)0xFF, PREAMBLE_COUNT).Concat(response).ToArray();


                        // and reset the flag
                        m_bWaitingForResponse = false;

                        // Flag and offset are reset only after a successful read, so after a
                        // timed-out read the flag stays set and the next receiveData retries the
                        // network read.
                        m_nLastResponseOffset = 0;
                    }

                    // and use the last response
                    int nRem = m_lastResponse.Length - m_nLastResponseOffset;
                    // A request longer than what is left is treated as a serial timeout, and
                    // nothing is consumed.
                    if (a_nCount > nRem)
                    {
                        m_SerialProtocol.onMonitorTimeout();
                        return (false);
                    }

                    // now copy and reset the offset
                    for (int n = 0; n < a_nCount; n++)
                    {
                        a_nArray[n] = m_lastResponse[n + m_nLastResponseOffset];
                    }

                    // Advancing the offset lets later calls continue where this one stopped.
                    m_nLastResponseOffset += (int)a_nCount;

                    return (true);
                }
                catch (System.Exception e)
                {
                    m_SerialProtocol.onMonitorError(e.Message);
                    return (false);
                }
            }
        }

        /// <summary>
        /// Converts a serial HART frame into a token-passing PDU request. Example: five 0xFF
        /// preamble bytes followed by 9 frame bytes give a header byte count of 9 + 8 = 17 (0x00
        /// 0x11) and a 17-byte message on the wire. Returns false only when the send itself fails;
        /// the reply is read by the next receiveData.
        /// </summary>
        public override bool sendData(byte[] a_nData)
        {
            lock (m_keepAliveTimer)
            {
                // first skip and count preamble
                int nPreLen = 0;
                // Counts the leading 0xFF bytes; the frame must contain at least one byte other
                // than 0xFF.
                while (a_nData[nPreLen] == 0xFF)
                    nPreLen++;

                // construct message
                m_nSequenceNr++;

                // The capacity is the body plus the header, which is exactly the size built below;
                // the header carries the sequence number incremented just before.
                List<byte> request = new List<byte>(a_nData.Length - nPreLen + HEADER_SIZE);
                addHartIPHeader(request, MessageIdentifier.TokenPassingPDU, (ushort)(a_nData.Length - nPreLen));

                // remove preamble
                request.AddRange(a_nData.Skip(nPreLen));

                // set the response flag and send the request
                m_bWaitingForResponse = true;

                try
                {
                    // Each request pushes the next keep-alive back to a full half-timeout from
                    // now, so keep-alives go out only while the link is idle.
                    setKeepAlive();

                    if (m_udpClient != null)
                        m_udpClient.Send(request.ToArray(), request.Count);
                    else
                        m_tcpClient.GetStream().Write(request.ToArray(), 0, request.Count);
                }
                catch
                {
                    return false;
                }

                return true;
            }
        }

        public override void setTimeout(int a_nTimeout)
        {
            // the HART-IP communication has no own timeout, everything is covered by the tcpip timeout
        }

        #endregion Overriden Methods

        #endregion Protected Members

        #region Private Members

        /// <summary>
        /// One-shot timer with no period, due after half the server timeout (30000 ms gives 15000
        /// ms); the callback and sendData re-arm it.
        /// </summary>
        private void setKeepAlive()
        {
            // serverTimeOut / 2 is enough to proof the server is still there
            m_keepAliveTimer.Change(m_nServerTimeout / 2, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a thread-pool thread and waits for the timer lock, so it never overlaps a send
        /// or read done under that lock.
        /// </summary>
        private void keepAliveTimer(object state)
        {
            // get ownership
            lock (m_keepAliveTimer)
            {
                // already disposed..
                if (m_bTimerDisposed == true)
                    return;

                // reset timeout
                setKeepAlive();

                // Re-arming before the exchange keeps keep-alives going even if this one throws.
                try
                {
                    // send "Keep-alive" request
                    m_nSequenceNr++;

                    List<byte> request = new List<byte>();

                    // Keep-alive has no body, so only the header is sent, with a byte count of 8.
                    addHartIPHeader(request, MessageIdentifier.KeepAlive, 0);

                    if (m_udpClient != null)
                        m_udpClient.Send(request.ToArray(), request.Count);
                    else
                        m_tcpClient.GetStream().Write(request.ToArray(), 0, request.Count);

                    byte[] responseMessage;
                    // A false return and any exception from the reply are both ignored, so later
                    // keep-alives still run.
                    receiveResponse(MessageIdentifier.KeepAlive, out responseMessage);
                }
                catch
                {
                    // that timer should never terminate...
                }
            }
        }

        /// <summary>
        /// Appends the 8-byte request header: version, message type Request, message identifier,
        /// status 0, then the sequence number and the total byte count, both as 16-bit big-endian
        /// values. a_nByteCount is the body length; for example, a body of 5 becomes 13, written as
        /// 0x00 0x0D.
        /// </summary>
        private void addHartIPHeader(List<byte> a_request, MessageIdentifier a_messageIdentifier, UInt16 a_nByteCount)
        {
            a_request.Add(HART_IP_PROTOCOL_VERSION);
            a_request.Add((byte)MessageType.Request);
            a_request.Add((byte)a_messageIdentifier); // MessageID
            a_request.Add(0); // Status for requests

            a_request.Add((byte)((m_nSequenceNr >> 8) & 0xFF));
            a_request.Add((byte)(m_nSequenceNr & 0xFF));

            a_nByteCount += HEADER_SIZE;

            a_request.Add((byte)((a_nByteCount >> 8) & 0xFF));
            a_request.Add((byte)(a_nByteCount & 0xFF));
        }

        /// <summary>
        /// Reads one header and its body, validating in this order: version, NAK, response type,
        /// message identifier, status code against the table for the expected identifier, sequence
        /// number, byte count. Returns false only when the header or body cannot be read in time;
        /// every validation failure throws. On success a_message holds only the body, which is
        /// empty when the byte count is exactly 8.
        /// </summary>
        private bool receiveResponse(MessageIdentifier a_expectedMessageIdentifier, out byte[] a_message)
        {
            a_message = null;

            byte[] buffer;
            if (!readData(HEADER_SIZE, out buffer))
            {
                return (false);
            }

            if (buffer[0] != HART_IP_PROTOCOL_VERSION)
                throw new NotSupportedException("Protocol Version must be V1.");

            if (buffer[1] == (byte)MessageType.NAK)
                throw new Exception("Server Busy (NAK).");

            if (buffer[1] != (byte)MessageType.Response)
                throw new InvalidOperationException("Wrong message type received.");

            if (buffer[2] != (byte)a_expectedMessageIdentifier)
                throw new InvalidOperationException("Wrong message identifier received.");

            // Each message identifier has its own accepted status codes; for example, status 8 is
            // a passing warning for session initiate but undefined for a PDU.
            Dictionary<int, TReturnStatus> returnStatusDictionary = null;
            switch (a_expectedMessageIdentifier)
            {
                case MessageIdentifier.SessionInitiate:
                    returnStatusDictionary = SESSION_INITIATE_RETURN_STATUS_DICT;
                    break;
                case MessageIdentifier.KeepAlive:
                    returnStatusDictionary = KEEP_ALIVE_RETURN_STATUS_DICT;
                    break;
                case MessageIdentifier.TokenPassingPDU:
                    returnStatusDictionary = HART_PDU_RETURN_STATUS_DICT;
                    break;
                case MessageIdentifier.SessionClose:
                    returnStatusDictionary = SESSION_CLOSE_RETURN_STATUS_DICT;
                    break;
                default:
                    // causes by bugs, is not input-dependend
                    throw new NotImplementedException();
            }

            if (!returnStatusDictionary.ContainsKey(buffer[3]))
                throw new InvalidOperationException("Wrong status code received. (undefinied)");

            if (returnStatusDictionary[buffer[3]].statusClass == TReturnStatus.Class.Error)
                throw new Exception(returnStatusDictionary[buffer[3]].text);

            // The response must echo the counter's current value, so the counter must not change
            // between sending a request and reading its reply.
            if ((ushort)((buffer[4] << 8) + buffer[5]) != m_nSequenceNr)
                throw new InvalidOperationException("Wrong sequence number received.");

            UInt16 nByteCount = (ushort)(buffer[6] << 8);
            nByteCount += buffer[7];

            // A count below 8 cannot even cover the header; the remainder, count - 8, is the body
            // length.
            if (nByteCount < HEADER_SIZE)
                throw new InvalidOperationException("Wrong byte count received.");

            // read the rest
            return readData(nByteCount - HEADER_SIZE, out a_message);
        }

        /// <summary>
        /// Fills a new array of exactly a_nCount bytes. The stopwatch deadline is checked only
        /// before each socket read, so a blocking read can extend the total time past
        /// RECEIVE_TIMEOUT by up to the socket timeout.
        /// </summary>
        private bool readData(Int32 a_nCount, out byte[] a_nRet)
        {
            // alloc answer array
            a_nRet = new byte[a_nCount];

            // we assume here the socket timout to be always 5000ms 
            Stopwatch sw = new Stopwatch();
            sw.Start();

            if (m_udpClient != null)
            {
                // Whole datagrams are appended until enough bytes are queued, and extra bytes
                // remain for the next call; exceptions from Receive are not caught here and reach
                // the caller.
                while (m_udpReceiveQueue.Count < a_nCount)
                {
                    // timeout?
                    if (sw.ElapsedMilliseconds > RECEIVE_TIMEOUT) 
                        return false;

                    // receive UDP packet
                    IPEndPoint ip = new IPEndPoint(IPAddress.Any, 0);
                    Byte[] nRcv = m_udpClient.Receive(ref ip);

                    // and enqueue all bytes
                    foreach (Byte n in nRcv)
                        m_udpReceiveQueue.Enqueue(n);
                }

                // retrieve the bytes from the buffer
                for (int n = 0; n < a_nCount; ++n)
                    a_nRet[n] = m_udpReceiveQueue.Dequeue();
            }
            else
            {
                // TCP can deliver fewer bytes than requested per Read, so the loop accumulates
                // into a_nRet until the count is reached; a 0-byte read (closed stream) or any
                // exception returns false.
                int nReceived = 0;
                while (nReceived < a_nCount)
                {
                    // timeout?
                    if (sw.ElapsedMilliseconds > RECEIVE_TIMEOUT) return false;

                    try
                    {
                        // receive the amount of data actually requested into the other buffer
                        int nRet = m_tcpClient.GetStream().Read(a_nRet, nReceived, a_nCount - nReceived);
                        // stream closed?
                        if (nRet == 0) return false;
                        nReceived += nRet;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            return (true);
        }
        #endregion Private Members

        /// <summary>
        /// Reported to the protocol layer as the receive delay; it is the same 5000 ms used for
        /// socket and read deadlines.
        /// </summary>
        public override int timeoutDelay => RECEIVE_TIMEOUT;

        /// <summary>
        /// Offers no connections to enumerate; HART-IP targets come only from the connection
        /// string.
        /// </summary>
        public static IList<CConnectionInfo> getPossibleConnections()
        {
            return new CConnectionInfo[0];
        }

        /// <summary>
        /// A fixed 10,000,000 is reported regardless of the actual link.
        /// </summary>
        public override double getEffectiveBaud()
        {
            // typical baud rate for Ethernet devices
            return 10000000;
        }

        /// <summary>
        /// Async receive loop on the UdpClient passed as state: each completion ends the pending
        /// receive, discards the datagram and starts the next receive on the same client; the chain
        /// ends only when EndReceive or BeginReceive throws.
        /// </summary>
        private static void receiveDiscoveryResponse(IAsyncResult ar)
        {
            // receive the next data
            UdpClient udpClient = (UdpClient)ar.AsyncState;

            IPEndPoint ip = new IPEndPoint(IPAddress.Any, 5094);

            udpClient.EndReceive(ar, ref ip);

            udpClient.BeginReceive(receiveDiscoveryResponse, udpClient);
        }
    }

    /// <summary>
    /// Interprets one HART response status byte: with bit 7 set it is a communication (low-level)
    /// error whose lower bits name the specific faults; with bit 7 clear the whole value is a
    /// command response code, classified by ranges into errors and warnings.
    /// </summary>
    public class CHARTResponseByte
    {
        public byte responseByte { get; set; }

        /// <summary>
        /// Joins all matching flags with '|' and appends the raw value. Examples: 0x90 gives
        /// "FrameingError(144)", 0x81 gives "Unknown low level error(129)", and 8 gives "High level
        /// warning(8)". Every value from 1 to 127 falls into exactly one of the two ranges, so only
        /// 0 returns "OK".
        /// </summary>
        public override string ToString()
        {
            String str = "";

            if (isLowLevelError)
            {
                if (isVerticalParityError)
                    str += "VerticalParityError|";

                if (isOverrunError)
                    str += "OverrunError|";

                if (isFrameingError)
                    str += "FrameingError|";

                if (isLongitudinalParityError)
                    str += "LongitudinalParityError|";

                if (isBufferOverflowError)
                    str += "BufferOverflowError|";

                // without specific low level error
                if (str == "")
                    str = "Unknown low level error|";
            }

            if (isHighLevelError)
                str += "High level error|";

            if (isHighLevelWarning)
                str += "High level warning|";

            // The trailing '|' is cut off before the raw value in parentheses is appended.
            if (str == "")
                return "OK";
            else
                return str.Substring(0, str.Length - 1) + "(" + responseByte.ToString() + ")";
        }

        // low level errors are bits which are set
        public bool isLowLevelError
        {
            get
            {
                // Bit 7 (0x80) set marks a communication error and turns off both high-level
                // classifications below.
                return (responseByte & (1 << 7)) == (1 << 7);
            }
        }

        public bool isVerticalParityError
        {
            get { return (responseByte & (1 << 6)) == (1 << 6); }
        }

        public bool isOverrunError
        {
            get { return (responseByte & (1 << 5)) == (1 << 5); }
        }

        public bool isFrameingError
        {
            get { return (responseByte & (1 << 4)) == (1 << 4); }
        }

        public bool isLongitudinalParityError
        {
            get { return (responseByte & (1 << 3)) == (1 << 3); }
        }

        public bool isBufferOverflowError
        {
            // Bit 1 (0x02); bits 2 and 0 have no property of their own, so they show only as an
            // unknown low-level error.
            get { return (responseByte & (1 << 1)) == (1 << 1); }
        }

        // high level errors are counted numbers in intervals
        public bool isHighLevelError
        {
            get
            {
                if (isLowLevelError)
                    return false;

                // Values 1-127 are split between these error ranges and those of
                // isHighLevelWarning with no overlap.
                if (responseByte > 0 && responseByte <= 7)
                    return true;

                if (responseByte >= 9 && responseByte <= 13)
                    return true;

                if (responseByte >= 15 && responseByte <= 23)
                    return true;

                if (responseByte == 28)
                    return true;

                if (responseByte == 29)
                    return true;

                if (responseByte >= 32 && responseByte <= 95)
                    return true;

                return false;
            }
        }

        public bool isHighLevelWarning
        {
            get
            {
                if (isLowLevelError)
                    return false;

                if (responseByte == 8)
                    return true;

                if (responseByte == 14)
                    return true;

                if (responseByte >= 24 && responseByte <= 27)
                    return true;

                if (responseByte == 30)
                    return true;

                if (responseByte == 31)
                    return true;

                if (responseByte >= 96 && responseByte <= 127)
                    return true;
                return false;
            }
        }

        // special values
        public bool isBusyResponse
        {
            get
            {
                // Equivalent to responseByte == 32, since 32 lies in the 32-95 error range and has
                // bit 7 clear.
                return isHighLevelError && responseByte == 32;
            }
        }

        public bool isDelayedTransferResponse
        {
            get
            {
                // Likewise reduces to a check for 33 or 34, both inside the error range.
                return isHighLevelError && (responseByte == 33 || responseByte == 34);
            }
        }

        public bool isCommandNotImplementedError
        {
            get
            {
                // Likewise reduces to responseByte == 64.
                return isHighLevelError && responseByte == 64;
            }
        }
    }
}
