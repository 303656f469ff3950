/*
 * Implements ISCM over one CHART protocol engine: read, write and cyclic requests are queued on
 * three worker threads, and selectRunningThread lets at most one of them run, preferring write,
 * then read, then cyclic. Before each queued write the worker calls preCommandAction, which
 * reopens the port if needed, detects the device at polling address 0 when no address is set, and
 * applies CEL size limits. The first-command flags carry state between connectToDevice, the
 * setters and preCommandAction. Two pseudo parameter IDs control a bus scan directly on the
 * caller's thread, and connectToDevice needs an .xml database name set through
 * setCommunicationParameter beforehand.
 */
using System;
using IXRIRIO.GenericSCM2;
using IXRIRIO.BaseInterfacesAndTypes;
using System.Collections.Generic;
using IXRIRIO.HART;
using System.Threading;
using IXRIRIO.TurboDataSet;
using IXRIRIO.PureBaseTools;
using System.Text;
using System.IO;

namespace IXRIRIO.HARTSCM2
{
    /// <summary>
    /// Adapter that serialises all device traffic through one CHART instance; lock(this) guards
    /// connection state and thread switching.
    /// </summary>
    public class CHARTSCM2 : ISCM, IDisposable
    {
        /// <summary>
        /// The single protocol engine shared by the worker threads, the connect/disconnect calls
        /// and the bus-scan toggles.
        /// </summary>
        private CHART m_HART = new CHART();
        private String m_strDatabaseFileName = "";
        /// <summary>
        /// Set by connectToDevice and cleared by preCommandAction only after address detection
        /// succeeds, so a failed detection is retried on the next command.
        /// </summary>
        private Boolean m_bFirstCommandPerConnection;
        /// <summary>
        /// Starts true and is set again when a different database is loaded, the connection string
        /// changes or the address changes; it gates the CEL size auto-adjustment.
        /// </summary>
        private Boolean m_bFirstCommandPerDevice = true;
        private Boolean m_bConnected = false;
        private CHARTWriteThread m_writeThread;
        private CHARTReadThread m_readThread;
        private CHARTCyclicThread m_cycleThread;
        /// <summary>
        /// An empty value means the device address is found by polling address 0 on the first
        /// command of a connection.
        /// </summary>
        private String m_strAddress = "";
        private Boolean m_bAutoAdjustCELCommandSizes;
        /// <summary>
        /// Two seconds: if the engine received an answer within this window,
        /// isDeviceConnectedInternal reports true without sending anything.
        /// </summary>
        private readonly TimeSpan IS_CONNECTED_DIST = new TimeSpan(0,0,2);
        /// <summary>
        /// -1 means no lock; any non-negative value makes address-0 detection reject devices of
        /// another expanded type.
        /// </summary>
        private int m_nLockedExpandedDeviceType = -1;
        /// <summary>
        /// Pseudo parameter IDs that never reach the device; the async read and write methods
        /// intercept them when they are the only parameter in the list.
        /// </summary>
        private static readonly String BUSSCAN_WRITE_COMMAND = "$$BUSSCAN";
        private static readonly String BUSSCAN_READ_COMMAND = "$$BUSSCAN_RESULT";
        private CBusScan m_busscan = new CBusScan();

        /// <summary>
        /// Creates all three workers before starting any of them; which one may process work is
        /// decided later by selectRunningThread.
        /// </summary>
        public CHARTSCM2()
        {
            System.Diagnostics.Trace.WriteLine("CHARTSCM2::CHARTSCM2()");
            m_cycleThread = new CHARTCyclicThread(this);
            m_readThread = new CHARTReadThread(this);
            m_writeThread = new CHARTWriteThread(this);

            m_readThread.startThread();
            m_writeThread.startThread();
            m_cycleThread.startThread();
        }

        /// <summary>
        /// Dispose calls stopMonitor, which pairs with this call.
        /// </summary>
        public void startHARTMonitor()
        {
            m_HART.startMonitor();
        }

#region ISCM Members

