/*
 * Abstract base for a framed protocol over an IfSc connection with MAX_STREAMS numbered streams.
 * Values are appended to per-stream output collections, and writeBuffer packs them, the pending
 * acknowledgments and an optional MD5 check value into the shared write formatter, then calls the
 * subclass's sendFrame. Incoming values sit in per-stream CInputBuffer objects and are read back
 * by the typed read methods in sending order. Streams are opened and closed through control frames
 * marked by streamType, and the caller polls m_Stati for the result. In routing mode, two framers
 * forward opens, closes and data to each other through CFrameRouterThread instances.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Text;
using System.Threading;

// Implementierungsanweisungen:
// 1) die Variable "timeout" muss eine Zeit in ms angeben
// 2) Methoden, die auf den Empfang von Daten beruhen, müssen das Timeout implementieren

/// <summary>
/// All Software modules of the sbc framework have to be derived from this class.
/// Please implement the following three methods to create a new protocol
/// </summary>
namespace IXRIRIO.allSbcModules {
    using BaseInterfaces;
    using CommunicationUtils.Exceptions;
    using PureBaseTools;
    using System;
    using System.Diagnostics;
    using System.Diagnostics.Contracts;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;

    public abstract class CFramer : IfSbc, IDisposable {
        /// <summary>
        /// Bit flags: openack is open|ack (3), and only that value counts as a fully usable stream
        /// in openStream and isDataAvailable.
        /// </summary>
        [Flags]
        internal enum TStatus {
            closed = 0,
            open = 1,
            ack = 2,
            openack = 3
        }

        /// <summary>
        /// Sizes every per-stream array, so valid stream numbers are 0 to 2.
        /// </summary>
        public const int MAX_STREAMS = 3;

        // private members
        private CFormatter m_WriteFormatter;

        /// <summary>
        /// Parsing has its own formatter so that reading never touches the state of
        /// m_WriteFormatter. m_WriteFormatter also serves as the lock that serializes each frame's
        /// send.
        /// </summary>
        private CFormatter m_ReadFormatter;
        private CQoSManager m_QoSManager;
        private CAckManager m_AckManager;
        private CFramerReadThread m_ReadThread;
        /// <summary>
        /// Created eagerly but only started through keepAlivePing.
        /// </summary>
        private CPingThread m_PingThread = new CPingThread();
        private bool m_bKeepAlivePing;
        protected IfSc m_ixririoConnection;
        /// <summary>
        /// This class takes only the reader lock, around each access to m_ixririoConnection.
        /// </summary>
        protected ReaderWriterLock m_ixririoConnectionSync = new ReaderWriterLock();
        private CInputBuffer[] m_InputBuffer = new CInputBuffer[MAX_STREAMS];
        private CDataNodeCollection[] m_WriteData = new CDataNodeCollection[MAX_STREAMS];
        /// <summary>
        /// In milliseconds; opening waits up to twice this value and closing up to once, so the
        /// default gives 20000 ms and 10000 ms.
        /// </summary>
        private int m_nTimeout = 10000;
        /// <summary>
        /// An empty string means no MD5 node is added in writeBuffer; closeAll resets every entry
        /// to empty.
        /// </summary>
        private string[] m_strSharedSecret = new string[MAX_STREAMS];
        /// <summary>
        /// One hash object for all streams; it is only used inside the m_WriteFormatter lock in
        /// writeBuffer.
        /// </summary>
        private MD5 m_md5Hash = MD5.Create();
        /// <summary>
        /// This class only sets the open bit and resets entries to closed in closeAll. The ack bit
        /// and the return to closed waited for by closeStream arrive through the internal stati
        /// property.
        /// </summary>
        private volatile CFramer.TStatus[] m_Stati = new CFramer.TStatus[MAX_STREAMS];
        /// <summary>
        /// Set by openReceived on this framer and polled, cleared and acted on by the other routing
        /// framer's openAckWaiterThread.
        /// </summary>
        private volatile bool[] m_bServerWaitingOpen = new bool[MAX_STREAMS];
        /// <summary>
        /// Null until startRouting is called; while null, open and close requests are answered
        /// directly instead of forwarded.
        /// </summary>
        private CFramer m_OtherRoutingFramer;
        private CFrameRouterThread[] m_RouterThread = new CFrameRouterThread[MAX_STREAMS];

        /// <summary>
        /// Constructor: creates the read and write formatters and starts the read, ack and QoS threads.
        /// </summary>
        /// <param name="a_IfSc"></param>
        public CFramer(CFormatter a_Formatter, IfSc a_IfSc, string a_strConnectionName) {
            Contract.Requires(a_Formatter != null);
            Contract.Requires(a_IfSc != null);
            // Erzeuge für die Ein- und Ausgabe jeweils einen eigenen Formatter
            m_WriteFormatter = (CFormatter) Activator.CreateInstance(a_Formatter.GetType());
            m_ReadFormatter = (CFormatter) Activator.CreateInstance(a_Formatter.GetType());

            // The ack manager must exist before the loop, because every CInputBuffer is built with
            // it.
            m_AckManager = new CAckManager(this);
            m_QoSManager = new CQoSManager();
            m_ixririoConnection = a_IfSc;
            m_PingThread.ifsbc = this;
            for (int i = 0; i < MAX_STREAMS; i++) {
                m_Stati[i] = CFramer.TStatus.closed;
                m_bServerWaitingOpen[i] = false;
                m_WriteData[i] = new CDataNodeCollection();
                m_InputBuffer[i] = new CInputBuffer(m_AckManager, i);
                m_RouterThread[i] = null;
                m_strSharedSecret[i] = "";
            }
            // The read thread and the manager threads start only after all per-stream state is
            // built.
            m_ReadThread = new CFramerReadThread(this, a_strConnectionName);
            m_ReadThread.startThread();
            m_AckManager.startAckThread();
            m_QoSManager.startQoSThread();
            m_md5Hash.Initialize();
        }

        public Int32 timeout {
            get {
                return m_nTimeout;
            }

            set {
                m_nTimeout = value;
            }
        }

        public CFormatter writeFormatter {
            get {
                return m_WriteFormatter;
            }
        }

        public CFormatter readFormatter {
            get {
                return m_ReadFormatter;
            }
        }

        internal CAckManager ackManager {
            get {
                return m_AckManager;
            }
        }

        internal string getSharedSecrect(Int32 a_nStream) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);

            return m_strSharedSecret[a_nStream];
        }

        public void setSharedSecrect(Int32 a_nStream, string a_strSharedSecret) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strSharedSecret != null);

            m_strSharedSecret[a_nStream] = a_strSharedSecret;
        }

        internal CInputBuffer[] inputBuffer {
            get {
                return m_InputBuffer;
            }
        }

        internal CFramer.TStatus[] stati {
            get {
                return m_Stati;
            }
        }

        internal CPingThread pingThread {
            get {
                return m_PingThread;
            }
        }

        /// <summary>
        /// Registers the stream locally without any handshake: it throws if the open bit is already
        /// set, registers the stream with the ack and QoS managers, then sets the open bit. The |=
        /// is a read-modify-write and is therefore done under a lock on m_Stati.
        /// </summary>
        internal void prepareOpenStream(Int32 a_nStream, bool a_bSendAck, Int32 a_nAckBufferSize, Int32 a_nPriority) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);

            if ((m_Stati[a_nStream] & CFramer.TStatus.open) == CFramer.TStatus.open) {
                throw new CStreamAlreadyOpenException(this);
            }
            m_AckManager.openStream(a_nStream);
            m_AckManager.setSendAck(a_nStream, a_bSendAck);
            m_AckManager.setAckBufferSize(a_nStream, a_nAckBufferSize);
            m_QoSManager.openStream(a_nStream, a_nPriority);

            lock (m_Stati) {
                m_Stati[a_nStream] |= CFramer.TStatus.open;
            }
        }

        /// <summary>
        /// Opens the stream identified by its number between 0 and MAX_STREAMS-1, e.g. MAX_STREAMS = 3.
        /// The method waits until the other side has acknowledged the open.
        /// </summary>
        /// <param name="a_nStream">Number of stream you want to open</param>
        /// <param name="a_bSendAck">Use acknowledgment of data frames for this stream</param>
        /// <param name="a_nAckBufferSize">How many bytes may contain the acknowledgment (see QoS)</param>
        public void openStream(Int32 a_nStream, bool a_bSendAck, Int32 a_nAckBufferSize, Int32 a_nPriority) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);

            prepareOpenStream(a_nStream, a_bSendAck, a_nAckBufferSize, a_nPriority);

            // The server side sends no Open frame; it only waits for the stream to reach openack.
            // With the default timeout that is up to 20000 ms, and it then throws without closing
            // anything.
            if (isServer) {
                DateTime before = DateTime.Now;
                while (m_Stati[a_nStream] != TStatus.openack) {
                    Thread.Sleep(20);

                    TimeSpan diff = DateTime.Now - before;
                    if (diff.TotalMilliseconds > 2 * timeout) {
                        throw new CConnectionLostException(this);
                    }
                }

                return;
            }

            // Clearing ack and data makes the Open frame carry only its control string, for
            // example "Open;1;True;4096;2", because bool.ToString yields "True" or "False".
            lock (this.m_WriteFormatter) {
                m_WriteFormatter.ack = new CAck[0];
                m_WriteFormatter.data = new CDataNodeCollection();

                m_WriteFormatter.streamType = "Open;" + a_nStream.ToString() + ";" + a_bSendAck.ToString() +
                ";" + a_nAckBufferSize.ToString() + ";" + a_nPriority.ToString();

                this.sendFrame();
                Trace.WriteLine("Open gesendet :" + a_nStream.ToString() + " IsServer:" + isServer.ToString());
            }

            DateTime startTime = DateTime.Now;
            // On the client side, a timeout closes the whole framer before throwing, unlike the
            // server branch.
            while (m_Stati[a_nStream] != TStatus.openack) {
                Thread.Sleep(20);
                if ((DateTime.Now - startTime).TotalMilliseconds > 2 * timeout) {
                    closeAll();
                    throw new CConnectionLostException(this);
                }
            }
        }

        internal void sendOpenAck(int a_nStream) {
            lock (this.m_WriteFormatter) {
                {
                    m_WriteFormatter.ack = new CAck[0];
                    m_WriteFormatter.data = new CDataNodeCollection();
                }
                // No separator between the word and the number, so stream 2 yields "OpenAck2".
                m_WriteFormatter.streamType = "OpenAck" + a_nStream.ToString();

                this.sendFrame();
                Trace.WriteLine("OpenAck gesendet :" + a_nStream.ToString() + " IsServer:" + isServer.ToString());
            }
        }

        /// <summary>
        /// Only forwards in routing mode; a standalone framer does nothing here.
        /// </summary>
        internal void openAckReceived(int a_nStream) {
            if (m_OtherRoutingFramer != null) {
                m_OtherRoutingFramer.sendOpenAck(a_nStream);
            }
        }

        /// <summary>
        /// Without routing, the Open is answered immediately. With a server on the other side, that
        /// framer's stream is prepared and the OpenAck is deferred to a timer thread. With a client
        /// on the other side, this stream is prepared and the other framer actively opens, blocking
        /// this call until it reaches openack.
        /// </summary>
        internal void openReceived(int a_nStream, bool a_bSendAck, int a_nAckBufferSize, int a_nPriority) {
            if (m_OtherRoutingFramer != null) {
                if (m_OtherRoutingFramer.isServer) {
                    m_bServerWaitingOpen[a_nStream] = true;
                    m_OtherRoutingFramer.prepareOpenStream(a_nStream, a_bSendAck, a_nAckBufferSize, a_nPriority);
                    object[] args = new object[2];
                    // The timer is created disabled, so it cannot fire before args holds both the
                    // timer and the stream number.
                    Timer t = new Timer(openAckWaiterThread, args, Timeout.Infinite, Timeout.Infinite);
                    args[0] = t;
                    args[1] = a_nStream;
                    t.Change(0, Timeout.Infinite); // Läuft mit anderem Thread weiter, wartet, bis die andere Seite das "open" empfangen hat, und sendet dann ein OpenAck
                } else {
                    prepareOpenStream(a_nStream, a_bSendAck, a_nAckBufferSize, a_nPriority);
                    m_OtherRoutingFramer.openStream(a_nStream, a_bSendAck, a_nAckBufferSize, a_nPriority);
                }
            } else {
                sendOpenAck(a_nStream);
            }
        }

        /// <summary>
        /// Runs once on a timer thread. It polls in 20 ms steps for up to twice the timeout until
        /// the other framer has received its Open, then clears that flag and sends the OpenAck
        /// there. On timeout it closes both framers. The timer disposes itself in every case.
        /// </summary>
        private void openAckWaiterThread(Object o) {
            object[] args = (object[]) o;
            int a_nStream = (int) args[1];
            Timer t = (Timer) args[0];
            try {
                DateTime startTime = DateTime.Now;
                while (!m_OtherRoutingFramer.m_bServerWaitingOpen[a_nStream]) {
                    Thread.Sleep(20);
                    if ((DateTime.Now - startTime).TotalMilliseconds > timeout * 2) {
                        m_OtherRoutingFramer.closeAll();
                        this.closeAll();
                        return;
                    }
                }
                m_OtherRoutingFramer.m_bServerWaitingOpen[a_nStream] = false;
                m_OtherRoutingFramer.sendOpenAck(a_nStream);
            } finally {
                t.Dispose();
            }
        }

        /// <summary>
        /// Drops unsent and unread data and unregisters the stream from both managers; m_Stati is
        /// not changed here.
        /// </summary>
        internal void afterCloseStream(int a_nStream) {
            m_WriteData[a_nStream].Clear();
            m_InputBuffer[a_nStream].clear();
            m_AckManager.closeStream(a_nStream);
            m_QoSManager.closeStream(a_nStream);
        }

        private void sendCloseAck(int a_nStream) {
            lock (this.m_WriteFormatter) {
                {
                    m_WriteFormatter.ack = new CAck[0];
                    m_WriteFormatter.data = new CDataNodeCollection();
                }
                m_WriteFormatter.streamType = "CloseAck" + a_nStream.ToString();
                this.sendFrame();
            }
        }

        /// <summary>
        /// Without routing, only a CloseAck is sent. With a server on the other side, that framer
        /// acknowledges and cleans up its stream directly. With a client on the other side, a full
        /// close is run there before this framer's stream is cleaned up.
        /// </summary>
        internal void closeReceived(int a_nStream) {
            if (m_OtherRoutingFramer != null) {
                if (m_OtherRoutingFramer.isServer) {
                    m_OtherRoutingFramer.sendCloseAck(a_nStream);
                    m_OtherRoutingFramer.afterCloseStream(a_nStream);
                } else {
                    m_OtherRoutingFramer.closeStream(a_nStream);
                    afterCloseStream(a_nStream);
                }
            } else {
                sendCloseAck(a_nStream);
            }
        }

        internal void closeAckReceived(int a_nStream) {
            if (m_OtherRoutingFramer != null) {
                m_OtherRoutingFramer.sendCloseAck(a_nStream);
            }
        }

        /// <summary>
        /// The server waits up to timeout for the closed state. The client first sends
        /// "Close&lt;n&gt;" (for example "Close0"), ignoring send errors, and then waits the same
        /// way. On timeout, CConnectionLostException is thrown and afterCloseStream is not reached.
        /// </summary>
        public void closeStream(Int32 a_nStream) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);

            if (isServer) {
                DateTime before = DateTime.Now;
                while (m_Stati[a_nStream] != TStatus.closed) {
                    Thread.Sleep(20);
                    TimeSpan diff = DateTime.Now - before;
                    if (diff.TotalMilliseconds > timeout) {
                        throw new CConnectionLostException(this);
                    }
                }
                afterCloseStream(a_nStream);
                return;
            }

            lock (this.m_WriteFormatter) {
                {
                    m_WriteFormatter.ack = new CAck[0];
                    m_WriteFormatter.data = new CDataNodeCollection();
                }
                m_WriteFormatter.streamType = "Close" + a_nStream.ToString();
                try {
                    this.sendFrame();
                } catch {
                    // do nothing when attempting to close stream and failing, cause other site is already closing connection.
                }
            }
            DateTime start = DateTime.Now;
            while (m_Stati[a_nStream] != TStatus.closed) {
                Thread.Sleep(20);
                TimeSpan diff = DateTime.Now - start;
                if (diff.TotalMilliseconds > timeout) {
                    throw new CConnectionLostException(this);
                }
            }
            afterCloseStream(a_nStream);
        }

        /// <summary>
        /// Runs closeAll on a new thread so that a thread which closeAll stops and joins, such as a
        /// router thread, can trigger it without waiting on itself.
        /// </summary>
        internal void closeAllAsync() {
            Thread t = new Thread(new ThreadStart(closeAll));
            t.Start();
        }

        public virtual void closeAll() {
            // Every thread is signalled to stop first and only then joined. The connection is
            // closed under the reader lock, and all per-stream state is replaced with fresh
            // collections and buffers. It shares lock(this) with keepAlivePing.
            lock (this) {
                m_AckManager.stopAckThread();
                m_QoSManager.stopQoSThread();
                m_PingThread.stopThread();
                m_ReadThread.stopThread();
                m_PingThread.waitForTerminate();
                m_ReadThread.waitForTerminate();
                m_ixririoConnectionSync.AcquireReaderLock(-1);
                try {
                    m_ixririoConnection.close();
                } finally {
                    m_ixririoConnectionSync.ReleaseReaderLock();
                }
                for (int i = 0; i < MAX_STREAMS; i++) {
                    m_Stati[i] = CFramer.TStatus.closed;
                    m_bServerWaitingOpen[i] = false;
                    this.m_WriteData[i] = new CDataNodeCollection();
                    this.m_InputBuffer[i] = new CInputBuffer(m_AckManager, i);
                    m_strSharedSecret[i] = "";
                    if (m_RouterThread[i] != null) {
                        m_RouterThread[i].stopThread();
                        m_RouterThread[i].waitForTerminate();
                        m_RouterThread[i] = null;
                    }
                }
            }
        }

        public virtual bool isConnected {
            get {
                m_ixririoConnectionSync.AcquireReaderLock(-1);
                try {
                    return m_ixririoConnection.isConnected;
                } finally {
                    m_ixririoConnectionSync.ReleaseReaderLock();
                }
            }
        }

        public bool isServer {
            get {
                m_ixririoConnectionSync.AcquireReaderLock(-1);
                try {
                    return m_ixririoConnection.isServer;
                } finally {
                    m_ixririoConnectionSync.ReleaseReaderLock();
                }
            }
        }

        public bool keepAlivePing {
            get {
                lock (this) {
                    return m_bKeepAlivePing;
                }
            }

            set {
                lock (this) {
                    if (value) {
                        // Pinging only starts while the read thread runs, but the flag is stored
                        // in every case.
                        if (m_ReadThread.isRunning && !m_PingThread.isRunning) {
                            m_PingThread.startThread();
                        }
                    } else {
                        if (m_PingThread.isRunning) {
                            m_PingThread.stopThread();
                            m_PingThread.waitForTerminate();
                        }
                    }
                    m_bKeepAlivePing = value;
                }
            }
        }

        /// <summary>
        /// You can call the write functions to write your values in the
        /// output buffer of a stream. All values written are packed into one frame
        /// when writeBuffer is called. Please use the read functions in the same order
        /// on the other side.
        /// </summary>
        /// <param name="a_nStream">Please determine the number of the stream
        /// through which the data is send from</param>
        /// <param name="a_nByte">The value you want to transmit</param>
        /// <param name="a_strDesc">This is the description of the value. It must not be
        /// null.</param>
        public void writeBYTEToOutputBuffer(Int32 a_nStream, byte a_nByte, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            lock (m_WriteData[a_nStream]) {
                CDataNode node = m_WriteFormatter.createNode();
                node.name = a_strDesc;
                node.objectByte = a_nByte;
                m_WriteData[a_nStream].Add(node);
            }
        }

        public void writeInt16ToOutputBuffer(int a_nStream, short a_nInt16, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            lock (m_WriteData[a_nStream]) {
                CDataNode node = m_WriteFormatter.createNode();
                node.name = a_strDesc;
                node.objectInt16 = a_nInt16;
                m_WriteData[a_nStream].Add(node);
            }
        }

        public void writeInt32ToOutputBuffer(Int32 a_nStream, Int32 a_nInt32, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            lock (m_WriteData[a_nStream]) {
                CDataNode node = m_WriteFormatter.createNode();
                node.name = a_strDesc;
                node.objectInt32 = a_nInt32;
                m_WriteData[a_nStream].Add(node);
            }
        }

        public void writeStringToOutputBuffer(Int32 a_nStream, string a_strString, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            lock (m_WriteData[a_nStream]) {
                CDataNode node = m_WriteFormatter.createNode();
                node.name = a_strDesc;
                node.objectString = a_strString;
                m_WriteData[a_nStream].Add(node);
            }
        }

        public void writeBYTEArrayToOutputBuffer(Int32 a_nStream, byte[] a_nBytes, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            // A null array is sent as an empty one, so the reader gets a zero-length array rather
            // than null. The three array writers below do the same.
            if (a_nBytes == null) {
                a_nBytes = new byte[0];
            }
            lock (m_WriteData[a_nStream]) {
                CDataNode node = m_WriteFormatter.createNode();
                node.name = a_strDesc;
                node.objectByteArray = a_nBytes;
                m_WriteData[a_nStream].Add(node);
            }
        }

        public void writeInt16ArrayToOutputBuffer(Int32 a_nStream, short[] a_nInt16s, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            if (a_nInt16s == null) {
                a_nInt16s = new short[0];
            }
            lock (m_WriteData[a_nStream]) {
                CDataNode node = m_WriteFormatter.createNode();
                node.name = a_strDesc;
                node.objectInt16Array = a_nInt16s;
                m_WriteData[a_nStream].Add(node);
            }
        }

        public void writeInt32ArrayToOutputBuffer(int a_nStream, int[] a_nInt32s, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            if (a_nInt32s == null) {
                a_nInt32s = new int[0];
            }
            lock (m_WriteData[a_nStream]) {
                CDataNode node = m_WriteFormatter.createNode();
                node.name = a_strDesc;
                node.objectInt32Array = a_nInt32s;
                m_WriteData[a_nStream].Add(node);
            }
        }

        public void writeStringArrayToOutputBuffer(int a_nStream, string[] a_strStrings, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            if (a_strStrings == null) {
                a_strStrings = new string[0];
            }
            lock (m_WriteData[a_nStream]) {
                CDataNode node = m_WriteFormatter.createNode();
                node.name = a_strDesc;
                node.objectStringArray = a_strStrings;
                m_WriteData[a_nStream].Add(node);
            }
        }

        public void clearWriteBuffer(int a_nStream) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);

            lock (m_WriteData[a_nStream]) {
                m_WriteData[a_nStream].Clear();
            }
        }

        /// <summary>
        /// Sends the output buffer of the stream as one frame together with the pending acknowledgments.
        /// If a shared secret is set for the stream, a check value is appended to the data.
        /// </summary>
        public void writeBuffer(Int32 a_nStream) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);

            writeBuffer(a_nStream, true);
        }

        /// <summary>
        /// Lock order is m_WriteData[n] first and then m_WriteFormatter. If the connection is down,
        /// it returns silently after sendPackage and the buffered values stay queued. The MD5 is
        /// computed over the serialized values plus the UTF-8 bytes of the secret, and the "MD5"
        /// node is appended after hashing, so it does not cover itself. If sendFrame throws,
        /// dataSended and Clear are skipped and the values remain.
        /// </summary>
        public void writeBuffer(Int32 a_nStream, bool a_bUseSharedSecret) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            lock (m_WriteData[a_nStream]) {
                if (m_Stati[a_nStream] == CFramer.TStatus.closed) {
                    throw new CStreamNotOpenException(this);
                }

                m_AckManager.sendPackage(a_nStream);
                if (!isConnected) {
                    return;
                }
                m_QoSManager.sendData(a_nStream, m_WriteData[a_nStream].getCompleteSize());

                lock (this.m_WriteFormatter) {
                    // Data frames are marked by the bare stream number, for example "1", which
                    // sets them apart from control frames such as "Close1".
                    m_WriteFormatter.streamType = a_nStream.ToString();

                    if (a_bUseSharedSecret && m_strSharedSecret[a_nStream] != "") {
                        CByteArray ba = m_WriteData[a_nStream].getByteArray();
                        ba.add(UTF8Encoding.UTF8.GetBytes(m_strSharedSecret[a_nStream]));
                        m_md5Hash.Initialize();
                        byte[] strSharedSecretHashed = m_md5Hash.ComputeHash(ba.getData());
                        CDataNode node = m_WriteFormatter.createNode();
                        node.name = "MD5";
                        m_md5Hash.Initialize();
                        node.objectByteArray = strSharedSecretHashed;
                        m_WriteData[a_nStream].Add(node);
                    }

                    m_WriteFormatter.data = m_WriteData[a_nStream];
                    m_WriteFormatter.ack = m_AckManager.sendAck();
                    this.sendFrame();
                }
                m_QoSManager.dataSended(a_nStream);

                m_WriteData[a_nStream].Clear();
            }
        }

        /// <summary>
        /// Ping-Methode, die vom Ping-Thread gestartet wird oder außerhalb aufgerufen werden kann.
        /// Ein Pingframe ist gegeben, wenn der Stream-Type auf "Ping" steht.
        /// </summary>
        /// <returns>false: Der Formatter konnte nicht rechtzeitig gesperrt werden, es wurde nichts gesendet.
        /// true: Die Abfrage wurde gesendet.</returns>
        public bool ping() {
            // Gives up after 500 ms if another frame is being sent. Unlike pong, an exception from
            // sendFrame propagates to the caller.
            if (!Monitor.TryEnter(m_WriteFormatter, 500)) {
                return false;
            }
            try {
                m_WriteFormatter.streamType = "Ping";
                m_WriteFormatter.data = new CDataNodeCollection();
                m_WriteFormatter.ack = m_AckManager.sendAck();

                this.sendFrame();
            } finally {
                Monitor.Exit(m_WriteFormatter);
            }
            return true;
        }

        public bool pong() {
            if (!Monitor.TryEnter(m_WriteFormatter, 500)) {
                return false;
            }
            try {
                m_WriteFormatter.streamType = "Pong";
                m_WriteFormatter.data = new CDataNodeCollection();
                m_WriteFormatter.ack = m_AckManager.sendAck();
                this.sendFrame();
            } catch {
                return false;
            } finally {
                Monitor.Exit(m_WriteFormatter);
            }
            return true;
        }

        /// <summary>
        /// Read one byte from the input buffer. The received name of the value is compared
        /// with the passed description.
        /// </summary>
        /// <param name="a_nStream">The number of the stream you want to read from</param>
        /// <param name="a_strDesc">The description of the value.</param>
        /// <returns>The value which was read in.</returns>
        public byte readBYTEFromInputBuffer(int a_nStream, string a_strDesc) {
            // readNode consumes the next node before its name is checked, so a mismatch still
            // removes the value. A received empty name matches any description. The other read
            // methods follow the same pattern.
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            CDataNode node = m_InputBuffer[a_nStream].readNode();
            if ((node.name != "") && (node.name != a_strDesc)) {
                throw new Exception("Empfangener Name " + node.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            }

            return node.objectByte;
        }

        public Int16 readInt16FromInputBuffer(int a_nStream, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            CDataNode node = m_InputBuffer[a_nStream].readNode();
            if ((node.name != "") && (node.name != a_strDesc)) {
                throw new Exception("Empfangener Name " + node.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            }

            return node.objectInt16;
        }

        public Int32 readInt32FromInputBuffer(Int32 a_nStream, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            CDataNode node = m_InputBuffer[a_nStream].readNode();
            if ((node.name != "") && (node.name != a_strDesc)) {
                throw new Exception("Empfangener Name " + node.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            }

            return node.objectInt32;
        }

        public string readStringFromInputBuffer(Int32 a_nStream, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            CDataNode node = m_InputBuffer[a_nStream].readNode();
            if ((node.name != "") && (node.name != a_strDesc)) {
                throw new Exception("Empfangener Name " + node.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            }

            return node.objectString;
        }

        public byte[] readBYTEArrayFromInputBuffer(Int32 a_nStream, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            CDataNode node = m_InputBuffer[a_nStream].readNode();
            if ((node.name != "") && (node.name != a_strDesc)) {
                throw new Exception("Empfangener Name " + node.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            }

            return node.objectByteArray;
        }

        public Int16[] readInt16ArrayFromInputBuffer(Int32 a_nStream, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            CDataNode node = m_InputBuffer[a_nStream].readNode();
            if ((node.name != "") && (node.name != a_strDesc)) {
                throw new Exception("Empfangener Name " + node.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            }

            return node.objectInt16Array;
        }

        public Int32[] readInt32ArrayFromInputBuffer(Int32 a_nStream, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            CDataNode node = m_InputBuffer[a_nStream].readNode();
            if ((node.name != "") && (node.name != a_strDesc)) {
                throw new Exception("Empfangener Name " + node.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            }

            return node.objectInt32Array;
        }

        public string[] readStringArrayFromInputBuffer(Int32 a_nStream, string a_strDesc) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);
            Contract.Requires(a_strDesc != null);

            CDataNode node = m_InputBuffer[a_nStream].readNode();
            if ((node.name != "") && (node.name != a_strDesc)) {
                throw new Exception("Empfangener Name " + node.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            }

            return node.objectStringArray;
        }

        public void dropCurrentBlockInInputBuffer(Int32 a_nStream) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);

            m_InputBuffer[a_nStream].dropCurrentBlock();
        }

        /// <summary>
        /// First waits up to a_nTimeout in 20 ms steps for openack, then passes the full a_nTimeout
        /// again to the buffer, so the total wait can reach about twice the value. The router's 20
        /// gives up to about 40 ms.
        /// </summary>
        public bool isDataAvailable(int a_nStream, int a_nTimeout) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);

            DateTime start = DateTime.Now;
            TimeSpan diff = TimeSpan.FromMilliseconds(0);
            while ((diff.TotalMilliseconds < a_nTimeout) && (m_Stati[a_nStream] != TStatus.openack)) {
                Thread.Sleep(20);
                diff = DateTime.Now - start;
            }
            return m_InputBuffer[a_nStream].isDataAvailable(a_nTimeout);
        }

        public Type getNextType(int a_nStream) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);

            // Only peeks, so the following typed read still returns this node.
            return m_InputBuffer[a_nStream].peekNode().objectType;
        }

        public int getObjectCountInFrame(int a_nStream) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);

            return m_InputBuffer[a_nStream].getObjectCountInFrame();
        }

        public string getNextName(int a_nStream) {
            Contract.Requires(a_nStream >= 0);
            Contract.Requires(a_nStream < MAX_STREAMS);

            return m_InputBuffer[a_nStream].peekNode().name;
        }

        /// <summary>
        /// Starts routing of data between to connections. The routing ends, when a stream is closed.
        /// </summary>
        /// <param name="a_Framer"></param>
        public void startRouting(IfSbc a_Framer) {
            // The cast requires a CFramer. Each new thread moves frames from the other framer into
            // this one, so only the other-to-this direction is started here.
            m_OtherRoutingFramer = (CFramer) a_Framer;
            for (int i = 0; i < MAX_STREAMS; i++) {
                m_RouterThread[i] = new CFrameRouterThread(m_OtherRoutingFramer, this, i);
                m_RouterThread[i].startThread();
            }
        }

        /// <summary>
        /// Assumes startRouting has run, since it dereferences m_OtherRoutingFramer and every
        /// router thread. The nested reader lock taken by isConnected is allowed because
        /// ReaderWriterLock permits recursive reader locks on the same thread.
        /// </summary>
        public bool stillRouting() {
            m_ixririoConnectionSync.AcquireReaderLock(-1);
            try {
                if (!this.isConnected) {
                    return false;
                }
                if (!m_OtherRoutingFramer.isConnected) {
                    return false;
                }
                for (int i = 0; i < MAX_STREAMS; i++) {
                    if (!m_RouterThread[i].isRunning) {
                        return false;
                    }
                }
                return true;
            } finally {
                m_ixririoConnectionSync.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Sends whatever streamType, data and ack m_WriteFormatter holds; every caller here holds
        /// the formatter lock around setting them and calling this.
        /// </summary>
        public abstract void sendFrame();

        public abstract bool readNextFrame();

        public abstract int getProtocolNumber();

        /// <summary>
        /// Only disposes the input buffers and is idempotent through the null check. Threads and
        /// the connection are left to closeAll.
        /// </summary>
        public void Dispose() {
            if (m_InputBuffer == null) {
                return;
            }
            foreach (CInputBuffer i in m_InputBuffer) {
                i.Dispose();
            }
            m_InputBuffer = null;
        }
    }
}
