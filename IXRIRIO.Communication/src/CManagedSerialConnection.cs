/*
 * Puts one concrete serial link behind a single connection object that also serves as that link's
 * serial protocol. Opening reads the prefix of the connection string (COM, USB, WINUSB, EMULATOR
 * or the fake header). If the static type mask enables that transport, it creates the matching
 * inner connection, passes itself as the protocol, and opens it. Send, receive, clear and timeout
 * calls are forwarded to the inner link and traced under tags that the static activate and
 * deactivate methods add and remove. Changing parity on an open link closes it and reopens it;
 * changing baud only raises an event. getPossibleConnections gathers sorted candidate names from
 * the detectors of the enabled transports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Communication
{
    public class CManagedSerialConnection : CSerialConnection, ISerialProtocol
    {
        #region Constants

        /// <summary>
        /// Trace tags: every tagged trace in this class passes one of these eight, and
        /// activateTracerLogging adds all eight to CTracer.activatedTags.
        /// </summary>
        public const string CLOSE_CONNECTION_TAG = "SCCC";
        public const string CONNECTION_TYPE_TAG = "SCCT";
        public const string MONITOR_TIMEOUT_TAG = "SCMT";
        public const string NOISE_DATA_TAG = "SCND";
        public const string OPEN_CONNECTION_TAG = "SCOC";
        public const string RECEIVE_DATA_TAG = "SCRD";
        public const string SEND_DATA_TAG = "SCSD";
        public const string SET_TIMEOUT_TAG = "SCST";

        #endregion

        #region Fields

        /// <summary>
        /// Inner link built by openConnectionInternal; it stays null until a successful prefix
        /// match and is not cleared by closing.
        /// </summary>
        private CSerialConnection m_currentSerialConnection;
        /// <summary>
        /// Only stored and announced through baudChanged; nothing in this class passes it on to an
        /// already open inner link.
        /// </summary>
        private int m_baudRate = 9600;
        private ParityType m_parity;

        #endregion

        #region Events

        public event EventHandler baudChanged;

        #endregion

        #region Enumerations

        /// <summary>
        /// Bit flags, so several transports can be enabled at once: USB is FtdiUSB|WinUSB (0x6) and
        /// All is 0x1|0x6|0x8 = 0xF.
        /// </summary>
        [Flags]
        public enum SerialConnectionTypes
        {
            None = 0x0,
            RS232 = 0x1,
            FtdiUSB = 0x2,
            WinUSB = 0x4,
            USB = FtdiUSB | WinUSB,
            Emulator = 0x8,
            All = RS232 | USB | Emulator
        }

        #endregion

        #region Constructors

        /// <summary>
        /// A constructor initializer cannot pass this, so the base gets null and the instance then
        /// registers itself as the protocol; each inner link is also handed this object.
        /// </summary>
        public CManagedSerialConnection() : base(null, true)
        {
            m_SerialProtocol = this;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Fixed at NONE, with no setter.
        /// </summary>
        public FlowControl flowControl
        {
            get
            {
                return FlowControl.NONE;
            }
        }        

        public ParityType parity
        {
            get
            {
                return m_parity;
            }
            set
            {
                // An equal value returns early, so an open link is not closed and reopened for
                // nothing.
                if (m_parity == value)
                {
                    return;
                }

                // When open, the new value is assigned between the internal close and open, and
                // the reopen builds a fresh inner link with this object as its protocol; when
                // closed, the value is only stored for the next open.
                if (isOpen)
                {
                    closeConnectionInternal();

                    m_parity = value;

                    openConnectionInternal();
                }
                else
                {
                    m_parity = value;
                }
            }
        }

        /// <summary>
        /// Milliseconds to sleep after the inner link opens, default 20; zero or a negative value
        /// skips the pause.
        /// </summary>
        public int openWaitTime { get; set; } = 20;

        public int baud
        {
            get
            {
                return m_baudRate;
            }
            set
            {
                // An unchanged value returns before the event, so baudChanged fires only on a real
                // change.
                if (m_baudRate == value)
                {
                    return;
                }

                m_baudRate = value;

                baudChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Name whose prefix picks the transport at open time: "COM3" selects RS232 when that bit
        /// is enabled. It must be set before opening, because StartsWith on null throws, and the
        /// exception is then traced and rethrown.
        /// </summary>
        public string connection { get; set; }

        /// <summary>
        /// Static, so it is shared by every instance. The default leaves Emulator out, so EMULATOR
        /// names are refused at open and emulator ports are not listed until that flag is added.
        /// </summary>
        public static SerialConnectionTypes enabledSerialConnectionTypes { get; set; } = SerialConnectionTypes.RS232 | SerialConnectionTypes.FtdiUSB | SerialConnectionTypes.WinUSB;

        public CBaseLanguageResourceManager rm { get; } = CCommunicationResources.SSP_LANGUAGE_MANAGER;

        #endregion

        #region Methods

        /// <summary>
        /// Sends protocol log lines to the tracer with their priority; the attribute keeps the
        /// debugger from stepping into it.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public void addLogLine(
            string a_message,
            int a_priority)
        {
            CTracer.traceInfo(
                "CManagedSerialConnection.addLogLine",
                a_message,
                a_priority);
        }

        public override bool clearCommunication()
        {
            try
            {
                // Without an inner link this gives false instead of throwing.
                return m_currentSerialConnection?.clearCommunication() ?? false;
            }
            catch (Exception ex)
            {
                // Exceptions are traced and rethrown unchanged, here and in the other forwarding
                // methods.
                CTracer.traceException(
                    "CManagedSerialConnection.clearCommunication",
                    ex);

                throw;
            }
        }

        protected override void closeConnectionInternal()
        {
            // Locks on the instance, the same lock openConnectionInternal takes, so an open and a
            // close of one object cannot interleave.
            lock (this)
            {
                CTracer.traceMethodBegin("CManagedSerialConnection.closeConnectionInternal");

                try
                {
                    // Closing a connection that is not open is an error, not a no-op.
                    if (!isOpen)
                    {
                        throw new Exception(rm.getString("strNotConnectedToDeviceException"));
                    }

                    m_currentSerialConnection.closeConnection();
                }
                catch (Exception ex)
                {
                    CTracer.traceException(
                        "CManagedSerialConnection.closeConnectionInternal",
                        ex);

                    throw;
                }
                finally
                {
                    // The end marker and the close tag are traced whether the close succeeded or
                    // threw.
                    CTracer.traceMethodEnd("CManagedSerialConnection.closeConnectionInternal");
                    CTracer.traceTag(
                        "CManagedSerialConnection.closeConnectionInternal",
                        CLOSE_CONNECTION_TAG);
                }
            }
        }

        public void onMonitorTimeout()
        {
            CTracer.traceTag(
                "CManagedSerialConnection.onMonitorTimeout",
                MONITOR_TIMEOUT_TAG);
        }

        /// <summary>
        /// Traced under the monitor timeout tag; a_strError itself is not written to the trace.
        /// </summary>
        public void onMonitorError(string a_strError)
        {
            CTracer.traceTag(
                "CManagedSerialConnection.onMonitorError",
                MONITOR_TIMEOUT_TAG);
        }

        public void onNoiseData(byte[] a_dataBytes)
        {
            // Bytes are traced as dash-separated hex pairs: {0x1A, 0xFF} becomes "1A-FF".
            CTracer.traceTag(
                "CManagedSerialConnection.onNoiseData",
                NOISE_DATA_TAG,
                BitConverter.ToString(a_dataBytes));
        }

        protected override void openConnectionInternal()
        {
            lock (this)
            {
                CTracer.traceMethodBegin(
                    "CManagedSerialConnection.openConnectionInternal",
                    connection);

                try
                {
                    if (isOpen)
                    {
                        // A second open on an already open connection is refused.
                        throw new Exception(rm.getString("strAlreadyConnectedToDeviceException"));
                    }

                    // Reset first, so an unknown prefix or a masked-out type leaves null and
                    // reaches the check below instead of reusing the previous link.
                    m_currentSerialConnection = null;

                    // The prefix tests are case-sensitive, so "com3" matches no branch and ends in
                    // the not-connected exception.
                    if (connection.StartsWith("COM"))
                    {
                        if ((enabledSerialConnectionTypes & SerialConnectionTypes.RS232) == SerialConnectionTypes.RS232)
                        {
                            m_currentSerialConnection = new CRS232SerialConnection(this);

                            CTracer.traceTag(
                                "CManagedSerialConnection.openConnectionInternal",
                                CONNECTION_TYPE_TAG,
                                SerialConnectionTypes.RS232);
                        }
                    }
                    else if (connection.StartsWith("USB"))
                    {
                        // USB names are gated only by the FtdiUSB bit and WINUSB names only by the
                        // WinUSB bit; "WINUSB1" does not start with "USB", so the order of these
                        // branches does not matter.
                        if ((enabledSerialConnectionTypes & SerialConnectionTypes.FtdiUSB) == SerialConnectionTypes.FtdiUSB)
                        {
                            m_currentSerialConnection = new CUSBSerialConnection(this);

                            CTracer.traceTag(
                                "CManagedSerialConnection.openConnectionInternal",
                                CONNECTION_TYPE_TAG,
                                SerialConnectionTypes.FtdiUSB);
                        }
                    }
                    else if (connection.StartsWith("WINUSB"))
                    {
                        if ((enabledSerialConnectionTypes & SerialConnectionTypes.WinUSB) == SerialConnectionTypes.WinUSB)
                        {
                            m_currentSerialConnection = new CWinUSBSerialConnection(this);

                            CTracer.traceTag(
                                "CManagedSerialConnection.openConnectionInternal",
                                CONNECTION_TYPE_TAG,
                                SerialConnectionTypes.WinUSB);
                        }
                    }
                    else if (connection.StartsWith("EMULATOR"))
                    {
                        if ((enabledSerialConnectionTypes & SerialConnectionTypes.Emulator) == SerialConnectionTypes.Emulator)
                        {
                            m_currentSerialConnection = new CEmulatorSerialConnection(this);

                            CTracer.traceTag(
                                "CManagedSerialConnection.openConnectionInternal",
                                CONNECTION_TYPE_TAG,
                                SerialConnectionTypes.Emulator);
                        }
                    }
                    else if (connection.StartsWith(CFakeSerialConnection.CONNECTION_HEADER))
                    {
                        // The fake link is created regardless of the mask, because no flag exists
                        // for it.
                        m_currentSerialConnection = new CFakeSerialConnection(this);

                        CTracer.traceTag(
                            "CManagedSerialConnection.openConnectionInternal",
                            CONNECTION_TYPE_TAG,
                            "FakeSerialConnection");
                    }

                    // Null here means the prefix was unknown or its type was disabled; both cases
                    // report the same not-connected message.
                    if (m_currentSerialConnection == null)
                    {
                        throw new Exception(rm.getString("strNotConnectedToDeviceException"));
                    }

                    m_currentSerialConnection.openConnection();

                    // Gives the newly opened device time to settle before the caller sends
                    // anything.
                    if (openWaitTime > 0)
                    {
                        Thread.Sleep(openWaitTime);
                    }
                }
                catch (Exception ex)
                {
                    CTracer.traceException(
                        "CManagedSerialConnection.openConnectionInternal",
                        ex);

                    throw;
                }
                finally
                {
                    CTracer.traceMethodEnd("CManagedSerialConnection.openConnectionInternal");
                    CTracer.traceTag(
                        "CManagedSerialConnection.openConnectionInternal",
                        OPEN_CONNECTION_TAG,
                        connection);
                }
            }
        }

        public override bool receiveData(byte[] a_buffer, uint a_bytesCount)
        {
            var wResult = false;

            try
            {
                // Without an inner link the call returns false and traces nothing.
                if (m_currentSerialConnection != null)
                {
                    wResult = m_currentSerialConnection.receiveData(a_buffer, a_bytesCount);

                    // Traces the whole buffer, not only a_bytesCount bytes, together with the
                    // result.
                    CTracer.traceTag(
                        "CManagedSerialConnection.receiveData",
                        RECEIVE_DATA_TAG,
                        BitConverter.ToString(a_buffer),
                        wResult);
                }

                return wResult;
            }
            catch (Exception ex)
            {
                CTracer.traceException(
                    "CManagedSerialConnection.receiveData",
                    ex);

                throw;
            }
        }

        public override bool sendData(byte[] a_dataBytes)
        {
            var wResult = false;

            try
            {
                if (m_currentSerialConnection != null)
                {
                    wResult = m_currentSerialConnection.sendData(a_dataBytes);

                    CTracer.traceTag(
                        "CManagedSerialConnection.sendData",
                        SEND_DATA_TAG,
                        BitConverter.ToString(a_dataBytes),
                        wResult);
                }

                return wResult;
            }
            catch (Exception ex)
            {
                CTracer.traceException(
                    "CManagedSerialConnection.sendData",
                    ex);

                throw;
            }
        }

        public override void setTimeout(int a_timeout)
        {
            try
            {
                // The tag is traced even when there is no inner link and nothing was set.
                m_currentSerialConnection?.setTimeout(a_timeout);

                CTracer.traceTag(
                    "CManagedSerialConnection.setTimeout",
                    SET_TIMEOUT_TAG,
                    a_timeout);
            }
            catch (Exception ex)
            {
                CTracer.traceException(
                    "CManagedSerialConnection.setTimeout",
                    ex);

                throw;
            }
        }

        /// <summary>
        /// Adds every tag this class traces under; deactivateTracerLogging removes the same eight.
        /// </summary>
        public static void activateTracerLogging()
        {
            CTracer.activatedTags.Add(CLOSE_CONNECTION_TAG);
            CTracer.activatedTags.Add(CONNECTION_TYPE_TAG);
            CTracer.activatedTags.Add(MONITOR_TIMEOUT_TAG);
            CTracer.activatedTags.Add(NOISE_DATA_TAG);
            CTracer.activatedTags.Add(OPEN_CONNECTION_TAG);
            CTracer.activatedTags.Add(RECEIVE_DATA_TAG);
            CTracer.activatedTags.Add(SEND_DATA_TAG);
            CTracer.activatedTags.Add(SET_TIMEOUT_TAG);
        }

        public static void deactivateTracerLogging()
        {
            CTracer.activatedTags.Remove(CLOSE_CONNECTION_TAG);
            CTracer.activatedTags.Remove(CONNECTION_TYPE_TAG);
            CTracer.activatedTags.Remove(MONITOR_TIMEOUT_TAG);
            CTracer.activatedTags.Remove(NOISE_DATA_TAG);
            CTracer.activatedTags.Remove(OPEN_CONNECTION_TAG);
            CTracer.activatedTags.Remove(RECEIVE_DATA_TAG);
            CTracer.activatedTags.Remove(SEND_DATA_TAG);
            CTracer.activatedTags.Remove(SET_TIMEOUT_TAG);
        }

        /// <summary>
        /// Asks each enabled transport for its detected ports and keeps only their connection
        /// strings. It adds the configured name if detection missed it, then returns the list
        /// sorted.
        /// </summary>
        public IList<string> getPossibleConnections()
        {
            CTracer.traceMethodBegin("CManagedSerialConnection.getPossibleConnections");

            List<string> wResult = new List<string>();

            try
            {
                if ((enabledSerialConnectionTypes & SerialConnectionTypes.RS232) == SerialConnectionTypes.RS232)
                {
                    wResult.AddRange(CRS232SerialConnection.detectCOMPorts().Select(ci => ci.connectionString));
                }

                if ((enabledSerialConnectionTypes & SerialConnectionTypes.FtdiUSB) == SerialConnectionTypes.FtdiUSB)
                {
                    wResult.AddRange(CUSBSerialConnection.detectUSBPorts().Select(ci => ci.connectionString));
                }

                if ((enabledSerialConnectionTypes & SerialConnectionTypes.WinUSB) == SerialConnectionTypes.WinUSB)
                {
                    wResult.AddRange(CWinUSBSerialConnection.detectWinUSBPorts().Select(ci => ci.connectionString));
                }

                if ((enabledSerialConnectionTypes & SerialConnectionTypes.Emulator) == SerialConnectionTypes.Emulator)
                {
                    wResult.AddRange(CEmulatorSerialConnection.detectEmulatorPorts().Select(ci => ci.connectionString));
                }

                // Keeps the current selection in the list even when detection did not find it,
                // without adding a duplicate.
                if (!String.IsNullOrEmpty(connection)  &&
                    !wResult.Contains(connection))
                {
                    wResult.Add(connection);
                }
            }
            catch (Exception ex)
            {
                CTracer.traceException(
                    "CManagedSerialConnection.getPossibleConnections",
                    ex);

                // Any detection failure discards the partial results and falls back to 48 guessed
                // names: COM0–COM15, USB0–USB15 and WINUSB0–WINUSB15. The fallback ignores the
                // mask, has no emulator names, and leaves out the configured name.
                wResult.Clear();

                for (int wi = 0; wi < 16; wi++)
                {
                    wResult.Add("COM" + wi);
                    wResult.Add("USB" + wi);
                    wResult.Add("WINUSB" + wi);
                }
            }
            finally
            {
                CTracer.traceMethodEnd("CManagedSerialConnection.getPossibleConnections");
            }

            // Sorting runs after the fallback too and uses default string ordering, so "COM10"
            // comes before "COM2".
            wResult.Sort();

            return wResult;
        }        

        #endregion
    }
}