        /// <summary>
        /// Gives the worker threads direct access to the engine for the actual transfers.
        /// </summary>
        internal CHART HART
        {
            get { return m_HART; }
        }

        /// <summary>
        /// Returns an error without touching the flags when disconnected or when detection fails,
        /// so the next command repeats the first-command steps.
        /// </summary>
        internal TParameterErrorInfo preCommandAction()
        {
            if (!m_bConnected)
            {
                return TParameterErrorInfo.NOT_CONNECTED;
            }
            // Reopens the port if it was closed while still logically connected, for example by
            // startBusScan.
            if (m_bConnected && !m_HART.isOpen)
            {
                m_HART.openConnection();
            }
            if (m_bFirstCommandPerConnection)
            {
                // Detection switches off remote IO, so the flush below runs only when an explicit
                // address was configured with remote IO.
                if (m_strAddress == "")
                {
                    TParameterErrorInfo err = detectDevicePollingAtAddr0();
                    if (err.hasError)
                    {
                        return err;
                    }
                }
                if (m_HART.useRemoteIO)
                {
                    m_HART.writeDelayedResponseFlushToRemoteIO();
                }
            }
            m_bFirstCommandPerConnection = false;
            // Auto-adjustment needs CEL optimization and autoadjustcelcommandsizes both true;
            // otherwise the sizes set through setCommunicationParameter stay.
            if (m_bFirstCommandPerDevice && m_HART.enableCELOptimization && m_bAutoAdjustCELCommandSizes)
            {
                detectMaxCELReadStructSize();
            }
            m_bFirstCommandPerDevice = false;
            return TParameterErrorInfo.NO_ERROR;
        }

        /// <summary>
        /// Forces short addressing at polling address 0 without remote IO, reads the expanded
        /// device type and device ID via command 0, and switches the engine to the resulting
        /// address string.
        /// </summary>
        private TParameterErrorInfo detectDevicePollingAtAddr0()
        {
            m_HART.useShortAddressing = true;
            m_HART.pollingAddress = 0;
            m_HART.useRemoteIO = false;
            CReadWriteParameter expDevTypeParam = new CReadWriteParameter();
            expDevTypeParam.id = "$$COMMAND0_EXPANDED_DEVICE_TYPE";
            CReadWriteParameter devIdParam = new CReadWriteParameter();
            devIdParam.id = "$$COMMAND0_DEVICE_ID";
            m_HART.readParametersFromDevice(new CReadWriteParameter[] { expDevTypeParam, devIdParam },false, null);
            if (!expDevTypeParam.error.hasError)
            {
                // Parses the decimal text of the expanded device type. Text that is not a number
                // throws, and the worker thread's catch turns that into an OTHER_ERROR on the
                // queued parameters.
                int nExpDevType = Int32.Parse(expDevTypeParam.data);
                // A device of the wrong type is reported as TIMEOUT and its address is never
                // applied.
                if (m_nLockedExpandedDeviceType >= 0 && m_nLockedExpandedDeviceType != nExpDevType)
                {
                    return TParameterErrorInfo.TIMEOUT;
                }
                // Example: expanded type 4660 gives "0x1234" followed by the device ID text as
                // returned by the read.
                m_HART.setAddressString("0x" + nExpDevType.ToString("x4") + devIdParam.data);
            }
            // Only the expanded-type result decides success; an error on the device ID read is not
            // checked here.
            return expDevTypeParam.error;
        }

        /// <summary>
        /// Overwrites both CEL limits with fixed sizes: 48 command / 76 read struct over remote IO,
        /// 220 for both otherwise.
        /// </summary>
        private void detectMaxCELReadStructSize()
        {
            if (m_HART.useRemoteIO)
            {
                m_HART.maxCELCommandSize = 48;
                m_HART.maxCELReadStructSize = 76;
            }
            else
            {
                m_HART.maxCELReadStructSize = 220;
                m_HART.maxCELCommandSize = 220;
            }
        }

