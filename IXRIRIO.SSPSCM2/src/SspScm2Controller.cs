/*
 * Adapts a CSSP protocol object to the ISCM interface. It keeps the communication settings, opens
 * and closes the connection, and hands read, write and cyclic-read requests to three worker
 * threads that the constructor creates and starts. After each request is queued,
 * selectRunningThreadAsync schedules selectRunningThread on the thread pool. That method calls
 * allowRunning(false) on all three workers and then allowRunning(true) on one worker that has
 * work, preferring write, then read, then cyclic. preCommandAction does the first-command setup
 * after connectToDevice and raises the baud rate, while checkBaudrateFallback returns to the
 * default baud after a period with no answer. A lock on this guards the worker references, which
 * Dispose sets to null one by one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SSP;

// This module implements the SCM API on top of the SSP protocol. In addition
// to the basic task it implements threading:
//  1) A worker thread for stand alone reads
//  2) A worker thread for stand alone writes
//  3) A worker thread for cyclic parameter reads

namespace IXRIRIO.SSPSCM2
{
    /// <summary>
    /// Owns one CSSP instance (m_ssp) that all calls share. Dispose stops and waits for the three
    /// workers started in the constructor, and it stops the SSP monitor.
    /// </summary>
    public class SspScm2Controller : ISCM, IDisposable
    {
        /// <summary>
        /// Set by connectToDevice and cleared by preCommandAction only when the first-command setup
        /// succeeds. Any early return or exception leaves it true, so the setup runs again on the
        /// next call.
        /// </summary>
        private bool m_bFirstCommand;
        /// <summary>
        /// True from connectToDevice until disconnectFromDevice. preCommandAction returns
        /// NOT_CONNECTED and isDeviceConnectedInternal returns false while it is false.
        /// </summary>
        private bool m_bConnected;
        private bool m_bDisableSerialNumberLock;
        /// <summary>
        /// When true, preCommandAction skips reading the $$DEVICE_COMM_* parameters.
        /// connectToDevice also sets m_nMaxBaud to -1, so the baud raise never fires.
        /// </summary>
        private bool m_bDisableAutoCommunicationParameterDetection;
        /// <summary>
        /// Set when connectToDevice has to drop m_ssp.baud from a non-default value.
        /// checkBaudrateFallback then waits out the fallback window once and clears it.
        /// </summary>
        private bool m_bConnectChangedBaud;
        /// <summary>
        /// Added to the command distance that the device reports, after that value has been
        /// range-checked.
        /// </summary>
        private int m_nAdditionalCommandDelay;

        /// <summary>
        /// checkBaudrateFallback uses DIST plus or minus WINDOW as a band of 4 s to 6 s of silence
        /// since the last answer. Inside that band it waits until 6 s have passed before switching
        /// back to the default baud.
        /// </summary>
        private readonly TimeSpan BAUD_RATE_CHANGE_DIST = new TimeSpan(0, 0, 5);
        private readonly TimeSpan BAUD_RATE_CHANGE_WINDOW = new TimeSpan(0, 0, 1);
        /// <summary>
        /// An answer received within the last 2 s counts as proof of connection without sending a
        /// probe.
        /// </summary>
        private readonly TimeSpan IS_CONNECTED_DIST = new TimeSpan(0, 0, 2);

        private CSSP m_ssp = new CSSP();
        /// <summary>
        /// -1 is the default. The value -2 makes preCommandAction skip the whole first-command
        /// setup.
        /// </summary>
        private int m_nSerialNumber = -1;
        private TSSP_VERSION m_sspVersion = TSSP_VERSION.SSP50;
        private string m_strDatabaseFileName = "";

        /// <summary>
        /// Target baud rate for the raise in preCommandAction. It starts equal to the default of
        /// 9600, so nothing is raised until the device reports $$DEVICE_COMM_MAXBAUD.
        /// </summary>
        private int m_nMaxBaud = 9600;
        /// <summary>
        /// Baud rate set on every connect and on fallback; the "baud" parameter sets it.
        /// </summary>
        private int m_nDefaultBaud = 9600;

        /// <summary>
        /// Upper cap for the baud rate that the device reports; the "maxbaudrate" parameter sets it
        /// to 9600 or more.
        /// </summary>
        private int m_nMaxAllowedBaudRate = 115200;

        private CSSPWriteThread m_writeThread;
        private CSSPReadThread m_readThread;
        private CSSPCyclicThread m_cycleThread;

        /// <summary>
        /// Each worker gets this controller and is started at once. Until connectToDevice and a
        /// thread selection enable one of them, none is given allowRunning(true).
        /// </summary>
        public SspScm2Controller()
        {
            Trace.WriteLine("CSSPSCM2::CSSPSCM2()");

            m_cycleThread = new CSSPCyclicThread(this);
            m_readThread = new CSSPReadThread(this);
            m_writeThread = new CSSPWriteThread(this);

            m_readThread.startThread();
            m_writeThread.startThread();
            m_cycleThread.startThread();
        }

        /// <summary>
        /// Has the same effect as setting "ssp-monitor" to true.
        /// </summary>
        public void startSSPMonitor()
        {
            m_ssp.startMonitor();
        }

        /// <summary>
        /// Gives other classes in the assembly direct access to the shared CSSP instance.
        /// </summary>
        internal CSSP SspCore
        {
            get { return m_ssp; }
        }

        /// <summary>
        /// Returns NO_ERROR or the first failing parameter's error. It can throw
        /// ArgumentOutOfRangeException for device values out of range, and Int32.Parse throws
        /// FormatException on non-numeric data. On the first command after connect, SSP5x reads
        /// busy retries, busy wait, command distance and max baud; SSP41a probes the device and
        /// fixes the serial number. On every call it raises the baud rate when the target is higher
        /// than the current one.
        /// </summary>
        internal TParameterErrorInfo preCommandAction()
        {
            if (!m_bConnected)
            {
                return TParameterErrorInfo.NOT_CONNECTED;
            }

            // Reopens the port when the connection is logically up but m_ssp reports it closed.
            if (m_bConnected && !m_ssp.isOpen)
            {
                m_ssp.openConnection();
            }

            // Runs before any command, so a device that has already fallen back to the default
            // baud is addressed at the matching rate.
            checkBaudrateFallback();

            // A configured serial number of -2 skips this block for good, because m_bFirstCommand
            // is then never cleared.
            if (m_bFirstCommand && m_nSerialNumber != -2)
            {
                // Seeds the command address with the configured serial number before the first
                // read.
                m_ssp.serialNumber = m_nSerialNumber;

                // SSP50 and SSP51 go through parameter detection. SSP41a takes the else-if branch
                // below, which probes the connection instead.
                if (m_sspVersion != TSSP_VERSION.SSP41a)
                {
                    // With detection disabled, SSP5x goes straight to clearing m_bFirstCommand and
                    // keeps m_nMaxBaud at -1.
                    if (!m_bDisableAutoCommunicationParameterDetection)
                    {
                        CReadWriteParameter busyRetryParam = new CReadWriteParameter
                            {id = "$$DEVICE_COMM_BUSYRETRY"};
                        m_ssp.readParametersFromDevice(new[] {busyRetryParam}, false);
                        if (busyRetryParam.error.hasError)
                        {
                            return busyRetryParam.error;
                        }

                        // The accepted range is 0 to 10 retries; values outside it throw.
                        m_ssp.maxBusyRetries = Int32.Parse(busyRetryParam.data);
                        if (m_ssp.maxBusyRetries > 10)
                        {
                            throw new ArgumentOutOfRangeException("maxBusyRetries", "Value to large");
                        }

                        if (m_ssp.maxBusyRetries < 0)
                        {
                            throw new ArgumentOutOfRangeException("maxBusyRetries", "Value to small");
                        }

                        // Adopts the serial number from the answer just received for the reads
                        // that follow.
                        m_ssp.serialNumber = m_ssp.lastAnswerSerialNumber;

                        CReadWriteParameter busyWaitParam = new CReadWriteParameter
                            {id = "$$DEVICE_COMM_BUSYWAIT"};
                        m_ssp.readParametersFromDevice(new[] {busyWaitParam}, false);
                        if (busyWaitParam.error.hasError)
                        {
                            return busyWaitParam.error;
                        }

                        // The accepted range is 1 to 1200; values outside it throw.
                        m_ssp.busyWait = Int32.Parse(busyWaitParam.data);

                        if (m_ssp.busyWait > 1200)
                        {
                            throw new ArgumentOutOfRangeException("busyWait", "Value to large");
                        }

                        if (m_ssp.busyWait < 1)
                        {
                            throw new ArgumentOutOfRangeException("busyWait", "Value to small");
                        }

                        CReadWriteParameter commandDistParam = new CReadWriteParameter
                            {id = "$$DEVICE_COMM_COMMANDDIST"};
                        m_ssp.readParametersFromDevice(new[] {commandDistParam}, false);
                        if (commandDistParam.error.hasError)
                        {
                            return commandDistParam.error;
                        }

                        // The range check of 0 to 50 applies before the additional delay is added,
                        // so the sum can exceed 50. For example, 40 from the device plus an
                        // additional delay of 20 gives 60. The delay is enabled only when the sum
                        // is above 0.
                        m_ssp.manualCommandDelay = Int32.Parse(commandDistParam.data);

                        if (m_ssp.manualCommandDelay > 50)
                        {
                            throw new ArgumentOutOfRangeException("manualCommandDelay", "Value to large");
                        }

                        if (m_ssp.manualCommandDelay < 0)
                        {
                            throw new ArgumentOutOfRangeException("manualCommandDelay", "Value to small");
                        }

                        m_ssp.manualCommandDelay += m_nAdditionalCommandDelay;
                        m_ssp.enableManualCommandDelay = (m_ssp.manualCommandDelay > 0);

                        CReadWriteParameter maxBaudParam = new CReadWriteParameter
                            {id = "$$DEVICE_COMM_MAXBAUD"};
                        m_ssp.readParametersFromDevice(new[] {maxBaudParam}, false);
                        if (maxBaudParam.error.hasError)
                        {
                            return maxBaudParam.error;
                        }

                        // Must be between 1200 and 115200, then is capped by
                        // m_nMaxAllowedBaudRate. For example, a device value of 115200 with
                        // maxbaudrate 57600 gives 57600.
                        m_nMaxBaud = Int32.Parse(maxBaudParam.data);

                        if (m_nMaxBaud > 115200)
                        {
                            throw new ArgumentOutOfRangeException("Max. Baudrate", "Value to large");
                        }

                        if (m_nMaxBaud < 1200)
                        {
                            throw new ArgumentOutOfRangeException("Max. Baudrate", "Value to small");
                        }

                        m_nMaxBaud = Math.Min(m_nMaxBaud, m_nMaxAllowedBaudRate);
                    }
                }
                else if (isDeviceConnectedInternal(false))
                {
                    // This is the SSP41a path. It is reached only when the probe without a
                    // safe-point wait did not time out, or when an answer arrived within the last
                    // 2 s.
                    if (!m_bDisableSerialNumberLock)
                    {
                        // If no serial number has come back in an answer (-1), $$SERIAL_NUMBER is
                        // read explicitly. Otherwise the last answer's number is reused.
                        if (m_ssp.lastAnswerSerialNumber == -1)
                        {
                            CReadWriteParameter serialNumberParam = new CReadWriteParameter
                                {id = "$$SERIAL_NUMBER"};
                            m_ssp.readParametersFromDevice(new[] {serialNumberParam}, false);
                            if (serialNumberParam.error.hasError)
                            {
                                return serialNumberParam.error;
                            }

                            m_ssp.serialNumber = Int32.Parse(serialNumberParam.data);
                        }
                        else
                        {
                            m_ssp.serialNumber = m_ssp.lastAnswerSerialNumber;
                        }
                    }
                }
                else
                {
                    // The SSP41a device did not answer. m_bFirstCommand stays true, so the next
                    // command retries the setup.
                    return TParameterErrorInfo.TIMEOUT;
                }

                // Reached only after every step of the setup succeeded.
                m_bFirstCommand = false;
            }

            // Checked on every call, so after a fallback to the default baud the next command
            // raises the rate again. For example, with a default of 9600 and a target of 57600, it
            // writes $$DEVICE_CHANGE_BAUD=57600, switches m_ssp.baud and pauses. A target of -1
            // (detection disabled) never exceeds the current baud.
            if (m_sspVersion != TSSP_VERSION.SSP41a && m_nMaxBaud > m_ssp.baud)
            {
                CReadWriteParameter par = new CReadWriteParameter
                    {id = "$$DEVICE_CHANGE_BAUD", data = m_nMaxBaud.ToString()};
                m_ssp.writeParametersToDevice(new[] {par}, null);
                if (par.error.hasError)
                {
                    return par.error;
                }

                // The local baud rate changes only after the device accepted the change request.
                // On error the old rate stays and the error is returned.
                m_ssp.baud = m_nMaxBaud;
                // Waits 100 ms after the switch before the caller's command goes out.
                Thread.Sleep(100);
            }

            return TParameterErrorInfo.NO_ERROR;
        }

        /// <summary>
        /// Not used for SSP41a. When running above the default baud: under 4 s of silence nothing
        /// happens, between 4 s and 6 s it polls every 100 ms until 6 s have passed, and past 6 s
        /// it switches at once. For example, with the last answer 4.5 s ago it waits about 1.5 s
        /// and then sets 9600.
        /// </summary>
        internal void checkBaudrateFallback()
        {
            if (m_sspVersion == TSSP_VERSION.SSP41a)
            {
                return;
            }

            TimeSpan dist = DateTime.Now - m_ssp.lastAswerReceived;

            if (m_ssp.baud > m_nDefaultBaud)
            {
                if (dist > BAUD_RATE_CHANGE_DIST - BAUD_RATE_CHANGE_WINDOW)
                {
                    while (dist < BAUD_RATE_CHANGE_DIST + BAUD_RATE_CHANGE_WINDOW)
                    {
                        Thread.Sleep(100);
                        dist = DateTime.Now - m_ssp.lastAswerReceived;
                    }

                    m_ssp.baud = m_nDefaultBaud;
                }
            }
            else if (m_bConnectChangedBaud)
            {
                // After a connect that lowered the baud, it waits once until 6 s have passed since
                // the last answer. For example, 2 s of silence gives a 4 s sleep.
                if (dist < BAUD_RATE_CHANGE_DIST + BAUD_RATE_CHANGE_WINDOW)
                {
                    Thread.Sleep(BAUD_RATE_CHANGE_DIST + BAUD_RATE_CHANGE_WINDOW - dist);
                }

                m_bConnectChangedBaud = false;
            }
        }

        /// <summary>
        /// A fixed display name.
        /// </summary>
        public string moduleName
        {
            get { return "SSPSCM2 for SSP4 and SSP5"; }
        }

        /// <summary>
        /// Two null or empty names count as equal. Otherwise the names are compared without
        /// directory and extension, ignoring case, so "C:\db\Dev.xml" matches "dev.XML".
        /// </summary>
        private bool compareFileNames(string a_strName1, string a_strName2)
        {
            if (String.IsNullOrEmpty(a_strName1))
            {
                return String.IsNullOrEmpty(a_strName2);
            }

            if (String.IsNullOrEmpty(a_strName2))
            {
                return false;
            }

            return Path.GetFileNameWithoutExtension(a_strName1).ToLowerInvariant() ==
                   Path.GetFileNameWithoutExtension(a_strName2).ToLowerInvariant();
        }

        /// <summary>
        /// Loads the database only when its name differs from the one m_ssp holds, and requires a
        /// .xml extension; otherwise it throws ArgumentException. It then resets the first-command
        /// state and the baud rate, opens the port and reschedules thread selection, so queued work
        /// can resume.
        /// </summary>
        public void connectToDevice()
        {
            Trace.WriteLine("CSSPSCM2::connectToDevice()");

            if (!compareFileNames(m_ssp.databaseFileName, m_strDatabaseFileName))
            {
                if (Path.GetExtension(m_strDatabaseFileName).ToLowerInvariant() == ".xml")
                {
                    string strFile = m_strDatabaseFileName;
                    m_ssp.loadDatabase(strFile);
                }
                else
                {
                    throw new ArgumentException("Illegal file format for a SSP database file.");
                }
            }

            m_bFirstCommand = true;
            m_ssp.serialNumber = m_nSerialNumber;
            // The |= keeps a flag that is still pending from an earlier connect.
            m_bConnectChangedBaud |= (m_ssp.baud != m_nDefaultBaud);
            m_ssp.baud = m_nDefaultBaud;

            if (m_bDisableAutoCommunicationParameterDetection)
            {
                // -1 is below any baud rate, so preCommandAction never sends a baud change.
                m_nMaxBaud = -1;
            }

            // Disabling the workers and opening the port happen under the same lock that
            // selectRunningThread takes before it enables a worker.
            lock (this)
            {
                stopAllThreads();

                m_ssp.openConnection();
                m_bConnected = true;
            }

            selectRunningThreadAsync();
        }

        /// <summary>
        /// Does nothing when not connected. It does not reschedule selection, so queued work waits
        /// until a later selectRunningThread call.
        /// </summary>
        public void disconnectFromDevice()
        {
            Trace.WriteLine("CSSPSCM2::disconnectFromDevice()");
            if (m_bConnected)
            {
                lock (this)
                {
                    stopAllThreads();
                    m_ssp.closeConnection();
                    m_bConnected = false;
                }
            }

        }

        /// <summary>
        /// Pass-through to the CSSP instance, as are language and log.
        /// </summary>
        public string connection
        {
            get { return m_ssp.connection; }
            set { m_ssp.connection = value; }
        }

        public string language
        {
            get { return m_ssp.language; }
            set { m_ssp.language = value; }
        }

        /// <summary>
        /// getPossibleConnections and addLogLine write through this logger.
        /// </summary>
        public ILogging log
        {
            get { return m_ssp.log; }
            set { m_ssp.log = value; }
        }


        /// <summary>
        /// Queues the request on the read worker and returns without waiting. Selection then runs
        /// on the thread pool.
        /// </summary>
        public void readParametersFromDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList,
            ProgressDelegate a_progressDelegate)
        {
            Trace.WriteLine("CSSPSCM2::readParametersFromDeviceAsync()");
            m_readThread.readParametersFromDevice(a_strActionName, a_ParameterList, a_progressDelegate);

            selectRunningThreadAsync();
        }


        /// <summary>
        /// Queues the request on the write worker, which has the highest priority in
        /// selectRunningThread.
        /// </summary>
        public void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList,
            ProgressDelegate a_progressDelegate)
        {
            Trace.WriteLine("CSSPSCM2::writeParametersToDeviceAsync()");
            m_writeThread.writeParametersToDeviceAsync(a_strActionName, a_ParameterList, a_progressDelegate);

            selectRunningThreadAsync();

        }

        /// <summary>
        /// The cyclic worker runs only when neither the write nor the read worker has work.
        /// </summary>
        public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
        {
            Trace.WriteLine("CSSPSCM2::readParametersCyclic()");
            m_cycleThread.readParametersCyclic(a_ParameterList);

            selectRunningThreadAsync();

        }

        private bool isDeviceConnectedInternal(bool a_bWaitForSafePoint)
        {
            Trace.WriteLine("CSSPSCM2::isDeviceConnectedInternal()");
            if (!m_bConnected)
            {
                return false;
            }

            if ((m_ssp.lastAswerReceived + IS_CONNECTED_DIST) > DateTime.Now)
            {
                return true;
            }

            CReadWriteParameter par = new CReadWriteParameter
                {
                    id = "$[Command:" + m_ssp.fastestReadCommand.id + "]$" + 
                    m_ssp.fastestReadCommand.Struct.parameters[0].id
                };

            // With a safe-point wait, the probe is queued on the read worker, with no action name
            // or progress callback. Without it, the probe is read directly on the calling thread,
            // which preCommandAction uses.
            if (a_bWaitForSafePoint)
            {
                m_readThread.readParametersFromDevice(null, new [] {par}, null);
                selectRunningThreadAsync();
            }
            else
            {
                m_ssp.readParametersFromDevice(new [] {par}, false);
            }

            // Polls every 20 ms until the read has set a nonzero timeStamp.
            while (par.timeStamp == 0)
            {
                Thread.Sleep(20);
            }

            // Only a TIMEOUT means disconnected. Any other error still proves that the device
            // answered.
            return (par.error.errorEnum != RWParameterErrorEnum.TIMEOUT);
        }

        /// <summary>
        /// Routes the probe through the read worker so it does not run at the same time as a
        /// worker's command.
        /// </summary>
        public bool isDeviceConnected()
        {
            Trace.WriteLine("CSSPSCM2::isDeviceConnected()");
            return isDeviceConnectedInternal(true);
        }

        /// <summary>
        /// If the provider throws, the list is replaced by USB0-15, WINUSB0-15 and COM0-15, 48
        /// entries in all, sorted by CConnectionInfo's own ordering.
        /// </summary>
        public IList<CConnectionInfo> getPossibleConnections()
        {
            Trace.WriteLine("CSSPSCM2::getPossibleConnections()");
            List<CConnectionInfo> connections = new List<CConnectionInfo>();
            try
            {
                log.addLogLine("SSPSCM2", "Enum Ports...", 0);
                connections.AddRange(CSSP.provider.getPossibleConnections());
            }
            catch (Exception ex)
            {
                addLogLine("getPossibleConnection Exception: " + ex, 0);
                connections.Clear();

                for (int i = 0; i < 16; i++)
                {
                    connections.Add(new CConnectionInfo("USB" + i));
                    connections.Add(new CConnectionInfo("WINUSB" + i));
                    connections.Add(new CConnectionInfo("COM" + i));
                }

                connections.Sort();
            }

            return connections;
        }

        /// <summary>
        /// Logs through m_ssp's logger under the source name "SSPSCM".
        /// </summary>
        internal void addLogLine(string a_strMessage, int a_nPriority)
        {
            m_ssp.log.addLogLine("SSPSCM", a_strMessage, a_nPriority);
        }

        /// <summary>
        /// Matches the name without regard to case and stores the value here or in m_ssp. Unknown
        /// names change nothing here. Either way the original name and value are then forwarded to
        /// m_ssp.setCommunicationParameter. Any failure is rethrown as an Exception whose message
        /// names the parameter, with the cause kept as inner exception.
        /// </summary>
        public void setCommunicationParameter(string a_strParameterName, string a_strParameterValue)
        {
            Trace.WriteLine("CSSPSCM2::setCommunicationParameter()");
            try
            {
                switch (a_strParameterName.ToLowerInvariant())
                {
                    case "baud":
                        // Changes only the stored default; it takes effect at the next
                        // connectToDevice or fallback.
                        m_nDefaultBaud = Int32.Parse(a_strParameterValue);
                        break;
                    case "busywait":
                        m_ssp.busyWait = Int32.Parse(a_strParameterValue);
                        break;
                    case "databasefilename":
                        m_strDatabaseFileName = a_strParameterValue;
                        break;
                    case "maxerrorretries":
                        m_ssp.maxErrorRetries = Int32.Parse(a_strParameterValue);
                        break;
                    case "openwaittime":
                        m_ssp.openWaitTime = Int32.Parse(a_strParameterValue);
                        break;
                    case "devicetype":
                        m_ssp.deviceType = UInt16.Parse(a_strParameterValue);
                        break;
                    case "serialnumber":
                        // Applied to m_ssp at once and reused as the seed on the next first
                        // command.
                        m_nSerialNumber = Int32.Parse(a_strParameterValue);
                        m_ssp.serialNumber = m_nSerialNumber;
                        break;
                    case "maxbusyretries":
                        m_ssp.maxBusyRetries = Int32.Parse(a_strParameterValue);
                        break;
                    case "sspversion":
                        // The protocol numbers 4, 5 and 51 map to the enum; any other number
                        // throws.
                        switch (Int32.Parse(a_strParameterValue))
                        {
                            case 4:
                                m_sspVersion = TSSP_VERSION.SSP41a;
                                break;
                            case 5:
                                m_sspVersion = TSSP_VERSION.SSP50;
                                break;
                            case 51:
                                m_sspVersion = TSSP_VERSION.SSP51;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException("sspversion", "SSPVersion must be 4,5 or 51");
                        }
                        break;
                    case "disableserialnumberlock":
                        // Only "true", in any case, enables the option; any other text disables
                        // it.
                        m_bDisableSerialNumberLock = (a_strParameterValue.ToLowerInvariant() == "true");
                        break;
                    case "manualcommanddelay":
                        m_ssp.manualCommandDelay = Int32.Parse(a_strParameterValue);
                        break;
                    case "standardcommandstimeout":
                        m_ssp.standardCommandsTimeout = Int32.Parse(a_strParameterValue);
                        break;
                    case "disableautocommunicationparameterdetection":
                        m_bDisableAutoCommunicationParameterDetection = (a_strParameterValue.ToLowerInvariant() == "true");
                        break;
                    case "additionalcommanddelay":
                        // Added to the device's command distance at the next first-command setup.
                        m_nAdditionalCommandDelay = Int32.Parse(a_strParameterValue);
                        break;
                    case "addreadcommanddelay":
                        m_ssp.addReadCommandDelay = Int32.Parse(a_strParameterValue);
                        break;
                    case "addwritecommanddelay":
                        m_ssp.addWriteCommandDelay = Int32.Parse(a_strParameterValue);
                        break;
                    case "maxbaudrate":
                        // Has a lower bound here only. The min() in preCommandAction applies it
                        // against the device's maximum.
                        Int32 val = Int32.Parse(a_strParameterValue);
                        if (val < 9600)
                        {
                            throw new ArgumentOutOfRangeException("maxbaudrate", "Must be >=9600");
                        }
                        m_nMaxAllowedBaudRate = val;
                        break;
                    case "celssp":
                        m_ssp.enableCELOptimization = (a_strParameterValue.ToLowerInvariant() == "true");
                        break;
                    case "maxcelreadstructsize":
                        m_ssp.maxCELReadStructSize = Int32.Parse(a_strParameterValue);
                        break;
                    case "additionalcommdbsearchpath":
                        m_ssp.additionalCommDBSearchPath = a_strParameterValue;
                        break;
                    // Starts or stops the monitor immediately rather than at connect time.
                    case "ssp-monitor":
                        if (a_strParameterValue.ToLowerInvariant() == "true")
                        {
                            m_ssp.startMonitor();
                        }
                        else
                        {
                            m_ssp.stopMonitor();
                        }

                        break;
                }

                // Runs for every name, including those handled in the switch above.
                m_ssp.setCommunicationParameter(a_strParameterName, a_strParameterValue);
            }
            catch (Exception ex)
            {
                throw new Exception("Error with communication parameter " + a_strParameterName + ":" + ex.Message, ex);
            }
        }

        /// <summary>
        /// The reverse mapping of setCommunicationParameter. Booleans come back as "True" or
        /// "False" from bool.ToString, and an unknown name returns an empty string.
        /// </summary>
        public string getCommunicationParameter(string a_strParameterName)
        {
            Trace.WriteLine("CSSPSCM2::getCommunicationParameter()");
            switch (a_strParameterName.ToLowerInvariant())
            {
                case "baud":
                    return m_nDefaultBaud.ToString();
                case "busywait":
                    return m_ssp.busyWait.ToString();
                case "databasefilename":
                    return m_strDatabaseFileName;
                case "maxerrorretries":
                    return m_ssp.maxErrorRetries.ToString();
                case "openwaittime":
                    return m_ssp.openWaitTime.ToString();
                case "devicetype":
                    return m_ssp.deviceType.ToString();
                case "serialnumber":
                    return m_nSerialNumber.ToString();
                case "maxbusyretries":
                    return m_ssp.maxBusyRetries.ToString();
                case "sspversion":
                    switch (m_sspVersion)
                    {
                        case TSSP_VERSION.SSP41a:
                            return "4";
                        case TSSP_VERSION.SSP50:
                            return "5";
                        case TSSP_VERSION.SSP51:
                            return "51";
                        default:
                            throw new Exception("Unknown SSPVersion!");
                    }
                case "disableserialnumberlock":
                    return m_bDisableSerialNumberLock.ToString();
                case "manualcommanddelay":
                    return m_ssp.manualCommandDelay.ToString();
                case "standardcommandstimeout":
                    return m_ssp.standardCommandsTimeout.ToString();
                case "disableautocommunicationparameterdetection":
                    return m_bDisableAutoCommunicationParameterDetection.ToString();
                case "addreadcommanddelay":
                    return m_ssp.addReadCommandDelay.ToString();
                case "addwritecommanddelay":
                    return m_ssp.addWriteCommandDelay.ToString();
                case "maxbaudrate":
                    return (m_nMaxAllowedBaudRate).ToString();
                case "celssp":
                    return m_ssp.enableCELOptimization.ToString();
                case "maxcelreadstructsize":
                    return m_ssp.maxCELReadStructSize.ToString();
                case "additionalcommdbsearchpath":
                    return m_ssp.additionalCommDBSearchPath;
                case "ssp-monitor":
                    return m_ssp.isSSPMonitorRunning.ToString();                    
                case "additionalcommanddelay":
                    return m_nAdditionalCommandDelay.ToString();


            }

            return "";
        }

        /// <summary>
        /// Returns a new array of fixed names on each call.
        /// </summary>
        public IList<string> getCommunicationParameterNames()
        {
            return new[]
                       {
                           "baud", "busywait", "databasefilename", "maxerrorretries", "openwaittime", "devicetype",
                           "serialnumber", "maxbusyretries", "sspversion", "disableserialnumberlock",
                           "manualcommanddelay", "standardcommandstimeout", 
                           "disableautocommunicationparameterdetection", "addreadcommanddelay", "addwritecommanddelay",
                           "celssp", "maxcelreadstructsize", "additionalcommdbsearchpath", "ssp-monitor",
                           "additionalcommanddelay"
                       };
        }

        /// <summary>
        /// Checks only baud, devicetype, serialnumber, sspversion, databasefilename and celhart;
        /// other keys are ignored, and an empty set is compatible. sspversion compares only "is 4"
        /// against SSP41a, so "5" matches SSP51. databasefilename is compared exactly and
        /// case-sensitively, unlike compareFileNames.
        /// </summary>
        public bool isCommunicationParameterSetCompatible(SortedList<string, string> a_ParameterSet)
        {
            Trace.WriteLine("CSSPSCM2::isCommunicationParameterSetCompatible()");
            foreach (KeyValuePair<string, string> par in a_ParameterSet)
            {
                switch (par.Key.ToLowerInvariant())
                {
                    case "baud":
                        if (par.Value != m_nDefaultBaud.ToString())
                        {
                            return false;
                        }
                        break;
                    case "devicetype":
                        if (par.Value != m_ssp.deviceType.ToString())
                        {
                            return false;
                        }
                        break;
                    case "serialnumber":
                        if (par.Value != m_nSerialNumber.ToString())
                        {
                            return false;
                        }
                        break;
                    case "sspversion":
                        bool blnSSP4 = (par.Value == "4");
                        if (((m_sspVersion == TSSP_VERSION.SSP41a) != blnSSP4))
                        {
                            return false;
                        }
                        break;
                    case "databasefilename":
                        if (par.Value != m_strDatabaseFileName)
                        {
                            return false;
                        }
                        break;
                    case "celhart":
                        // "celhart" is checked against the CEL optimization flag without regard to
                        // case, so "TRUE" matches an enabled flag.
                        if (par.Value.ToLower() != m_ssp.enableCELOptimization.ToString().ToLower())
                        {
                            return false;
                        }
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the selection on the thread pool, so the caller does not block on the lock or on
        /// the workers.
        /// </summary>
        private void selectRunningThreadAsync()
        {
            ThreadPool.QueueUserWorkItem((o) =>
                {
                    selectRunningThread();
                });
        }

        /// <summary>
        /// Does nothing once Dispose has cleared any worker. The lock is re-entrant, so it can be
        /// called from connect, disconnect and selectRunningThread while they hold it.
        /// </summary>
        private void stopAllThreads()
        {
            lock (this)
            {
                if (m_writeThread == null)
                {
                    return;
                }
                if (m_readThread == null)
                {
                    return;
                }
                if (m_cycleThread == null)
                {
                    return;
                }

                m_writeThread.allowRunning(false);
                m_readThread.allowRunning(false);
                m_cycleThread.allowRunning(false);
            }
        }

        /// <summary>
        /// Disables all workers and then enables at most one: write before read before cyclic. When
        /// none has work, all stay disabled.
        /// </summary>
        internal void selectRunningThread()
        {
            lock (this)
            {
                if (m_writeThread == null)
                {
                    return;
                }
                if (m_readThread == null)
                {
                    return;
                }
                if (m_cycleThread == null)
                {
                    return;
                }

                stopAllThreads();

                if (m_writeThread.hasWork)
                {
                    m_writeThread.allowRunning(true);
                }
                else if (m_readThread.hasWork)
                {
                    m_readThread.allowRunning(true);
                }
                else if (m_cycleThread.hasWork)
                {
                    m_cycleThread.allowRunning(true);
                }
            }
        }

        /// <summary>
        /// Stops the read, write and cyclic workers in that order. Each is stopped and its field
        /// nulled under the lock, but waited for outside it, so code that takes the lock, such as
        /// selectRunningThread, is not held up during the wait. Once the fields are null, selection
        /// and stopAllThreads return without action.
        /// </summary>
        public void Dispose()
        {
            CMyBaseWorkerThread thread = null;

            lock (this)
            {
                if (m_readThread != null)
                {
                    thread = m_readThread;
                    thread.stopThread();
                    m_readThread = null;
                }
            }

            if (thread != null)
            {
                thread.waitForTerminate();
                thread = null;
            }

            lock (this)
            {
                if (m_writeThread != null)
                {
                    thread = m_writeThread;
                    thread.stopThread();
                    m_writeThread = null;
                }
            }

            if (thread != null)
            {
                thread.waitForTerminate();
                thread = null;
            }

            lock (this)
            {
                if (m_cycleThread != null)
                {
                    thread = m_cycleThread;
                    thread.stopThread();
                    m_cycleThread = null;
                }
            }

            if (thread != null)
            {
                thread.waitForTerminate();
                thread = null;
            }

            m_ssp.stopMonitor();
        }

        internal void doDelayOperationsAtSafePoint()
        {
        }

        /// <summary>
        /// The numeric values 0 to 2 are internal only. The protocol numbers 4, 5 and 51 are mapped
        /// in get/setCommunicationParameter.
        /// </summary>
        private enum TSSP_VERSION : int
        {
            SSP41a = 0,
            SSP50 = 1,
            SSP51 = 2
        }
    }
}
