/*
 * Runs a background worker that handles device and server communication one step at a time.
 * Callers queue command objects, and the worker loop takes them one at a time, executes them,
 * reports each result through the command's callback and a done event, and clears the rest of the
 * queue on the first failure. Between commands the same loop drains values pushed by a cyclic
 * online read group. It matches those values to communication parameters and runs reset, pre-read,
 * value assignment, post-read and global validation, with the pre-read, assignment, post-read and
 * validation steps run through the application's invoke object. Progress from group reads/writes
 * and SIF transfers is merged into one percentage. A pause counter and an in-processing flag let
 * another thread hold off online database processing while it works on the database.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Collections;
using System.Linq;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisLogic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommunicationUtils;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Holds one ISdcBaseGUI communication interface at a time and replaces it only when the
    /// database names a different SDC library. Dispose stops the worker and waits for it before
    /// disposing that interface.
    /// </summary>
    class CTV4CommunicationThread : CMyWorkerThread, IDisposable
    {
        /// <summary>
        /// Each delegate has the same signature as the method that uses it, so a method that finds
        /// isInvokeRequired can re-enter itself on the invoke object's thread with the same
        /// arguments.
        /// </summary>
        delegate void showOtherDialogDelegate (int a_nOtherDialogId);
        delegate void showServerDialogDelegate(CTV4DatabaseFunctions a_databaseFunctions, bool a_bShowAlways);
        delegate void showConnectionDialogDelegate();
        delegate void showAddressingDialogDelegate();
        delegate void invokePrePostDelegate(List<CTV4CommunicationParameter> args);
        delegate void invokeGlobalValidateDelegate(IXRIRIO.TV4Interfaces.TTV4Action a_tv4Action);

        /// <summary>
        /// Group name for one-shot asynchronous reads and writes in doAsyncGroupAction. Cyclic
        /// online reads use the separate "ONLINE_GROUP", so clearing one group leaves the other
        /// registered.
        /// </summary>
        const string GROUP_NAME = "ASYNCHRON";
        /// <summary>
        /// Item count summed over every distinct SIF of the current job; set by
        /// threadCalculateSifsActionsCount and cleared in threadOnCommunicationDone.
        /// </summary>
        int m_nSIFProgressCount;
        /// <summary>
        /// Items belonging to SIFs already finished in the current threadReadWriteSifs run.
        /// </summary>
        int m_nSIFProgressOffset;
        /// <summary>
        /// Progress value last reported by the SIF currently transferring; it is reset to 0 after
        /// each SIF completes.
        /// </summary>
        int m_nCurrentSIFProgress;
        /// <summary>
        /// Number of parameters in the last doAsyncGroupAction call; used with
        /// m_nCurrentProgressInPercent to turn the server's group percentage back into an item
        /// count.
        /// </summary>
        int m_nProgressCount;
        int m_nCurrentProgressInPercent;
        ISdcBaseGUI m_ISdcBaseGUI;
        /// <summary>
        /// Guarded by locking the queue object itself. The auto-reset event wakes the worker when a
        /// command is added or when the thread is stopped.
        /// </summary>
        Queue<CTV4BaseCommunicationCommand> m_CommunicationCommandQueue = new Queue<CTV4BaseCommunicationCommand>();
        AutoResetEvent m_StartCommunicationItemsAutoResetEvent = new AutoResetEvent(false);
        bool m_bIsDeviceConntectionOpen;
        /// <summary>
        /// Volatile so that a value written through stopCommunication from another thread is seen
        /// by the worker's polling loops and SIF progress callbacks.
        /// </summary>
        volatile bool m_bStopCommunication;
        /// <summary>
        /// Milliseconds between getAsyncGroupState polls. It starts at 1000 and is replaced by
        /// twice the server ping time in setupNewServerConnection.
        /// </summary>
        int m_nUpdateTime = 1000;
        bool m_bOnline;
        /// <summary>
        /// Online session state: maps each communication string registered in the cyclic group to
        /// the communication parameters fed by it. Set by threadStartOnlineMode.
        /// </summary>
        COrderdDictionary<string, List<CTV4CommunicationParameter>> m_DictOnlineCommunicationStringsToParameter;
        /// <summary>
        /// Values delivered by onlineMode_parameterProcessedEvent, waiting for the worker to
        /// process them. Guarded by locking the list itself.
        /// </summary>
        List<CNotifyReadWriteParameter> m_onlineReadedParametersList = new List<CNotifyReadWriteParameter>();
        COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> m_OnlineCommParametersDict;
        CTV4DatabaseFunctions m_OnlineDatabaseFunctions;

        /// <summary>
        /// Maps a communication parameter to the AP parameters that are reset and pre-read just
        /// before it in processOnlineMode.
        /// </summary>
        Dictionary<CTV4CommunicationParameter, IList<CTV4CommunicationParameter>> m_OnlineAPtoPmADict;
        List<IBaseTreeNode> m_OnlineNodeList;

        string m_strLanguage = "eng";

        /// <summary>
        /// Handshake for pausing online processing. The pausing side increments the counter and
        /// then waits while the flag is set. The processing side sets the flag and then checks the
        /// counter. The memory barrier on each side keeps its write ahead of its read, so at least
        /// one side sees the other and the two never run together.
        /// </summary>
        volatile int m_nPauseDatabaseProcessing = 0;
        volatile bool m_bInDatabaseProcessing = false;
        /// <summary>
        /// Timestamp of the newest value returned by a one-shot group action. Online values stamped
        /// earlier are dropped so they cannot overwrite fresher data. It is reset to 0 when a
        /// device connection is opened.
        /// </summary>
        long m_nOnlineProcessingLimitTimeStamp = 0;
        /// <summary>
        /// Set while an online problem report is queued to the invoke thread. Further reports are
        /// ignored until the queued handler has run.
        /// </summary>
        volatile bool m_bInOnlineModeProblem = false;

        /// <summary>
        /// Library name the current m_ISdcBaseGUI was created for; initCommunication compares it
        /// with the database's library to decide whether to recreate the interface.
        /// </summary>
        string m_strCurrentSDCLibraryName = "";

        internal bool threadIsServerConnected
        {
            get
            {
                return isServerConnected;
            }
        }

        /// <summary>
        /// Reading this property has side effects. When the server is not connected, it clears the
        /// device-open flag, which may raise isDeviceConnectionOpenChangedEvent, and it ends the
        /// online state. A null interface or connection counts as not connected.
        /// </summary>
        internal bool isServerConnected
        {
            get
            {
                bool bResult = false;
                if ((m_ISdcBaseGUI != null) && (m_ISdcBaseGUI.remoteClientConnection != null))
                {
                    bResult = m_ISdcBaseGUI.remoteClientConnection.isServerConnected;
                }

                if (!bResult)
                {
                    isDeviceConnectionOpen = false;
                    m_bOnline = false;
                }

                return bResult;
            }
        }

        /// <summary>
        /// Local record that connectToDevice succeeded, not a live device query. The getter drops
        /// the record to false once the server connection is gone. With no interface or connection
        /// it returns false without touching the stored flag.
        /// </summary>
        internal bool isDeviceConnectionOpen
        {
            get
            {
                if (m_ISdcBaseGUI == null)
                    return false;

                if (m_ISdcBaseGUI.remoteClientConnection == null)
                    return false;

                if (!m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
                    isDeviceConnectionOpen = false;

                return m_bIsDeviceConntectionOpen;
            }
            // Raises isDeviceConnectionOpenChangedEvent only on an actual change, on whichever
            // thread assigned the value.
            private set 
            {
                if (m_bIsDeviceConntectionOpen != value)
                {
                    m_bIsDeviceConntectionOpen = value;

                    if (isDeviceConnectionOpenChangedEvent != null)
                        isDeviceConnectionOpenChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Queries the connection directly. Any exception, including one caused by a missing
        /// interface, is reported as false.
        /// </summary>
        internal bool isDeviceConnected
        {
            get
            {
                try
                {
                    if (m_ISdcBaseGUI.remoteClientConnection == null)
                        return false;

                    if (!m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
                        return false;

                    return m_ISdcBaseGUI.remoteClientConnection.isDeviceConnected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Null when the server is not connected. The check goes through isServerConnected and may
        /// therefore reset the device and online flags.
        /// </summary>
        internal string serverName
        {
            get
            {
                if (isServerConnected)
                {
                    return m_ISdcBaseGUI.remoteClientConnection.getServerProperties().strComputerName;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// A missing server connection counts as not read-only.
        /// </summary>
        internal bool serverReadOnly
        {
            get
            {
                if (!isServerConnected)
                    return false;

                return m_ISdcBaseGUI.remoteClientConnection.getServerProperties().bReadOnly;
            }
        }

        /// <summary>
        /// Snapshot of waiting commands. The command being executed has already been dequeued and
        /// is not counted.
        /// </summary>
        internal int itemCount
        {
            get
            {
                lock (m_CommunicationCommandQueue)
                {
                    return m_CommunicationCommandQueue.Count;
                }
            }
        }

        internal bool stopCommunication
        {
            get
            {
                return m_bStopCommunication;
            }
            set
            {
                m_bStopCommunication = value;
            }
        }

        internal bool isInOnlineInvoke
        {
            get;
            private set;
        }

        internal CTV4CommunicationManager communicationManager
        {
            get;
            private set;
        }

        internal CConnectionManager connectionManager
        {
            get;
            private set;
        }

        /// <summary>
        /// Changing the connection string while a device connection is open throws
        /// InvalidOperationException, so threadDisconnectFromDevice must run first.
        /// </summary>
        internal string communicationConnection
        {
            get
            {
                return m_ISdcBaseGUI.remoteClientConnection.connection;
            }
            set
            {
                if (isDeviceConnectionOpen)
                    throw new InvalidOperationException();

                m_ISdcBaseGUI.remoteClientConnection.connection = value;
            }
        }

        internal event CTV4CommunicationManager.progressEventHandler progressChangedEvent;

        internal event CTV4CommunicationManager.communicationCommandDoneEventHandler communicationCommandDoneEvent;

        /// <summary>
        /// The communication interface is not created here. initCommunication must run before any
        /// member that dereferences m_ISdcBaseGUI.
        /// </summary>
        internal CTV4CommunicationThread(CTV4CommunicationManager a_communicationManager)
        {
            isInOnlineInvoke = false;

            communicationManager = a_communicationManager;
            connectionManager = new CConnectionManager();
        }

        /// <summary>
        /// The adapter receives the current interface and language, so it follows a later
        /// initCommunication only if it is created afterwards.
        /// </summary>
        internal IEasyCommunicationAdapter createNewEasyCommunicationAdapter()
        {
            return new CEasyCommunicationAdapter(m_ISdcBaseGUI, m_strLanguage, communicationManager.applicationControlManager.invokeObject);
        }

        internal void addNewCommunicationCommand(CTV4BaseCommunicationCommand a_CommunicationCommand)
        {
            addNewCommunicationCommand(a_CommunicationCommand, false);
        }

        /// <summary>
        /// The command is bound to this thread through init before it becomes visible to the
        /// worker. The lock covers every queue change, and the worker is signalled only after the
        /// lock is released.
        /// </summary>
        internal void addNewCommunicationCommand(CTV4BaseCommunicationCommand a_CommunicationCommand, bool a_bInsertAtTopOfQueue)
        {
            a_CommunicationCommand.init(this);

            lock (m_CommunicationCommandQueue)
            {
                // Adding to an empty queue clears any leftover stop request, so a stop aimed at a
                // finished job does not abort the new one.
                if (m_CommunicationCommandQueue.Count == 0)
                {
                    stopCommunication = false;
                }

                // Queue has no insert, so it is rebuilt in place. For example, with [A, B]
                // waiting, inserting C at the top yields [C, A, B]. When the queue is empty, both
                // branches give the same result.
                if (a_bInsertAtTopOfQueue && m_CommunicationCommandQueue.Count > 0)
                {
                    CTV4BaseCommunicationCommand[] commandArray = m_CommunicationCommandQueue.ToArray();
                    m_CommunicationCommandQueue.Clear();
                    m_CommunicationCommandQueue.Enqueue(a_CommunicationCommand);
                    foreach (CTV4BaseCommunicationCommand CommunicationCommand in commandArray)
                    {
                        m_CommunicationCommandQueue.Enqueue(CommunicationCommand);
                    }
                }
                else
                {
                    m_CommunicationCommandQueue.Enqueue(a_CommunicationCommand);
                }
            }

            // Several signals before one wait collapse into a single wake-up. This is enough
            // because the worker drains the whole queue each time it wakes.
            m_StartCommunicationItemsAutoResetEvent.Set();
        }

        internal int getOtherDialogCount()
        {
            return m_ISdcBaseGUI.otherDialogNames.Length;
        }

        internal string getOtherDialogName(int a_nIndex)
        {
            return m_ISdcBaseGUI.otherDialogNames[a_nIndex];
        }

        internal string serverDialogName
        {
            get
            {
                return m_ISdcBaseGUI.serverDialogName;
            }
        }

        internal string connectionDialogName
        {
            get
            {
                return m_ISdcBaseGUI.connectionDialogName;
            }
        }

        internal bool hasConnectionDialog
        {
            get
            {
                return m_ISdcBaseGUI.hasConnectionDialog;
            }
        }

        internal bool hasAddressingDialog
        {
            get
            {
                return m_ISdcBaseGUI.hasAddressingDialog;
            }
        }

        internal string addressingDialogName
        {
            get
            {
                return m_ISdcBaseGUI.addressingDialogName;
            }
        }

        /// <summary>
        /// Recreates the interface only when the database's SDC library differs from the current
        /// one. The old interface is disconnected from the server and disposed first. After that,
        /// the database's communication parameters are pushed and every SIF is rebound to the
        /// current connection.
        /// </summary>
        internal void initCommunication(CTV4BaseDatabase a_database)
        {
            CTV4DatabaseFunctions databaseFunctions = new CTV4DatabaseFunctions(); ;
            databaseFunctions.database = a_database;

            string strUsedSDCLibraryName = databaseFunctions.getSdcLibrary();
            if (strUsedSDCLibraryName != m_strCurrentSDCLibraryName)
            {
                m_strCurrentSDCLibraryName = strUsedSDCLibraryName;

                if (m_ISdcBaseGUI != null)
                {
                    if (isServerConnected)
                    {
                        m_ISdcBaseGUI.remoteClientConnection.disconnectFromServer();
                    }
                    
                    if (m_ISdcBaseGUI as IDisposable != null)
                    {
                        (m_ISdcBaseGUI as IDisposable).Dispose();
                    }
                    
                    m_ISdcBaseGUI = null;
                }
                
                // The new interface takes its language from the database rather than from
                // m_strLanguage.
                m_ISdcBaseGUI = CTV4ApplicationControlManager.provider.createCommunicationInterface(strUsedSDCLibraryName);
                m_ISdcBaseGUI.language = a_database.language;
            }

            threadSetCommunicationParameters(databaseFunctions);
            setSifsCommunication(databaseFunctions);
        }


        /// <summary>
        /// Increments the pause counter and waits, in 50 ms steps, until no online processing is in
        /// progress. While waiting it pumps pending invokes, because processOnlineMode blocks in
        /// invoke calls. If this runs on the invoke object's thread, waiting without pumping would
        /// stall both sides.
        /// </summary>
        internal void pauseDatabaseProcessing()
        {
            m_nPauseDatabaseProcessing++;
            Thread.MemoryBarrier();

            while (m_bInDatabaseProcessing)
            {
                Thread.Sleep(50);
                communicationManager.applicationControlManager.invokeObject.pumpInvokes();
            }
        }

        /// <summary>
        /// Same handshake as processOnlineMode. It returns false and leaves the flag clear when a
        /// pause is active. Call endDatabaseProcessing only after a true result.
        /// </summary>
        internal bool beginDatabaseProcessing()
        {
            m_bInDatabaseProcessing = true;
            Thread.MemoryBarrier();

            if (m_nPauseDatabaseProcessing > 0)
            {
                m_bInDatabaseProcessing = false;
                return false;
            }

            return true;
        }

        internal void endDatabaseProcessing()
        {
            m_bInDatabaseProcessing = false;
        }

        /// <summary>
        /// Pauses nest: two pauseDatabaseProcessing calls need two resumes before online processing
        /// runs again. An unmatched resume throws.
        /// </summary>
        internal void resumeDatabaseProcessing()
        {
            if (m_nPauseDatabaseProcessing == 0)
                throw new InvalidOperationException("resumeDatabaseProcessing() without matching pauseDatabaseProcessing()");

            m_nPauseDatabaseProcessing--;
        }

        internal void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            m_ISdcBaseGUI.setCommunicationParameters(a_communicationParameters);
        }

        internal string getCommunicationParameter(string a_strParameterName)
        {
            return m_ISdcBaseGUI.getCommunicationParameter(a_strParameterName);
        }

        internal IList<string> getCommunicationParameterNames()
        {
            return m_ISdcBaseGUI.getCommunicationParameterNames();
        }

        /// <summary>
        /// Returns the time passed in, so every value and error of one online batch is stamped with
        /// the batch's common time.
        /// </summary>
        internal DateTime getLastDeviceTime(CReadWriteParameter a_rwParameter, DateTime a_now)
        {
            return a_now;
        }

        /// <summary>
        /// Drops waiting commands without calling their callbacks, unlike clearQueueWithError.
        /// </summary>
        internal void threadClearQueue()
        {
            lock (m_CommunicationCommandQueue)
            {
                m_CommunicationCommandQueue.Clear();
            }
        }

        /// <summary>
        /// Reads the parameters from the database and hands them to the current interface.
        /// </summary>
        internal void threadSetCommunicationParameters(CTV4DatabaseFunctions a_databaseFunctions)
        {
            SortedList<string, string> communicationParameters = a_databaseFunctions.getCommunicationParameters();
            setCommunicationParameters(communicationParameters);
        }

        /// <summary>
        /// Does nothing if the server is already connected. Parameters are pushed both before and
        /// after the server dialog. The dialog call itself ends with setupNewServerConnection,
        /// which then runs a second time here.
        /// </summary>
        internal void threadConnectToServer(CTV4DatabaseFunctions a_databaseFunctions, object a_tag)
        {
            if (m_ISdcBaseGUI.remoteClientConnection != null && m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
                return;
            
            threadOnProgressChanged(CTV4LanguageManager.languageManager.getString("strServerConnecting"), TParameterErrorInfo.NO_ERROR, a_tag);
            threadSetCommunicationParameters(a_databaseFunctions);
            threadShowServerDialog(a_databaseFunctions, false);
            threadSetCommunicationParameters(a_databaseFunctions);
            setupNewServerConnection(a_databaseFunctions);
        }

        /// <summary>
        /// Does nothing when there is no connection or no server. Any exception from disconnecting
        /// is swallowed, so shutdown continues.
        /// </summary>
        internal void threadDisconnectFromServer(object a_tag)
        {
            Trace.WriteLine("CTV4CommunicationThread::threadDisconnectFromServer()");

            if (m_ISdcBaseGUI.remoteClientConnection == null)
                return;

            if (!m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
                return;

            try
            {
                threadOnProgressChanged(CTV4LanguageManager.languageManager.getString("strServerDisconnecting"), TParameterErrorInfo.NO_ERROR, a_tag);
                m_ISdcBaseGUI.remoteClientConnection.disconnectFromServer();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resetting the limit timestamp lets online values from the new session through. The open
        /// flag is set only after connectToDevice returns, so an exception from it leaves the flag
        /// false.
        /// </summary>
        internal void threadConnectToDevice(CTV4DatabaseFunctions a_databaseFunctions, object a_tag)
        {
            if (isDeviceConnectionOpen)
                return;

            threadOnProgressChanged(CTV4LanguageManager.languageManager.getString("strConnecting"), TParameterErrorInfo.NO_ERROR, a_tag);
            m_nOnlineProcessingLimitTimeStamp = 0;

            threadSetCommunicationParameters(a_databaseFunctions);
            m_ISdcBaseGUI.remoteClientConnection.connectToDevice();
            isDeviceConnectionOpen = true;
        }

        /// <summary>
        /// The finally block clears the open flag even when the connection is missing, which
        /// returns early from inside the try, and even when disconnecting throws.
        /// </summary>
        internal void threadDisconnectFromDevice(object a_tag)
        {
            if (!isDeviceConnectionOpen)
                return;

            threadOnProgressChanged(CTV4LanguageManager.languageManager.getString("strDisconnecting"), TParameterErrorInfo.NO_ERROR, a_tag);
            try
            {
                if (m_ISdcBaseGUI.remoteClientConnection == null)
                    return;

                if (m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
                {
                    m_ISdcBaseGUI.remoteClientConnection.disconnectFromDevice();
                }
            }
            finally
            {
                isDeviceConnectionOpen = false;
            }
        }

        /// <summary>
        /// Checks the local open flag first, then the server, which can itself reset the flags, and
        /// only then asks the connection whether the device answers.
        /// </summary>
        internal bool threadTestDeviceResponding()
        {
            if (!isDeviceConnectionOpen)
                return false;

            if (!threadIsServerConnected)
                return false;

            return m_ISdcBaseGUI.remoteClientConnection.isDeviceConnected;
        }

        internal void threadSetLanguage(string a_strLanguage)
        {
            m_ISdcBaseGUI.language = a_strLanguage;
            m_strLanguage = a_strLanguage;
        }

        internal void threadRead(IList<CReadWriteParameter> a_readWriteParameters, string a_strAction, out bool a_bTerminatedByUser, object a_tag)
        {
            doAsyncGroupAction(a_readWriteParameters, false, a_strAction, out a_bTerminatedByUser, a_tag);
        }

        internal void threadWrite(IList<CReadWriteParameter> a_readWriteParameters, string a_strAction, out bool a_bTerminatedByUser, object a_tag)
        {
            doAsyncGroupAction(a_readWriteParameters, true, a_strAction, out a_bTerminatedByUser, a_tag);
        }

        /// <summary>
        /// Counts each SIF once even when several directories share it. For example, three
        /// directories using two SIFs with 10 and 5 write items give a count of 15.
        /// </summary>
        internal void threadCalculateSifsActionsCount(ICollection<CTV4Directory> a_dirs, bool a_bWrite)
        {
            m_nSIFProgressCount = 0;
            m_nCurrentSIFProgress = 0;
            m_nSIFProgressOffset = 0;

            HashSet<ISIFDataCoreWrapper> sifSet = new HashSet<ISIFDataCoreWrapper>();

            foreach (CTV4Directory directory in a_dirs)
            {
                if (!sifSet.Contains(directory.sif))
                {
                    if (a_bWrite)
                        m_nSIFProgressCount += directory.sif.getWriteItemCount();
                    else
                        m_nSIFProgressCount += directory.sif.getReadItemCount();

                    sifSet.Add(directory.sif);
                }
            }
        }

        /// <summary>
        /// A stop request is checked before starting and after each SIF. When honoured it is
        /// consumed, by resetting the flag, and reported through a_bTerminatedByUser. SIF errors
        /// other than NO_PACKET_OF_THIS_TYPE_EXISTING become an Exception. workerMain catches that
        /// exception, clears the queue and reports an error.
        /// </summary>
        internal void threadReadWriteSifs(ICollection<CTV4Directory> a_dirs, bool a_bWrite, out bool a_bTerminatedByUser, object a_tag)
        {
            a_bTerminatedByUser = false;
            if (stopCommunication)
            {
                stopCommunication = false;
                a_bTerminatedByUser = true;
                return;
            }

            m_nSIFProgressOffset = 0;

            HashSet<ISIFDataCoreWrapper> sifSet = new HashSet<ISIFDataCoreWrapper>();

            foreach (CTV4Directory directory in a_dirs)
            {
                if (!sifSet.Contains(directory.sif))
                {
                    sifSet.Add(directory.sif);

                    // The progress callback captures a_tag. When a stop has been requested it
                    // closes the device connection, so the running SIF transfer ends early instead
                    // of finishing.
                    progressDelegate progress = delegate(int a_nProgress, TParameterErrorInfo a_error, string a_strSIFActionName)
                    {
                        if (stopCommunication)
                            threadDisconnectFromDevice(a_tag);

                        m_nCurrentSIFProgress = a_nProgress;
                        threadOnProgressChanged(a_strSIFActionName, a_error, a_tag);
                    };

                    // Each SIF is updated before its transfer starts.
                    directory.sif.updateToSIF();
                    TParameterErrorInfo errorInfo;
                    if (a_bWrite)
                        errorInfo = directory.sif.write(progress);
                    else
                        errorInfo = directory.sif.read(progress);

                    if (stopCommunication)
                    {
                        stopCommunication = false;
                        a_bTerminatedByUser = true;
                        return;
                    }

                    if (errorInfo.hasError && errorInfo.errorEnum != RWParameterErrorEnum.NO_PACKET_OF_THIS_TYPE_EXISTING)
                    {
                        string strErrorText = errorInfo.errorText;
                        // OTHER_ERROR keeps the text carried by the error. Every other code is
                        // translated by the interface.
                        if (errorInfo.errorEnum != RWParameterErrorEnum.OTHER_ERROR)
                        {
                            strErrorText = m_ISdcBaseGUI.getParameterErrorEnumText(errorInfo.errorEnum);
                        }

                        throw new Exception(strErrorText);
                    }

                    // Moves the finished SIF's items into the offset. For example, after a first
                    // SIF of 10 items the offset is 10 and the current value is 0, so the next
                    // SIF's progress is added on top of 10.
                    m_nCurrentSIFProgress = 0;

                    if (a_bWrite)
                        m_nSIFProgressOffset += directory.sif.getWriteItemCount();
                    else
                        m_nSIFProgressOffset += directory.sif.getReadItemCount();
                }
            }
        }

        /// <summary>
        /// Shows the dialog on the invoke object's thread, then binds the SIFs to whatever
        /// connection results.
        /// </summary>
        internal void threadShowServerDialog(CTV4DatabaseFunctions a_databaseFunctions, bool a_bShowAlways)
        {
            if (communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                communicationManager.applicationControlManager.invokeObject.invoke(new showServerDialogDelegate(threadShowServerDialog), a_databaseFunctions, a_bShowAlways);
                return;
            }

            m_ISdcBaseGUI.showServerDialog(a_bShowAlways, CTV4ApplicationControlManager.provider.getScs2InfoPath(a_databaseFunctions.database));

            setupNewServerConnection(a_databaseFunctions);
        }

        internal void threadShowConnectionDialog()
        {
            if (communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                communicationManager.applicationControlManager.invokeObject.invoke(new showConnectionDialogDelegate(threadShowConnectionDialog));
                return;
            }

            m_ISdcBaseGUI.showConnectionDialog();
        }

        internal CTV4ApplicationControlManager applicationControlManager 
        {
            get
            {
                return communicationManager.applicationControlManager;
            }
        }

        /// <summary>
        /// Uses the address parameter of the current SDC protocol table. Without one, no dialog is
        /// shown. The dialog's result replaces the address value.
        /// </summary>
        internal void threadShowAddressingDialog()
        {
            if (communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                communicationManager.applicationControlManager.invokeObject.invoke(new showAddressingDialogDelegate(threadShowAddressingDialog));
                return;
            }

            IBaseParameter address = applicationControlManager.database.currentMainTable.currentSdcProtocolTable.address;

            if (address == null)
                return;

            string strResult = m_ISdcBaseGUI.showAddressingDialog(address.getProcessed());

            if (address != null)
                address.setProcessed(strResult);
        }

        internal void threadShowOtherDialog(int a_nOtherDialogId)
        {
            if (communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                communicationManager.applicationControlManager.invokeObject.invoke(new showOtherDialogDelegate(threadShowOtherDialog), a_nOtherDialogId);
                return;
            }

            m_ISdcBaseGUI.showOtherDeviceDialog(a_nOtherDialogId);
        }

        /// <summary>
        /// Sets the polling interval to twice the ping time. The cast applies before the
        /// multiplication, so a ping of 150.7 ms becomes 150 and then 300 ms. The SIFs are then
        /// rebound to the connection.
        /// </summary>
        void setupNewServerConnection(CTV4DatabaseFunctions a_databaseFunctions)
        {
            if (m_ISdcBaseGUI.remoteClientConnection == null)
                return;

            m_nUpdateTime = (int)m_ISdcBaseGUI.remoteClientConnection.pingTime.TotalMilliseconds * 2;
            setSifsCommunication(a_databaseFunctions);
        }

        internal string threadGetParameterError(CReadWriteParameter a_rwParameter)
        {
            return m_ISdcBaseGUI.getParameterErrorText(a_rwParameter);
        }

        /// <summary>
        /// If a session is already running with the same keys in the same order, it returns and
        /// keeps the old dictionaries. Otherwise it stops the old session first. It creates one
        /// notifying parameter per communication string, registers all of them as the cyclic
        /// "ONLINE_GROUP" read, and only then marks the thread online.
        /// </summary>
        internal void threadStartOnlineMode(COrderdDictionary<string, List<CTV4CommunicationParameter>> a_dictOnlineCommunicationStringsToParameter, COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict, Dictionary<CTV4CommunicationParameter, IList<CTV4CommunicationParameter>> a_OnlineAPtoPmADict, CTV4DatabaseFunctions a_OnlineDatabaseFunctions, List<IBaseTreeNode> a_OnlineNodeList)
        {
            if (m_OnlineCommParametersDict != null)
            {
                if (m_OnlineCommParametersDict.Keys.SequenceEqual(a_commParametersDict.Keys))
                    return;

                threadStopOnlineMode();
            }

            m_OnlineCommParametersDict = a_commParametersDict;
            m_DictOnlineCommunicationStringsToParameter = a_dictOnlineCommunicationStringsToParameter;
            m_OnlineDatabaseFunctions = a_OnlineDatabaseFunctions;
            m_OnlineAPtoPmADict = a_OnlineAPtoPmADict;
            m_OnlineNodeList = a_OnlineNodeList;

            ICollection<string> strings = a_dictOnlineCommunicationStringsToParameter.Keys;

            List<CReadWriteParameter> rwParameters = new List<CReadWriteParameter>(strings.Count);
            foreach (string strCommString in strings)
            {
                CNotifyReadWriteParameter rwParameter = new CNotifyReadWriteParameter() { id = strCommString };
                rwParameter.parameterProcessedEvent += onlineMode_parameterProcessedEvent;
                rwParameters.Add(rwParameter);
            }

            m_ISdcBaseGUI.remoteClientConnection.readGroupCyclicRegister("ONLINE_GROUP", rwParameters);

            m_bOnline = true;
        }

        /// <summary>
        /// Ends the session and returns its node list, or null if the thread was not online. The
        /// cyclic group is cleared only while the server is still connected. Values received but
        /// not yet processed are dropped.
        /// </summary>
        internal List<IBaseTreeNode> threadStopOnlineMode()
        {
            m_OnlineCommParametersDict = null;

            if (!m_bOnline)
                return null;

            if (m_ISdcBaseGUI.remoteClientConnection != null && m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
            {
                m_ISdcBaseGUI.remoteClientConnection.clearGroup("ONLINE_GROUP");
            }

            m_bOnline = false;

            lock (m_onlineReadedParametersList)
            {
                m_onlineReadedParametersList.Clear();
            }

            return m_OnlineNodeList;
        }

        /// <summary>
        /// Waits up to 10 ms or until signalled, so online values are processed roughly every 10 ms
        /// even when no commands arrive. It then drains the command queue. After termination it
        /// closes the device and server connections and disposes the interface.
        /// </summary>
        protected override int workerMain()
        {
            while (!m_bTerminate)
            {
                m_StartCommunicationItemsAutoResetEvent.WaitOne(10, false);
                
                processOnlineMode();

                bool bRemainInCommandLoop = true;
                while (bRemainInCommandLoop)
                {
                    if (m_bTerminate)
                        break;

                    CTV4BaseCommunicationCommand CommunicationCommand = null;
                    lock (m_CommunicationCommandQueue)
                    {
                        if (m_CommunicationCommandQueue.Count > 0)
                        {
                            CommunicationCommand = m_CommunicationCommandQueue.Dequeue();
                        }
                    }

                    if (CommunicationCommand != null)
                    {
                        try
                        {
                            // A stop request that is still pending while online mode is active
                            // takes the application offline before the next command runs. The flag
                            // is then cleared for this command.
                            if (applicationControlManager.isOnlineMode && stopCommunication)
                            {
                                applicationControlManager.goOffline();
                            }

                            stopCommunication = false;
                            bool bRefresh;
                            bool bVersionConverted;
                            bool bRepeatCommunication;
                            bRefresh = CommunicationCommand.execute(out bVersionConverted, out bRepeatCommunication);

                            // A command asking for repetition goes to the back of the queue. Its
                            // callback and done event are skipped until a run no longer asks to
                            // repeat.
                            if (bRepeatCommunication)
                            {
                                addNewCommunicationCommand(CommunicationCommand);
                                continue;
                            }

                            // Callbacks fire only for the final step. TerminatedByUser is checked
                            // last, so it wins over NotStartedByUser when both are set.
                            if (CommunicationCommand.callback != null && CommunicationCommand.isFinalStep)
                            {
                                AsyncCommResult asyncCommResult = AsyncCommResult.Succeeded;
                                if (CommunicationCommand.isNotStartedByUser)
                                    asyncCommResult = AsyncCommResult.NotStartedByUser;
                                if (CommunicationCommand.isTerminatedByUser)
                                    asyncCommResult = AsyncCommResult.TerminatedByUser;
                                CommunicationCommand.callback(asyncCommResult, bVersionConverted, CommunicationCommand.tag);
                            }

                            // The done event fires for every completed execution, final step or
                            // not.
                            if (bVersionConverted)
                            {
                                threadOnCommunicationDone(CommunicationCommand, null, bRefresh, CommunicationResultType.VERSION_CONVERTED);
                            }
                            else
                            {
                                threadOnCommunicationDone(CommunicationCommand, null, bRefresh, CommunicationResultType.NO_ERROR);
                            }
                        }
                        catch (CGetLastErrorException ex)
                        {
                            // On failure, the remaining queued commands first get ClearedDueError
                            // callbacks. The failing command then gets an Error callback whether
                            // or not it was a final step. The done event requests a refresh.
                            clearQueueWithError();
                            if (CommunicationCommand.callback != null)
                                CommunicationCommand.callback(AsyncCommResult.Error, false, CommunicationCommand.tag);
                            threadOnCommunicationDone(CommunicationCommand, ex.ToString(m_strLanguage), true, CommunicationResultType.ERROR);
                        }
                        catch (Exception ex)
                        {
                            clearQueueWithError();
                            if (CommunicationCommand.callback != null)
                                CommunicationCommand.callback(AsyncCommResult.Error, false, CommunicationCommand.tag);

                            // Joins the inner message on a new line. For example, "Write failed"
                            // with inner "Port closed" gives two lines.
                            string strErrorText = ex.Message;
                            if (ex.InnerException != null && !String.IsNullOrEmpty(ex.InnerException.Message))
                                strErrorText += Environment.NewLine + ex.InnerException.Message;

                            threadOnCommunicationDone(CommunicationCommand, strErrorText, true, CommunicationResultType.ERROR, ex);
                        }
                    }
                    else
                    {
                        bRemainInCommandLoop = false;
                    }
                }
            }

            // Cleanup after the loop ends. The device is closed before the server.
            if (isDeviceConnectionOpen)
                threadDisconnectFromDevice(null);

            if (m_ISdcBaseGUI.remoteClientConnection != null && m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
                threadDisconnectFromServer(null);

            if (m_ISdcBaseGUI as IDisposable != null)
            {
                (m_ISdcBaseGUI as IDisposable).Dispose();
            }

            return 0;
        }

        /// <summary>
        /// Copies and clears the queue under the lock, then runs the callbacks outside it. A
        /// callback that queues new commands adds them to the now-empty queue, and they are kept.
        /// </summary>
        void clearQueueWithError()
        {
            List<CTV4BaseCommunicationCommand> queue;

            lock (m_CommunicationCommandQueue)
            {
                queue = new List<CTV4BaseCommunicationCommand>(m_CommunicationCommandQueue);
                m_CommunicationCommandQueue.Clear();
            }

            foreach (CTV4BaseCommunicationCommand cmd in queue)
            {
                if (cmd.callback != null)
                    cmd.callback(AsyncCommResult.ClearedDueError, false, cmd.tag);
            }
        }

        /// <summary>
        /// Combines both progress sources. Group progress in items = count × percent / 100. Total =
        /// group count + SIF count. For example, 40 parameters at 50% give 20 items; with a SIF
        /// count of 60, offset 10 and current 5, the result is (20 + 10 + 5) × 100 / 100 = 35%. The
        /// event is posted with beginInvoke, so the worker does not wait for handlers.
        /// </summary>
        protected void threadOnProgressChanged(string a_strAction, TParameterErrorInfo a_errorInfo, object a_tag)
        {
            double dOldProgress = m_nProgressCount * m_nCurrentProgressInPercent / 100.0d;
            int nCompleteCount = m_nProgressCount + m_nSIFProgressCount;
            byte nPercent = (byte)((dOldProgress + m_nSIFProgressOffset + m_nCurrentSIFProgress) * 100 / nCompleteCount);
            if (progressChangedEvent != null)
            {
                string strErrorText = a_errorInfo.errorText;
                if (a_errorInfo.errorEnum != RWParameterErrorEnum.OTHER_ERROR && a_errorInfo.hasError)
                {
                    strErrorText = m_ISdcBaseGUI.getParameterErrorEnumText(a_errorInfo.errorEnum);
                }

                CProgressEventArgs progressEventArgs = new CProgressEventArgs(a_strAction, nPercent, a_errorInfo.errorEnum, strErrorText, applicationControlManager, a_tag);
                communicationManager.applicationControlManager.invokeObject.beginInvoke(progressChangedEvent, this, progressEventArgs);
            }
        }

        /// <summary>
        /// Resets the SIF counters and the group percentage for the next job. The event goes
        /// through invoke when an invoke object exists, and otherwise runs on the worker thread.
        /// </summary>
        void threadOnCommunicationDone(CTV4BaseCommunicationCommand a_CommunicationCommand, string a_strError, bool a_bRefesh, CommunicationResultType a_resultType, Exception a_errorException = null)
        {
            m_nSIFProgressCount = 0;
            m_nSIFProgressOffset = 0;
            m_nCurrentSIFProgress = 0;
            m_nCurrentProgressInPercent = 0;

            if (communicationCommandDoneEvent != null)
            {
                if (communicationManager.applicationControlManager.invokeObject != null)
                {
                    communicationManager.applicationControlManager.invokeObject.invoke(communicationCommandDoneEvent, a_CommunicationCommand, new CCommandDoneEventArgs(a_strError, a_bRefesh, a_resultType, a_errorException, a_CommunicationCommand.tag));
                }
                else
                {
                    communicationCommandDoneEvent(a_CommunicationCommand, new CCommandDoneEventArgs(a_strError, a_bRefesh, a_resultType, a_errorException, a_CommunicationCommand.tag));
                }
            }
        }

        /// <summary>
        /// Signals the event after the base stop, so a worker waiting in WaitOne wakes at once and
        /// sees the termination request.
        /// </summary>
        public override void stopThread() 
        {
            m_IInvokeObject = communicationManager.applicationControlManager.invokeObject;
            base.stopThread();
            m_StartCommunicationItemsAutoResetEvent.Set(); 
        }

        /// <summary>
        /// After the worker has ended, drops the server connection if it is still open.
        /// </summary>
        public override void waitForTerminate(bool a_bDoEvents)
        {
            base.waitForTerminate(a_bDoEvents);
            if (m_ISdcBaseGUI.remoteClientConnection != null && m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
            {
                m_ISdcBaseGUI.remoteClientConnection.disconnectFromServer();
            }
        }

        /// <summary>
        /// Raised from the isDeviceConnectionOpen setter on the thread that changed the flag.
        /// </summary>
        internal event EventHandler isDeviceConnectionOpenChangedEvent;

        /// <summary>
        /// Binds each distinct SIF of the database's directories to the current connection and
        /// updates it. The work runs through the invoke object when one exists, and otherwise on
        /// the calling thread.
        /// </summary>
        void setSifsCommunication(CTV4DatabaseFunctions a_databaseFunctions)
        {
            MethodInvoker method = new MethodInvoker(
                delegate()
                    {
                        HashSet<ISIFDataCoreWrapper> sifSet = new HashSet<ISIFDataCoreWrapper>();

                        foreach (CTV4Directory directory in a_databaseFunctions.database.directoryTable.directories.Values)
                        {
                            if (!sifSet.Contains(directory.sif))
                            {
                                sifSet.Add(directory.sif);

                                directory.sif.setCommunication(m_ISdcBaseGUI.remoteClientConnection);
                                directory.sif.updateToSIF();
                            }
                        }
                    });

            if (communicationManager.applicationControlManager.invokeObject == null)
            {
                method();
            }
            else
            {
                communicationManager.applicationControlManager.invokeObject.invoke(method);
            }
        }

        /// <summary>
        /// Runs on whatever thread raises parameterProcessedEvent and only filters and queues
        /// values. Values arriving while offline or stamped before the limit are ignored. A timeout
        /// is reported as ModuleNotRecognized, but the value is still queued.
        /// </summary>
        void onlineMode_parameterProcessedEvent(object sender, EventArgs e)
        {
            if (!m_bOnline)
                return;
            CNotifyReadWriteParameter notifyRwParameter = (CNotifyReadWriteParameter)sender;
            if (notifyRwParameter.timeStamp < m_nOnlineProcessingLimitTimeStamp)
                return;

            if (notifyRwParameter.error.errorEnum == RWParameterErrorEnum.TIMEOUT)
            {
                onOnlineModeProblem(COnlineProblemEventArgs.OnlineModeProblemType.ModuleNotRecognized);
            }

            lock (m_onlineReadedParametersList)
            {
                m_onlineReadedParametersList.Add(notifyRwParameter);
            }
        }

        /// <summary>
        /// Processes online values on the worker in this order: snapshot, pause handshake, reset
        /// and pre-read, value assignment, post-read, AP-to-PmA error copying, global validation,
        /// then problem and error handling. A lost server connection is reported but does not stop
        /// processing of values already received.
        /// </summary>
        void processOnlineMode()
        {
            if (!m_bOnline)
                return;

            if (m_ISdcBaseGUI.remoteClientConnection == null)
                return;

            if (!m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
            {
                onOnlineModeProblem(COnlineProblemEventArgs.OnlineModeProblemType.ConnectionLost);
            }

            List<CNotifyReadWriteParameter> parameterList;
            lock (m_onlineReadedParametersList)
            {
                // Returning here happens before the processing flag is set, so an empty round
                // never blocks a pause.
                if (m_onlineReadedParametersList.Count == 0)
                    return;

                // The snapshot keeps only fresh values whose id belongs to the current session.
                // The shared list is cleared in the same locked step.
                parameterList = new List<CNotifyReadWriteParameter>(m_onlineReadedParametersList.Count);
                foreach (CNotifyReadWriteParameter tempRwParameter in m_onlineReadedParametersList)
                {
                    if (tempRwParameter.timeStamp < m_nOnlineProcessingLimitTimeStamp)
                        continue;

                    if (m_DictOnlineCommunicationStringsToParameter.ContainsKey(tempRwParameter.id))
                    {
                        parameterList.Add(tempRwParameter);
                    }
                }

                m_onlineReadedParametersList.Clear();
            }

            // Same handshake as beginDatabaseProcessing. If a pause is active, the snapshot taken
            // above is discarded for this round.
            m_bInDatabaseProcessing = true;
            Thread.MemoryBarrier();

            if (m_nPauseDatabaseProcessing > 0)
            {
                m_bInDatabaseProcessing = false;
                return;
            }

            try
            {
                // One value id can feed several communication parameters, so all of them are
                // collected.
                List<CTV4CommunicationParameter> newCommParameters = new List<CTV4CommunicationParameter>(parameterList.Count);
                foreach (CNotifyReadWriteParameter rwParameter in parameterList)
                {
                    newCommParameters.AddRange(m_DictOnlineCommunicationStringsToParameter[rwParameter.id]);
                }

                // Each parameter's AP parameters are placed directly before it. Every collected
                // parameter must be a key in m_OnlineAPtoPmADict.
                List<CTV4CommunicationParameter> listPreProcessingCommParameters = new List<CTV4CommunicationParameter>(newCommParameters.Count);    // Liste, die alle zu verarbeitenden Parameter und deren AP-Parameter beinhaltet
                foreach (CTV4CommunicationParameter newComParameter in newCommParameters)
                {
                    foreach (CTV4CommunicationParameter onlineCommParameter in m_OnlineAPtoPmADict[newComParameter])
                    {
                        listPreProcessingCommParameters.Add(onlineCommParameter);
                    }
                    listPreProcessingCommParameters.Add(newComParameter);
                }

                // Liste um PreAction auszuführen
                communicationManager.applicationControlManager.invokeObject.invoke(
                    new invokePrePostDelegate(delegate(List<CTV4CommunicationParameter> args)
                        {
                            // Marks the duration of the invoked work so other code can tell that
                            // online processing is running. The finally block clears the mark even
                            // when a step throws.
                            isInOnlineInvoke = true;
                            
                            try
                            {
                                // All parameters are reset before any pre-read, so no pre-read
                                // sees state left from the previous round.
                                foreach (CTV4CommunicationParameter commParameter in args)
                                {
                                    commParameter.reset();
                                }

                                foreach (CTV4CommunicationParameter commParameter in args)
                                {
                                    commParameter.executePreRead();
                                }
                            }
                            finally
                            {
                                isInOnlineInvoke = false;
                            }
                        }), listPreProcessingCommParameters);

                bool bError = false;
                // Assigns values only to parameters whose pre-read succeeded. A transfer error
                // sets bError, which is read after the invoke call returns.
                MethodInvoker actionsAfterProcessingControl = delegate()
                {
                    DateTime now = DateTime.Now;
                    foreach (CNotifyReadWriteParameter rwParameter in parameterList)
                    {
                        List<CTV4CommunicationParameter> pmList = m_DictOnlineCommunicationStringsToParameter[rwParameter.id];
                        foreach (CTV4CommunicationParameter pm in pmList)
                        {
                                if (pm.state != CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED)
                                    continue;

                                if (!rwParameter.error.hasError)
                                {
                                    pm.assignReadedValue(rwParameter.data, getLastDeviceTime(rwParameter, now));
                                }
                                else
                                {
                                    pm.assignTransferError(m_ISdcBaseGUI.getParameterErrorText(rwParameter), getLastDeviceTime(rwParameter, now));
                                    bError = true;
                                }
                            
                        }
                    }
                };
                communicationManager.applicationControlManager.invokeObject.invoke(actionsAfterProcessingControl);

                // Collects only parameters whose transfer outcome was decided, success or failure,
                // followed by their PmA parameters from the session dictionary.
                List<CTV4CommunicationParameter> listPostProcessingCommParameters = new List<CTV4CommunicationParameter>(newCommParameters.Count);  // Liste, die alle erfolgreich verarbeiteten Parameter und deren Pm- und AP-Parameter beinhaltet.
                foreach (CTV4CommunicationParameter newCommuncationParameter in newCommParameters)
                {
                    if (newCommuncationParameter.state == CTV4CommunicationParameter.TStateCommunication.TRANSFER_SUCCEEDED
                        || newCommuncationParameter.state == CTV4CommunicationParameter.TStateCommunication.TRANSFER_FAILED)
                    {
                        listPostProcessingCommParameters.Add(newCommuncationParameter);
                        foreach (CTV4CommunicationParameter onlineCommParameter in CTV4DatabaseFunctions.getPmAs(newCommuncationParameter, m_OnlineCommParametersDict.Values))
                        {
                            listPostProcessingCommParameters.Add(onlineCommParameter);
                        }

                            
                    }
                }

                    communicationManager.applicationControlManager.invokeObject.invoke(
                        new invokePrePostDelegate(delegate(List<CTV4CommunicationParameter> args)
                            {
                                isInOnlineInvoke = true;
                                
                                try
                                {
                                    foreach (CTV4CommunicationParameter commParameter in args)
                                    {
                                        commParameter.executePostRead();

                                        // Parameters with no communication item of their own are
                                        // marked assigned at the current time once their post-read
                                        // has run.
                                        if (string.IsNullOrEmpty(commParameter.parameter.communicationItem))
                                            commParameter.changeToAssigned(DateTime.Now);
                                    }
                                }
                                finally
                                {
                                    isInOnlineInvoke = false;
                                }
                            }), listPostProcessingCommParameters);

                // Runs on the worker thread, not through the invoke object.
                CTV4DatabaseFunctions.setPmAErrorMessagesOnAPErrors(m_OnlineCommParametersDict, DateTime.Now);

                    // The database's communication action flags are combined with OnlineRead for
                    // validation.
                    communicationManager.applicationControlManager.invokeObject.invoke(new invokeGlobalValidateDelegate(m_OnlineDatabaseFunctions.executeGlobalValidate), m_OnlineDatabaseFunctions.getCommunicationTV4Action() | TTV4Action.OnlineRead);


                foreach (CTV4CommunicationParameter commParameter in listPostProcessingCommParameters)
                {
                        // A failed post-function on a parameter with statusFlag set is reported as
                        // an abnormal condition.
                        if (commParameter.state == CTV4CommunicationParameter.TStateCommunication.POST_FUNCTION_FAILED && commParameter.parameter.statusFlag)
                            onOnlineModeProblem(COnlineProblemEventArgs.OnlineModeProblemType.AbnormalCondition);
                }

                // Any transfer error takes the application offline when stopOnlineModeOnError is
                // set.
                if (bError && applicationControlManager.stopOnlineModeOnError)
                {
                    applicationControlManager.goOffline();
                }
            }
            finally
            {
                // Clearing the flag in finally lets a waiting pauseDatabaseProcessing continue
                // even after an exception.
                m_bInDatabaseProcessing = false;
            }
        }

        /// <summary>
        /// Reports one problem at a time. While a report is pending, further problems are dropped.
        /// The flag is cleared inside the posted delegate once the handlers have run. The handler
        /// is copied before the null check because subscribers may change before the delegate runs.
        /// </summary>
        internal void onOnlineModeProblem(COnlineProblemEventArgs.OnlineModeProblemType a_onlineModeProblemType)
        {
            if (m_bInOnlineModeProblem)
                return; 

            m_bInOnlineModeProblem = true;

            if (onlineModeProblemEvent != null)
            {
                communicationManager.applicationControlManager.invokeObject.beginInvoke(
                    new Action(
                        delegate
                        {
                            EventHandler<COnlineProblemEventArgs> tempOnlineModeProblemEvent = onlineModeProblemEvent;
                            if (tempOnlineModeProblemEvent != null)
                                tempOnlineModeProblemEvent(this, new COnlineProblemEventArgs(a_onlineModeProblemType));
                            m_bInOnlineModeProblem = false;
                        } ));
            }
        }

        internal event EventHandler<COnlineProblemEventArgs> onlineModeProblemEvent;
 

        /// <summary>
        /// Sets the progress count before the null and empty checks, so an empty job contributes
        /// nothing to the progress formula. Starts the group, then polls until the server reports
        /// 100%. A stop request aborts and clears the group and is consumed. On completion the
        /// group is cleared and the online limit is raised to the newest timestamp. For example,
        /// timestamps 100, 250 and 180 give 250, if the limit was lower.
        /// </summary>
        void doAsyncGroupAction(IList<CReadWriteParameter> a_readWriteParameters, bool a_bWrite, string a_strAction, out bool a_bTerminatedByUser, object a_tag)
        {
            a_bTerminatedByUser = false;
            m_nCurrentProgressInPercent = 0;

            m_nProgressCount = a_readWriteParameters == null ? 0 : a_readWriteParameters.Count;

            if (a_readWriteParameters == null)
                return;

            if (a_readWriteParameters.Count == 0)
                return;

            if (a_bWrite)
                m_ISdcBaseGUI.remoteClientConnection.writeGroupAsync(GROUP_NAME, a_readWriteParameters);
            else
                m_ISdcBaseGUI.remoteClientConnection.readGroupAsync(GROUP_NAME, a_readWriteParameters);

            byte bProgessInPercent = 0;
            do
            {
                if (stopCommunication)
                {
                    m_ISdcBaseGUI.remoteClientConnection.abortAsyncGroupAction(GROUP_NAME);
                    m_ISdcBaseGUI.remoteClientConnection.clearGroup(GROUP_NAME);
                    stopCommunication = false;
                    a_bTerminatedByUser = true;
                    return;
                }
                // Sleeps before each poll, so even a group that finishes immediately takes at
                // least one interval.
                Thread.Sleep(m_nUpdateTime);
                RWParameterErrorEnum eRetVal;
                m_ISdcBaseGUI.remoteClientConnection.getAsyncGroupState(GROUP_NAME, out eRetVal, out bProgessInPercent);
                // Progress is reported only when the percentage changes, with the first parameter
                // found in error, if any.
                if (m_nCurrentProgressInPercent != bProgessInPercent)
                {
                    m_nCurrentProgressInPercent = bProgessInPercent;
                    bool bError = false;
                    TParameterErrorInfo asyncError = TParameterErrorInfo.NO_ERROR;
                    foreach (CReadWriteParameter rwParameter in a_readWriteParameters)
                    {
                        if (rwParameter.error.hasError)
                        {
                            bError = true;
                            asyncError = rwParameter.error;
                            break;
                        }
                    }

                    threadOnProgressChanged(a_strAction, bError ? asyncError : TParameterErrorInfo.NO_ERROR, a_tag);
                }
            }
            while (bProgessInPercent < 100);

            m_ISdcBaseGUI.remoteClientConnection.clearGroup(GROUP_NAME);

            foreach (CReadWriteParameter rw in a_readWriteParameters)
            {
                if (m_nOnlineProcessingLimitTimeStamp < rw.timeStamp)
                    m_nOnlineProcessingLimitTimeStamp = rw.timeStamp;
            }
        }

        /// <summary>
        /// Returns the error of the first parameter that has one, or NO_ERROR when none do.
        /// </summary>
        TParameterErrorInfo getParameterWithError(IList<CReadWriteParameter> a_readWriteParameters)
        {
            CReadWriteParameter rwParameter = a_readWriteParameters.FirstOrDefault((rwParameter1) => rwParameter1.error.hasError);
            if (rwParameter == null)
                return TParameterErrorInfo.NO_ERROR;
            return rwParameter.error;
        }

        /// <summary>
        /// Acts only while the worker runs: it requests the stop without waiting, blocks until the
        /// thread ends, and then disposes the interface.
        /// </summary>
        public void Dispose()
        {
            if (isRunning)
            {
                stopThread(); // Async
                waitForTerminate(); // Sync
                if (m_ISdcBaseGUI as IDisposable != null)
                {
                    (m_ISdcBaseGUI as IDisposable).Dispose();
                }
            }
        }
    }
}