        /// <summary>
        /// Writes the command-106 flush pseudo parameter straight through the engine on the calling
        /// thread, bypassing the worker queues.
        /// </summary>
        private void writeDelayedResponseFlush()
        {
            CReadWriteParameter param = new CReadWriteParameter();
            param.id = "$$COMMAND106_FLUSH_DELAYED_RESPONSE_ID";
            m_HART.writeParametersToDevice(new CReadWriteParameter[] { param }, null);
        }
        

        public String moduleName
        {
            get { return "HARTSCM2"; }
        }

        /// <summary>
        /// Compares base names only, case-insensitively, ignoring folder and extension, so
        /// "C:\db\Dev.XML" equals "dev.xml"; two null or empty names count as equal.
        /// </summary>
        private Boolean compareFileNames(String a_strName1, String a_strName2)
        {
            if (String.IsNullOrEmpty(a_strName1))
            {
                return String.IsNullOrEmpty(a_strName2);
            }
            if (String.IsNullOrEmpty(a_strName2))
            {
                return false;
            }
            else
            {
                return (Path.GetFileNameWithoutExtension(a_strName1).ToLowerInvariant() == 
                    Path.GetFileNameWithoutExtension(a_strName2).ToLowerInvariant());
            }
        }

        /// <summary>
        /// Reloads the database only when its base name differs from the one already loaded; a
        /// non-.xml name then throws before the port is opened.
        /// </summary>
        public void connectToDevice()
        {
            System.Diagnostics.Trace.WriteLine("CHARTSCM2::connectToDevice()");
            if (!compareFileNames(m_HART.databaseFileName, m_strDatabaseFileName))
            {
                if (Path.GetExtension(m_strDatabaseFileName).ToLowerInvariant() != ".xml")
                {
                    throw new ArgumentException("Illegal file format for a HART database file.");
                }
                else
                {
                    String strDatabaseFileName = m_strDatabaseFileName; 
                    m_HART.loadDatabase(strDatabaseFileName);
                    m_bFirstCommandPerDevice = true;
                }
            }
            // Set outside the lock but before m_bConnected, so the first queued command after
            // connecting always runs the first-command steps.
            m_bFirstCommandPerConnection = true;
            // Workers are stopped before the port opens; selectRunningThreadAsync afterwards lets
            // any work queued before connecting resume.
            lock (this)
            {
                stopAllThreads();
                m_HART.openConnection();
                m_bConnected = true;
            }

            selectRunningThreadAsync();
        }

        /// <summary>
        /// Does nothing when not connected; otherwise withdraws run permission from all workers
        /// before closing the port.
        /// </summary>
        public void disconnectFromDevice()
        {
            System.Diagnostics.Trace.WriteLine("CHARTSCM2::disconnectFromDevice()");
            if (m_bConnected)
            {
                lock (this)
                {
                    stopAllThreads();
                    m_HART.closeConnection();
                    m_bConnected = false;
                }
            }
        }

        public String connection
        {
            get { return m_HART.connection; }
            // Only a real change marks the next command as the first for a new device, so setting
            // the same string again keeps the CEL sizes.
            set
            {
                if (value != m_HART.connection)
                {
                    m_HART.connection = value;
                    m_bFirstCommandPerDevice = true;
                }
            }
        }

        public String language
        {
            get
            {
                return m_HART.language;
            }
            set
            {
                m_HART.language = value;
            }
        }

        public ILogging log
        {
            get
            {
                return m_HART.log;
            }
            set
            {
                m_HART.log = value;
            }
        }

        /// <summary>
        /// A lone BUSSCAN_RESULT parameter is answered synchronously with the current scan result
        /// saved as XML text; every other list goes to the read worker, followed by a thread-pool
        /// reselection.
        /// </summary>
        public void readParametersFromDeviceAsync(String a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            System.Diagnostics.Trace.WriteLine("CHARTSCM2::readParametersFromDeviceAsync()");
            // The shortcut needs exactly one parameter; a list that mixes the pseudo ID with real
            // parameters is queued like any other.
            if (a_ParameterList.Count == 1 && a_ParameterList[0].id == BUSSCAN_READ_COMMAND)
            {
                CTurboDataSet resultSet = m_busscan.getCurrentResult().createTurboDataSet();
                StringBuilder sb = new StringBuilder();
                StringWriter swriter = new StringWriter(sb);
                resultSet.saveXml(swriter);
                swriter.Close();
                a_ParameterList[0].data = sb.ToString();
                a_ParameterList[0].error = TParameterErrorInfo.NO_ERROR;
                a_ParameterList[0].timeStamp = CPerformanceCounter.getAbsoluteMS();
            }
            else
            {
                m_readThread.readParametersFromDevice(a_strActionName, a_ParameterList, a_progressDelegate);
                selectRunningThreadAsync();
            }
        }


        /// <summary>
        /// A lone BUSSCAN parameter starts the scan for data "1" and stops it for any other value;
        /// the result and timestamp are set before returning, with exceptions turned into
        /// OTHER_ERROR.
        /// </summary>
        public void writeParametersToDeviceAsync(String a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            System.Diagnostics.Trace.WriteLine("CHARTSCM2::writeParametersToDeviceAsync()");
            if (a_ParameterList.Count == 1 && a_ParameterList[0].id == BUSSCAN_WRITE_COMMAND)
            {
                try
                {
                    if (a_ParameterList[0].data == "1")
                    {
                        startBusScan();
                    }
                    else
                    {
                        stopBusScan();
                    }
                    a_ParameterList[0].error = TParameterErrorInfo.NO_ERROR;
                    a_ParameterList[0].timeStamp = CPerformanceCounter.getAbsoluteMS();
                }
                catch (Exception ex)
                {
                    a_ParameterList[0].error = new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = ex.Message };
                    a_ParameterList[0].timeStamp = CPerformanceCounter.getAbsoluteMS();
                }
            }
            else
            {
                m_writeThread.writeParametersToDeviceAsync(a_strActionName, a_ParameterList, a_progressDelegate);
                selectRunningThreadAsync();
            }
        }

        /// <summary>
        /// Releases the engine's port so the bus scanner can use the same connection string;
        /// m_bConnected stays true so stopBusScan knows to reopen.
        /// </summary>
        private void startBusScan()
        {
            if (m_bConnected)
            {
                m_HART.closeConnection();
            }
            m_busscan.connection = m_HART.connection;
            m_busscan.start();
        }

        /// <summary>
        /// Reopens the port only if the adapter was connected when the scan was stopped.
        /// </summary>
        private void stopBusScan()
        {
            m_busscan.stop();
            if (m_bConnected)
            {
                m_HART.openConnection();
            }
        }

        /// <summary>
        /// Hands the list to the cyclic worker, which runs only when neither write nor read has
        /// work.
        /// </summary>
        public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
        {
            System.Diagnostics.Trace.WriteLine("CHARTSCM2::readParametersCyclic()");

            m_cycleThread.readParametersCyclic(a_ParameterList);
            selectRunningThreadAsync();
        }

        /// <summary>
        /// With a recent answer it returns at once; otherwise it reads the first parameter of the
        /// engine's fastest read command and waits for that read's outcome.
        /// </summary>
        private Boolean isDeviceConnectedInternal(Boolean a_bWaitForSafePoint)
        {
            System.Diagnostics.Trace.WriteLine("CHARTSCM2::isDeviceConnectedInternal()");
            if (!m_bConnected)
            {
                return false;
            }
            if (m_HART.lastAswerReceived + IS_CONNECTED_DIST> DateTime.Now)
            {
                return true;
            }
            //create dummy TurboParameter for the read:
            CReadWriteParameter dummy = new CReadWriteParameter();
            dummy.id = "$[Command:" + m_HART.fastestReadCommand.id + "]$" + m_HART.fastestReadCommand.Struct.parameters[0].id;
            // The queued path goes through the read worker and its scheduling; the direct path
            // calls the engine on the caller's thread.
            if (a_bWaitForSafePoint)
            {
                m_readThread.readParametersFromDevice(null, new CReadWriteParameter[] { dummy }, null);
                selectRunningThreadAsync();
            }
            else
            {
                m_HART.readParametersFromDevice(new CReadWriteParameter[] { dummy }, false, null);
            }
            // The loop has no time limit and ends only once the probe parameter receives a
            // non-zero timestamp.
            while (dummy.timeStamp == 0)
            {
                Thread.Sleep(20);
            }
            // Only NOT_CONNECTED counts as absent. Timeouts or other errors still report the device
            // as connected.
            return dummy.error.errorEnum != RWParameterErrorEnum.NOT_CONNECTED;
        }

        /// <summary>
        /// Always probes through the read worker's queue.
        /// </summary>
        public Boolean isDeviceConnected()
        {
            System.Diagnostics.Trace.WriteLine("CHARTSCM2::isDeviceConnected()");
            return isDeviceConnectedInternal(true);
        }

        /// <summary>
        /// If the provider's port enumeration throws, the list is replaced by COM0 to COM15 and
        /// then sorted.
        /// </summary>
        public IList<CConnectionInfo> getPossibleConnections()
        {
            System.Diagnostics.Trace.WriteLine("CHARTSCM2::getPossibleConnections()");
            List<CConnectionInfo> rList = new List<CConnectionInfo>();
            try
            {
                log.addLogLine("HARTSCM2", "Enum Ports...", 0);
                rList.AddRange(CHART.provider.getPossibleConnections());
            }
            catch (Exception ex)
            {
                addLogLine("getPossibleConnection Exception: " + ex.ToString(), 0);
                rList.Clear();
                for (int i = 0; i < 16; i++)
                {
                    rList.Add(new CConnectionInfo("COM" + i.ToString(), null));
                }
                rList.Sort();
            }
            return rList;
        }

        /// <summary>
        /// Messages go out under the tag "HARTSCM", unlike the "HARTSCM2" tag used for port
        /// enumeration.
        /// </summary>
        internal void addLogLine(String a_strMessage, int a_nPriority)
        {
            m_HART.log.addLogLine("HARTSCM", a_strMessage, a_nPriority);
        }

        /// <summary>
        /// Names are matched case-insensitively and unknown names are ignored; numeric values go
        /// through Int32.Parse, so non-numeric text throws.
        /// </summary>
        public void setCommunicationParameter(String a_strParameterName, String a_strParameterValue)
        {
            System.Diagnostics.Trace.WriteLine("CHARTSCM2::setCommunicationParameter()");

            switch (a_strParameterName.ToLowerInvariant())
            {
                case "baud":
                    m_HART.baud = Int32.Parse(a_strParameterValue);
                    break;
                case "address":
                    // A changed address marks a new device; an empty value keeps the engine's
                    // current address but makes the next connection detect the device at address
                    // 0.
                    if (a_strParameterValue != m_strAddress)
                    {
                        m_bFirstCommandPerDevice = true;
                        m_strAddress = a_strParameterValue;
                        if (m_strAddress != "")
                        {
                            m_HART.setAddressString(m_strAddress);
                        }
                    }
                    break;
                // Only stored here; connectToDevice validates and loads it.
                case "databasefilename":
                    m_strDatabaseFileName = a_strParameterValue;
                    break;
                case "maxerrorretries":
                    m_HART.maxErrorRetries = Int32.Parse(a_strParameterValue);
                    break;
                case "maxbusyretries":
                    m_HART.maxBusyRetries = Int32.Parse(a_strParameterValue);
                    break;
                case "busywait":
                    m_HART.busyWait = Int32.Parse(a_strParameterValue);
                    break;
                case "celhart" :
                    // Anything other than "true" in any letter case turns the option off.
                    m_HART.enableCELOptimization = a_strParameterValue.ToLowerInvariant() == "true";
                    break;
                case "maxcelreadstructsize":
                    m_HART.maxCELReadStructSize = Int32.Parse(a_strParameterValue);
                    break;
                case "maxcelcommandsize":
                    m_HART.maxCELCommandSize = Int32.Parse(a_strParameterValue);
                    break;
                case "autoadjustcelcommandsizes":
                    m_bAutoAdjustCELCommandSizes = a_strParameterValue.ToLowerInvariant() == "true";
                    break;
                case "additionalcommdbsearchpath":
                    m_HART.additionalCommDBSearchPath = a_strParameterValue;
                    break;
                // "0x1234" is parsed as hex to 4660 and "4660" as decimal; "-1" removes the lock.
                case "lockedexpandeddevicetype":
                    if (a_strParameterValue.StartsWith("0x"))
                    {
                        m_nLockedExpandedDeviceType = Convert.ToInt32(a_strParameterValue, 16);
                    }
                    else
                    {
                        m_nLockedExpandedDeviceType = Int32.Parse(a_strParameterValue);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unknown names return an empty string; booleans come back as "True" or "False", which the
        /// setter accepts again.
        /// </summary>
        public String getCommunicationParameter(String a_strParameterName)
        {
            System.Diagnostics.Trace.WriteLine("CHARTSCM2::getCommunicationParameter()");

            switch (a_strParameterName.ToLowerInvariant())
            {
                case "baud":
                    return m_HART.baud.ToString();
                case "address":
                    return m_strAddress;
                case "databasefilename":
                    return m_strDatabaseFileName;
                case "maxerrorretries":
                    return m_HART.maxErrorRetries.ToString();
                case "maxbusyretries":
                    return m_HART.maxBusyRetries.ToString();
                case "busywait":
                    return m_HART.busyWait.ToString();
                case "celhart":
                    return m_HART.enableCELOptimization.ToString();
                case "maxcelreadstructsize":
                    return m_HART.maxCELReadStructSize.ToString();
                case "maxcelcommandsize":
                    return m_HART.maxCELCommandSize.ToString();
                case "autoadjustcelcommandsizes":
                    return m_bAutoAdjustCELCommandSizes.ToString();
                case "additionalcommdbsearchpath":
                    return m_HART.additionalCommDBSearchPath;
                case "lockedexpandeddevicetype":
                    // With no lock set, -1 formats as "0xffffffff", which the setter parses back
                    // to -1, so the value round-trips.
                    return "0x" + m_nLockedExpandedDeviceType.ToString("x4");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Lists the same twelve names that both switch statements handle.
        /// </summary>
        public IList<string> getCommunicationParameterNames()
        {
            return new string[] { "baud", "databasefilename", "maxerrorretries", "maxbusyretries", "busywait", "celhart",
                "address", "maxcelreadstructsize", "maxcelcommandsize", "additionalcommdbsearchpath",
                "autoadjustcelcommandsizes", "lockedexpandeddevicetype" };
        }

        /// <summary>
        /// Always false, so a parameter set is never reported compatible.
        /// </summary>
        public bool isCommunicationParameterSetCompatible(SortedList<string, string> a_ParameterSet)
        {
            System.Diagnostics.Trace.WriteLine("CHARTSCM2::isCommunicationParameterSetCompatible()");
            // Currently, data base must be manually set.
            return false;
        }

#endregion

        /// <summary>
        /// Runs selection on a pool thread so the caller never blocks on lock(this) while a worker
        /// switch is pending.
        /// </summary>
        private void selectRunningThreadAsync()
        {
            ThreadPool.QueueUserWorkItem((o) =>
                {
                    selectRunningThread();
                    return;
                }
            );
        }

        /// <summary>
        /// The null check covers fields already cleared by Dispose; the lock is re-entrant, so
        /// selectRunningThread can call this while holding it.
        /// </summary>
        private void stopAllThreads()
        {
            lock (this)
            {
                if (m_writeThread == null || m_readThread == null || m_cycleThread == null)
                {
                    return;
                }
                m_writeThread.allowRunning(false);
                m_readThread.allowRunning(false);
                m_cycleThread.allowRunning(false);
            }
        }

        /// <summary>
        /// At most one worker is allowed to run, by priority write, then read, then cyclic; if none
        /// has work all stay stopped.
        /// </summary>
        internal void selectRunningThread()
        {
            lock (this)
            {
                if (m_writeThread == null || m_readThread == null || m_cycleThread == null)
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
                // nothing to do (disconnected state)
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Stops the workers one at a time: each is taken and cleared under the lock, but waited
        /// for outside it, so a finishing worker that needs the lock is not blocked by the waiting
        /// thread.
        /// </summary>
        public void Dispose()
        {
            CMyBaseWorkerThread terminatingThread = null;
            //waiting for the work threads to end.
            lock (this)
            {
                if (m_readThread != null)
                {
                    terminatingThread = m_readThread;
                    terminatingThread.stopThread();
                    // With the field cleared, stopAllThreads and selectRunningThread return early
                    // from now on.
                    m_readThread = null;
                }
            }
            if (terminatingThread != null)
            {
                terminatingThread.waitForTerminate();
                terminatingThread = null;
            }
            lock (this)
            {
                if (m_writeThread != null)
                {
                    terminatingThread = m_writeThread;
                    terminatingThread.stopThread();
                    m_writeThread = null;
                }
            }
            if (terminatingThread != null)
            {
                terminatingThread.waitForTerminate();
                terminatingThread = null;
            }
            lock (this)
            {
                if (m_cycleThread != null)
                {
                    terminatingThread = m_cycleThread;
                    terminatingThread.stopThread();
                    m_cycleThread = null;
                }
            }
            if (terminatingThread != null)
            {
                terminatingThread.waitForTerminate();
                terminatingThread = null;
            }
            m_HART.stopMonitor();
        }

        #endregion

        /// <summary>
        /// Has no body; the write worker calls it after dequeuing each entry and before
        /// preCommandAction.
        /// </summary>
        internal void doDelayOperationsAtSafePoint()
        {
        }
    }


    /// <summary>
    /// Write worker: a FIFO of write requests processed one entry at a time by workerMain.
    /// </summary>
    internal class CHARTWriteThread : CCommunicationThread
    {
        private Queue<CWriteQueueEntry> m_writeQueue = new Queue<CWriteQueueEntry>();
        /// <summary>
        /// Held while an entry is processed so hasWork stays true and progress can reach that
        /// entry's delegate; guarded by the queue lock.
        /// </summary>
        private CWriteQueueEntry m_currentWriteQueueEntry = null;

        internal CHARTWriteThread(CHARTSCM2 a_HARTscm)
            : base(a_HARTscm)
        {
        }

        /// <summary>
        /// Counts the entry being processed as work, so reselection keeps the writer running until
        /// its current entry finishes.
        /// </summary>
        public override Boolean hasWork
        {
            get
            {
                lock (m_writeQueue)
                {
                    if (m_currentWriteQueueEntry != null) return true;
                    return m_writeQueue.Count > 0;
                }
            }
        }

        /// <summary>
        /// structure to store parameters in the work queue
        /// we can store the data directly into the turbo parameters because
        /// we only have as 1 to 1 connection.
        /// </summary>
        private class CWriteQueueEntry
        {
            public IList<CReadWriteParameter> parameterList { set; get; }
            public String actionName { set; get; }
            public ProgressDelegate progressDelegate { set; get; }
        }

        /// <summary>
        /// Each loop pauses at a safe point, takes one entry, runs preCommandAction, asks the
        /// caller's progress delegate once and then writes; the finally clears the current entry
        /// even after a continue.
        /// </summary>
        protected override int workerMain()
        {
            while (!m_bTerminate)
            {
                safePoint();
                if (m_bTerminate) break;//a safePoint wake up could have set m_bTerminate = true;
                Int32 nLength;
                lock (m_writeQueue)
                {
                    nLength = m_writeQueue.Count;
                }
                if (nLength == 0)
                {
                    // With an empty queue the loop rests at another safe point instead of
                    // spinning.
                    safePoint();
                    continue;
                }
                lock (m_writeQueue)
                {
                    m_currentWriteQueueEntry = m_writeQueue.Dequeue();
                }
                m_HARTscm.doDelayOperationsAtSafePoint();
                try
                {
                    // A pre-command error, such as NOT_CONNECTED, is copied to every parameter of
                    // the entry with one shared timestamp and nothing is sent.
                    TParameterErrorInfo errInfo = m_HARTscm.preCommandAction();
                    if (errInfo.hasError)
                    {
                        Int64 nTime = CPerformanceCounter.getAbsoluteMS();
                        foreach (CReadWriteParameter param in m_currentWriteQueueEntry.parameterList)
                        {
                            param.error = errInfo;
                            param.timeStamp = nTime;
                        }
                        continue;
                    }
                    if (m_currentWriteQueueEntry.progressDelegate != null)
                    {
                        CProgressEventArgs args = new CProgressEventArgs(true);
                        args.actionName = m_currentWriteQueueEntry.actionName;
                        m_currentWriteQueueEntry.progressDelegate(m_HARTscm, args);
                        // A cancel before sending skips the entry and leaves its parameters' error
                        // and timestamp unchanged.
                        if (args.cancel)
                        {
                            continue;
                        }
                    }
                    m_HARTscm.HART.writeParametersToDevice(m_currentWriteQueueEntry.parameterList, this.progress);
                }
                catch (Exception ex)
                {
                    Int64 nTime = CPerformanceCounter.getAbsoluteMS();
                    foreach (CReadWriteParameter param in m_currentWriteQueueEntry.parameterList)
                    {
                        param.error = new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = ex.Message };
                        param.timeStamp = nTime;
                    }
                }
                finally
                {
                    lock (m_writeQueue)
                    {
                        m_currentWriteQueueEntry = null;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Engine progress callback: forwards the event to the caller's delegate with the action
        /// name and copies a cancel back to the engine.
        /// </summary>
        private void progress(Object a_sender, CProgressEventArgs a_args)
        {
            if (m_currentWriteQueueEntry.progressDelegate != null)
            {
                CProgressEventArgs args = new CProgressEventArgs(a_args.isSafePoint);
                args.actionName = m_currentWriteQueueEntry.actionName;
                m_currentWriteQueueEntry.progressDelegate(m_HARTscm, args);
                if (args.cancel)
                {
                    a_args.cancel = true;
                }
            }
            // Pausing here lets a reselection stop this writer between steps of a transfer.
            if (a_args.isSafePoint)
            {
                safePoint();
            }
            // Cancels the transfer when the port has been closed, for example by a disconnect or a
            // bus scan, or when termination was requested.
            if (!m_HARTscm.HART.isOpen)
            {
                a_args.cancel = true;
            }
            if (m_bTerminate)
            {
                a_args.cancel = true;
            }
        }

        /// <summary>
        /// Only enqueues under the queue lock; CHARTSCM2 follows each call with
        /// selectRunningThreadAsync so the writer is allowed to run.
        /// </summary>
        internal void writeParametersToDeviceAsync(String a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            lock (m_writeQueue)
            {
                CWriteQueueEntry entry = new CWriteQueueEntry();
                entry.parameterList = a_ParameterList;
                entry.actionName = a_strActionName;
                entry.progressDelegate = a_progressDelegate;
                m_writeQueue.Enqueue(entry);
            }
        }
    }
}
