namespace IXRIRIO.TrovisView4Logic {
    using IXRIRIO.CoreDatabaseLogic;
    using IXRIRIO.CoreObjects;
    using IXRIRIO.PureBaseTools;
    using IXRIRIO.BaseInterfacesAndTypes;
    using IXRIRIO.TV4Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// Base class for most communication commands. Should not be used directly.
    /// </summary>
    internal abstract class CTV4BaseCommunicationCommand {
        /// <summary>
        /// m_databaseFunctions is the protected attribute used to hold an initialized
        /// class CTv4DatabaseFunctions in instans of this class.
        /// CTv4DatabaseFunctions is used for database functions in communication, like
        /// representation of commands in system database tables, etc...
        /// </summary>
        private CTV4DatabaseFunctions m_databaseFunctions;

        /// <summary>
        /// Bool if communication is terminated by user
        /// </summary>
        protected bool m_bTerminatedByUser = false;

        /// <summary>
        /// bool if communication is not started by user because of not connected device
        /// </summary>
        protected bool m_bNotStartedByUser = false;

        /// <summary>
        /// Method that is called when command has ended (ASYNC mode)
        /// </summary>
        private asyncCommunicationDelegate m_callback = null;

        /// <summary>
        /// Flag, if event CommunicationCommandStart is already fired for this command
        /// </summary>
        private Boolean m_bFiredCommunicationCommandStart;

        /// <summary>
        /// Delegate to execute the pre/post functions of directories
        /// </summary>
        internal delegate void executeDirectoryPrePostDelegate(IList<IBaseTreeNode> a_NodeList, CTV4DatabaseFunctions.TPrePostFunction a_prePostFunction, TTV4Action a_tv4Action);

        /// <summary>
        /// Delegate to execute the global post write function
        /// </summary>
        internal delegate void executeGlobalPostWriteDelegate(IList<CTV4CommunicationParameter> a_parameterList, TTV4Action a_tv4Action);

        /// <summary>
        /// Delegate to execute the global pre write function
        /// </summary>
        internal delegate bool executeGlobalPreWriteDelegate(IList<CTV4CommunicationParameter> a_parameterList, TTV4Action a_tv4Action);

        /// <summary>
        /// Delegate to execute the global validate function
        /// </summary>
        internal delegate void executeGlobalValidateDelegate(TTV4Action a_tv4Action);

        /// <summary>
        /// Delegate to execute the pre/post functions of parameters
        /// </summary>
        internal delegate void executeParameterPrePostFunctionsDelegate(ICollection<IBaseTreeNode> a_NodeList, COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParameters, CTV4DatabaseFunctions.TPrePostFunction a_prePostFunction, bool a_bAbortOnError, bool a_bRekursivOnDirectories, TTV4Action a_tv4Action);

        /// <summary>
        /// Has to be implemented in derived classes, in this method the execution of the
        /// communication command is done, in case of data mismatch, this method can
        /// complete with a_bRequeue = true (necessary because of termination restrictions
        /// of method in own method)
        /// </summary>
        /// <param name="a_bVersionConverted">
        /// is version converted while execution this command;
        /// used for optimization (useful to first read status results and version in a group)
        /// </param>
        /// <param name="a_bRequeue">has the command to be requeued?</param>
        /// <returns>execution succeeded?</returns>
        internal abstract Boolean execute(out Boolean a_bVersionConverted, out Boolean a_bRequeue);

        /// <summary>
        /// must be set from outside the command e.g. to save infos to recover entered parameter values
        /// after connection errors are fixed. These infos are contained in the <see cref="CConverVersionEventArgs"/>
        /// that is fired in case of version errors through <see cref="CConverVersionDelegate"/>.
        /// </summary>
        internal Object tag { get; private set; }

        /// <summary>
        /// Is communication terminated by user?
        /// </summary>
        internal bool isTerminatedByUser {
            get { return m_bTerminatedByUser; }
        }

        /// <summary>
        /// Is communication not started by user because of not connected device?
        /// </summary>
        internal bool isNotStartedByUser {
            get { return m_bNotStartedByUser; }
        }

        /// <summary>
        /// contains the command
        /// </summary>
        internal TCommunicationCommand command { get; private set; }

        /// <summary>
        /// contains the command arguments
        /// </summary>
        internal Object[] commandArgs { get; private set; }

        /// <summary>
        /// is this the final step, should the event CommunicationCommandEnd be fired after
        /// this command?
        /// </summary>
        internal Boolean isFinalStep { get; private set; }

        /// <summary>
        /// flag if event CommunicationCommandStartEvent should be fired
        /// </summary>
        protected bool fireCommunicationCommandStartEvent { get; set; }

        #region public properties
        /// <summary>
        /// Method that is called when command has ended (ASYNC mode)
        /// </summary>
        public asyncCommunicationDelegate callback {
            get { return m_callback; }
        }

        /// <summary>
        /// Provides a unique key in combination with object type.
        /// Used by CConnectionManager
        /// </summary>
        public virtual Guid guid {
            get { return m_guid; }
        }
        #endregion

        #region internal properties

        /// <summary>
        /// Return protected attribute m_databaseFunctions
        /// </summary>
        internal CTV4DatabaseFunctions databaseFunctions {
            get { return m_databaseFunctions; }
        }
        #endregion

        #region protected properties
        /// <summary>
        /// CommunicationThread to execute benefit commands
        /// </summary>
        protected CTV4CommunicationThread communicationThread { get; private set; }

        /// <summary>
        /// Stays Guid.Empty until connectToDevice stores a device guid. disconnectFromDevice passes
        /// this value to the connection manager, so it has to be set first.
        /// </summary>
        protected Guid m_guid = Guid.Empty;
        #endregion

        /// <summary>
        /// This constructor intialize a class CTV4BaseCommunicationCommand
        /// </summary>
        /// <param name="a_command"></param>
        /// <param name="a_commandArgs"></param>
        /// <param name="a_bIsFinalStep"></param>
        internal CTV4BaseCommunicationCommand(TCommunicationCommand a_command, Object[] a_commandArgs, Boolean a_bIsFinalStep) {
            // Synchronous form: there is no callback and no tag, so tag stays null for version
            // conversion and for the thread calls.
            initInternal(null, a_command, a_commandArgs, a_bIsFinalStep, null);
        }

        /// <summary>
        /// This constructor intialize a class CTV4BaseCommunicationCommand
        /// </summary>
        /// <param name="a_callback"></param>
        /// <param name="a_command"></param>
        /// <param name="a_commandArgs"></param>
        /// <param name="a_bIsFinalStep"></param>
        internal CTV4BaseCommunicationCommand(asyncCommunicationDelegate a_callback, TCommunicationCommand a_command, Object[] a_commandArgs, Boolean a_bIsFinalStep, Object a_tag) {
            initInternal(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag);
        }

        /// <summary>
        /// Is called when command is added to communication thread;
        /// set communication thread, initialize database functions
        /// </summary>
        /// <param name="a_communicationThread"></param>
        public void init(CTV4CommunicationThread a_communicationThread) {
            communicationThread = a_communicationThread;
            // Must run before execute. databaseFunctions and applicationControlManager both go
            // through communicationThread, so calling them earlier throws a
            // NullReferenceException. A new CTV4DatabaseFunctions is built each time init is
            // called.
            m_databaseFunctions = new CTV4DatabaseFunctions { database = communicationThread.communicationManager.applicationControlManager.database };
        }

        /// <summary>
        /// local reference to communicationthread.CTV4BaseCommunicationCommand
        /// </summary>
        protected CTV4ApplicationControlManager applicationControlManager {
            get { return communicationThread.applicationControlManager; }
        }

        /// <summary>
        /// Initialize template parameter and flags
        /// </summary>
        /// <param name="a_callback"></param>
        /// <param name="a_command"></param>
        /// <param name="a_commandArgs"></param>
        /// <param name="a_bIsFinalStep"></param>
        private void initInternal(asyncCommunicationDelegate a_callback, TCommunicationCommand a_command, Object[] a_commandArgs, Boolean a_bIsFinalStep, Object a_tag) {
            m_callback = a_callback;
            // Derived commands can clear this before fireCommunicationCommandStart runs to
            // suppress the start event.
            fireCommunicationCommandStartEvent = true;
            command = a_command;
            commandArgs = a_commandArgs;
            isFinalStep = a_bIsFinalStep;
            tag = a_tag;
        }

        /// <summary>
        /// Convert the version of the device. This can be necessary if:
        /// 1. Communication with device initial made and version in device is converted while communication
        /// 2. command is executed on a unequal device dataset
        /// initially a version check is done for the device -> if unequal, a version
        /// convert has to be done
        /// </summary>
        /// <param name="a_nVersionIndexTo">target version index of version conversion</param>
        /// <param name="a_bWasDataModified">was also data modified?</param>
        /// <returns>is the conversion successfull?</returns>
        protected bool onConvertVersion(Int32 a_nVersionIndexTo, bool a_bWasDataModified) {
            // Handlers of the convert event must set e.converted. If no handler does, the result
            // is whatever CConverVersionEventArgs sets by default.
            CConverVersionEventArgs e = new CConverVersionEventArgs(a_nVersionIndexTo, a_bWasDataModified, applicationControlManager, tag);
            communicationThread.communicationManager.invokeConvertVersionEvent(this, e);
            return e.converted;
        }

        protected void connectToServer() {
            // The first connection sets up the server link. Later calls only push the current
            // communication parameters to the existing connection.
            if (!communicationThread.threadIsServerConnected) {
                communicationThread.threadConnectToServer(m_databaseFunctions, tag);
            } else {
                communicationThread.threadSetCommunicationParameters(m_databaseFunctions);
            }
        }

        /// <summary>
        /// Fire CommunicationCommandStart event
        /// </summary>
        protected void fireCommunicationCommandStart() {
            // The guard flag is set even when fireCommunicationCommandStartEvent is false. After
            // the first call, the event can no longer fire for this instance, whatever the flag
            // says later.
            if (!m_bFiredCommunicationCommandStart) {
                m_bFiredCommunicationCommandStart = true;
                if (fireCommunicationCommandStartEvent) {
                    // The wait handle is passed to the handlers, but this method never waits on
                    // it.
                    AutoResetEvent autoResetEvent = new AutoResetEvent(false);
                    communicationThread.communicationManager.invokeCommunicationCommandStartEvent(this,
                        new CCommunicationCommandStartEventArgs(autoResetEvent));
                }
            }
        }

        /// <summary>
        /// If device is not connected, connects to server and connects to device; set device guid;
        /// provides benefit communication after a disconnect from server
        /// </summary>
        /// <returns>Returns false if connection to device is already opened, otherwise if connection open was successful, true.</returns>
        protected Boolean connectToDevice(System.Guid a_guid) {
            // The guid is stored before any connection attempt. A later disconnectFromDevice then
            // refers to this device even if connecting fails.
            m_guid = a_guid;
            if (!communicationThread.threadIsServerConnected) {
                connectToServer();
            }
            // Checked again because connectToServer may have failed. With no server link, nothing
            // is registered with the connection manager.
            if (!communicationThread.threadIsServerConnected) {
                return false;
            }
            // The device link is already open, so the command is registered as a non-opening user
            // and the result is false. Callers must not read false as a failure only.
            if (communicationThread.isDeviceConnectionOpen) {
                communicationThread.connectionManager.connected(a_guid, false);
                return false;
            }
            communicationThread.threadConnectToDevice(m_databaseFunctions, tag);
            communicationThread.connectionManager.connected(a_guid, true);
            return true;
        }

        /// <summary>
        /// If two different tabs use the same device, after one tab is finished the connection should not
        /// be closed, because then the other tab has to connect again. After the last tab executes
        /// the command, the device connection can be closed (without such a check, the emitted commands
        /// would continue to lock the device in case of device communication while an errorless execution, but
        /// there should not be a close connection because of the device is still used by the other tab).
        /// If a group command fails, the "Close Connection" flag is set to true. The current time is
        /// assigned to the failure. But maybe, the successfull command is executed after the failed one.
        /// So there should not be closed after the error concerns the current device.
        /// </summary>
        protected void disconnectFromDevice() {
            // The connection manager decides whether this was the last user of m_guid. The device
            // link is closed only then, and only if it is still open.
            if (communicationThread.connectionManager.disconnect(m_guid)) {
                if (communicationThread.isDeviceConnectionOpen) {
                    communicationThread.threadDisconnectFromDevice(tag);
                }
            }
        }        

        /// <summary>
        /// Checks if device version and status are okay;
        /// Reads dependet parameters first, so the parameters that are checking can have a dependity for
        /// choosing a parameter (non equal datasets) there
        /// </summary>
        /// <returns>Enum value, of successfull else version mismatch or communication error</returns>
        protected CommunicationResultType checkVersionAndStatusParams() {
            // The dataset is marked inconsistent before any device value is read. It stays marked
            // if the version or status check fails or throws.
            applicationControlManager.setInconsistentDeviceDataset();
            CommunicationResultType cre = checkVersionParameter();
            // The status is read only after the version is accepted. VERSION_CONVERTED and errors
            // are returned without a status read.
            if (cre == CommunicationResultType.NO_ERROR) {
                return checkStatusParameter();
            } else {
                return cre;
            }
        }
        
        /// <summary>
        /// private helper method, that is called for autoDep hierarchies and collects
        /// all from the accoording hierarchy dependet parameters;
        /// this method makes it possible to choose a directory for communication.
        /// All substructure (parameter) will then be collected in one command too.
        /// This means, also different directory-branches will be addedby one command to
        /// the accoording _TODEVICE vectors.
        /// </summary>
        /// <param name="a_nodeToCheck"></param>
        /// <param name="a_autoDepNodes"></param>
        /// <param name="a_bWrite"></param>
        /// <param name="a_bRekursivOnSubdirectories"></param>
        protected void addAutoDepParametersForTreeNode (IBaseTreeNode a_nodeToCheck,
            HashSet <IBaseTreeNode> a_autoDepNodes, Boolean a_bWrite, Boolean a_bRekursivOnSubdirectories) {
            IEnumerable <IBaseTreeNode> treeNodes = null;            
            // Directory: takes all nodes below it (subdirectories only when
            // a_bRekursivOnSubdirectories is set), plus the directory itself and every parent up
            // to the root. The dependencies of enclosing directories are then collected too.
            if (a_nodeToCheck.treeItemType == TTreeItemTypes.Directory) {                
                treeNodes = ((CTV4DirectoryTreeNode)a_nodeToCheck).getAllTreeNodesInDirectory (a_bRekursivOnSubdirectories);
                List <IBaseTreeNode> tempList = new List <IBaseTreeNode> ();
                do {
                    tempList.Add (a_nodeToCheck);
                    a_nodeToCheck = a_nodeToCheck.parentDirectoryTreeNode;
                } while (a_nodeToCheck != null);
                treeNodes = tempList.Concat (treeNodes); // ordered from root directory to specified directory
            } else if (a_nodeToCheck.treeItemType == TTreeItemTypes.Parameter) {
                // In GUI mode a parameter pulls in its sibling nodes (non-recursive). Outside GUI
                // mode, only the parameter and its parents are used.
                if (applicationControlManager.isInGUIMode) {
                    treeNodes = ((CTV4DirectoryTreeNode)a_nodeToCheck.parentDirectoryTreeNode).getAllTreeNodesInDirectory (false);
                } else {
                    treeNodes = new IBaseTreeNode []{ }; // this is for autoDep dependity computation in tests
                }                
                List <IBaseTreeNode> tempList = new List <IBaseTreeNode> ();
                do {
                    tempList.Add (a_nodeToCheck);
                    a_nodeToCheck = a_nodeToCheck.parentDirectoryTreeNode;
                } while (a_nodeToCheck != null);
                treeNodes = tempList.Concat (treeNodes); // ordered from root directory to specified parameter
            } else {
                // Other node types contribute nothing, and a_autoDepNodes is left unchanged.
                return;
            }            
            
            foreach (IBaseTreeNode nodeInRoot in treeNodes) {
                IEnumerable <IBaseParameter> autoDepParameters;
                // A write collects only WRITE dependencies. A read collects READ dependencies,
                // plus VISIBLE and LOCKED ones when in GUI mode.
                if (a_bWrite) {
                    autoDepParameters = databaseFunctions.database.currentTreeTable.getDependentParameters ("WRITE", nodeInRoot.id, TDependencyResolveFlags.AllPossibleDependencies);
                } else {
                    autoDepParameters = databaseFunctions.database.currentTreeTable.getDependentParameters ("READ", nodeInRoot.id, TDependencyResolveFlags.AllPossibleDependencies);
                    if (applicationControlManager.isInGUIMode) { // add visibility and lockedness parameters, only for GUI
                        autoDepParameters = autoDepParameters.Concat (databaseFunctions.database.currentTreeTable.getDependentParameters ("VISIBLE", nodeInRoot.id, TDependencyResolveFlags.AllPossibleDependencies));
                        autoDepParameters = autoDepParameters.Concat (databaseFunctions.database.currentTreeTable.getDependentParameters ("LOCKED", nodeInRoot.id, TDependencyResolveFlags.AllPossibleDependencies));
                    }
                }
                foreach (IBaseParameter autoDepParameter in autoDepParameters) {
                    foreach (IBaseTreeNode autoDepNode in databaseFunctions.database.currentTreeTable.getParameterTreeNodes (autoDepParameter) ?? new IBaseTreeNode[0]) {
                        // a_autoDepNodes accumulates across calls. The Contains check keeps a node
                        // that is reached from several parameters in the set only once.
                        if (!a_autoDepNodes.Contains (autoDepNode)) {
                            a_autoDepNodes.Add (autoDepNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// set version result beginning with versioncheck parameter
        /// - no version parameter defined -> read only communication mode -> no checking (check version is true)
        /// - read flag se -> check version is true
        /// - version read from device (version of device > 0) and version parameter read flag is unset -> a read only command
        /// is executed. There is no equality check as the device has to be read anyway. The parameters are read in right version mode.
        /// </summary>
        /// <returns>version fits or version mismatch</returns>
        private CommunicationResultType checkVersionParameter() {
            // With no version parameter, or one that is not flagged for reading, the device is
            // accepted without reading anything.
            if (m_databaseFunctions.database.currentMainTable.versionParameter == null) {
                // if no version parameter is set, communication is always enabled, as engineer decided, 
                // that version check is not necessary
                return CommunicationResultType.NO_ERROR; 
            }
            if (!m_databaseFunctions.database.currentMainTable.versionParameter.readFlag) {
                return CommunicationResultType.NO_ERROR; 
            }
            // Captured before the version read, because reading may change the modified state. The
            // captured value decides both the compatibility check and whether the conversion
            // reports modified data.
            Boolean bDataSetModified = applicationControlManager.isModified(); // save old data set modification flag
            
            // READ version parameter
            CommunicationResultType cre = readParametersInternal (m_databaseFunctions.database.currentTreeTable.getParameterTreeNodes (
                m_databaseFunctions.database.currentMainTable.versionParameter),
                CTV4LanguageManager.languageManager.getString ("text_CheckVersion"), true, null);
            if (cre != CommunicationResultType.NO_ERROR) {
                return cre;
            }

            // PARSEINT
            Int32 nVersionIndex = m_databaseFunctions.database.currentMainTable.versionParameter.intValue;
                        
            // if the device is read (version index 0) or the version index is in the version compatibililty range, the version
            // will be accepted, too.
            if (!m_databaseFunctions.database.versionTable.isVersionInCurrentVersionRange (nVersionIndex)) {
                // Whether the entry assembly is marked beta changes which version index counts as
                // fitting or compatible.
                Boolean bIsBeta = BetaVersionAttribute.isAssemblyBeta (Assembly.GetEntryAssembly ());
                Int32 nFittingVersionIndex = m_databaseFunctions.database.versionTable.getFittingVersionIndex(nVersionIndex, bIsBeta);
                // A negative index means no fitting version. A version inside the compatibility
                // range is then accepted as it is, with no conversion.
                if (nFittingVersionIndex < 0) {
                    if (m_databaseFunctions.database.versionTable.isVersionInCurrentVersionCompatibilityRange(nVersionIndex)) {
                        applicationControlManager.onCompatibilityRangeUsed();
                        return CommunicationResultType.NO_ERROR;
                    }
                    nFittingVersionIndex = m_databaseFunctions.database.versionTable.getCompatibleVersionIndex(nVersionIndex, bIsBeta);
                }
                if (nFittingVersionIndex >= 0) {
                    // The second argument is true only when the dataset had no unsaved changes. A
                    // version that is not convertible under that condition raises an exception
                    // instead of returning a result.
                    if (!m_databaseFunctions.database.versionTable.isVersionCompatible (nFittingVersionIndex, bDataSetModified == false)) {
                        throw new Exception (CTV4LanguageManager.languageManager.getString ("error_VersionNotConvertable"));
                    } else {
                        // clear communication queue, close device connection
                        communicationThread.threadClearQueue ();
                        disconnectFromDevice ();

                        // convert version
                        if (onConvertVersion (nFittingVersionIndex, bDataSetModified == true)) {
                            return CommunicationResultType.VERSION_CONVERTED;
                        } else {
                            return CommunicationResultType.ERROR;
                        }
                    }
                }
                // no fitting version was found, the device version could not be converted
                if (!String.IsNullOrEmpty (m_databaseFunctions.database.currentMainTable.invalidVersion)) {
                    throw new Exception (m_databaseFunctions.database.currentMainTable.invalidVersion);
                }
                throw new Exception (CTV4LanguageManager.languageManager.getString ("error_NoFittingVersion"));
            }
            return CommunicationResultType.NO_ERROR;
        }

        /// <summary>
        /// Read a list of parameters 
        /// ACHTUNG: a_parameterTreeNodes FOR SOME REASON IS UNORDERED at this place (can be used in derived methods ..., Hash/Dictionary/HashSet/List)
        /// </summary>
        /// <param name="a_parameterTreeNodes">The parameters that have to be read.</param>
        /// <param name="a_strMessageText"></param>
        /// <param name="a_bIncompatibleMessage">Different error message on incorrect version</param>
        /// <param name="a_parametersNotToRead">Parameters that are excluded from reading</param>
        /// <returns></returns>
        protected CommunicationResultType readParametersInternal (ICollection <IBaseTreeNode> a_parameterTreeNodes,
            string a_strMessageText, Boolean a_bIncompatibleMessage, IEnumerable <IBaseParameter> a_parametersNotToRead) {
            
            // An empty list returns before the database lock is taken, so endDatabaseProcessing is
            // never called for it.
            if (a_parameterTreeNodes.Count == 0) {
                return CommunicationResultType.NO_ERROR;
            }
            // If the database cannot be locked, DATABASE_LOCKED is returned and nothing is read.
            // The finally block below is not reached in that case.
            if (!communicationThread.beginDatabaseProcessing ()) {
                return CommunicationResultType.DATABASE_LOCKED;
            }         
            try {
                TTV4Action tv4Action = databaseFunctions.getCommunicationTV4Action ();
                                
                // eliminate parameters
                if (a_parametersNotToRead != null) {
                    // The matches are copied with ToList so that removing from the collection does
                    // not break the enumeration. The caller's collection is changed by this
                    // removal.
                    foreach (IBaseTreeNode tn in a_parameterTreeNodes.Where (tn => a_parametersNotToRead.Contains(tn.treeItemParameter)).ToList()) {
                        a_parameterTreeNodes.Remove (tn);
                    }
                }

                /*
                 * create communication parameters (including aps)
                 */ 
                // generate dict from parameters
                COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> commParametersDict =
                    CTV4DatabaseFunctions.generateCommParametersDict (a_parameterTreeNodes, CTV4DatabaseFunctions.TCommunicationType.read,
                        true, databaseFunctions.getCommunicationDataSource (), false);
                // add dependet S/Z parameters to the dict
                CTV4DatabaseFunctions.addAllAPsToCommParametersDict (commParametersDict, CTV4DatabaseFunctions.TCommunicationType.read, databaseFunctions.getCommunicationDataSource ());
                // eliminate parameters (again, remove APs of parameterTreeNodesNotToRead)
                if (a_parametersNotToRead != null) {
                    // Removed a second time because adding the APs can bring excluded parameters
                    // back into the dictionary.
                    foreach (IBaseParameter p in a_parametersNotToRead) {
                        if (commParametersDict.ContainsKey (p)) {
                            commParametersDict.Remove (p);
                        }
                    }
                }

                // Pre-read functions run through the application's invoke object. The two true
                // flags are abortOnError and recursion into directories.
                communicationThread.communicationManager.applicationControlManager.invokeObject.invoke (
                    new executeParameterPrePostFunctionsDelegate (databaseFunctions.executeParameterPrePostFunctions),
                    new object[] { a_parameterTreeNodes, commParametersDict, CTV4DatabaseFunctions.TPrePostFunction.preReadAction, true, true, tv4Action });
                foreach (CTV4CommunicationParameter cp in commParametersDict.Values) {
                    // Every entry, including added APs, must have reached PRE_FUNCTION_SUCCEEDED.
                    // Otherwise no device transfer happens at all.
                    if (cp.state != CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED) {
                        // one pre function of pars or APs failed
                        return CommunicationResultType.ERROR;
                    }
                }
                
                /*
                * invoke the communication using the aps and s/z
                */
                
                // generate dict for communication and dict for the results and write the results in the associated communication parameter
                // key = communicationString (colon separated), value = all parameters owning the communicationString
                COrderdDictionary<String, List<CTV4CommunicationParameter>> dictCommunicationStringsToParameter =
                    CTV4DatabaseFunctions.generateCommStringsDict (commParametersDict.Values, true);

                // Several parameters can share one communication string. Each string is read from
                // the device only once and its value is handed to all owners.
                ICollection<String> rwCommunicationStrings = dictCommunicationStringsToParameter.Keys;

                // create the corresponding rw-class
                List<CReadWriteParameter> rwParameters = new List<CReadWriteParameter> (rwCommunicationStrings.Count);
                foreach (String communicationString in rwCommunicationStrings) {
                    rwParameters.Add (new CReadWriteParameter () {
                        id = communicationString
                    });
                }
                
                // Execute transfer
                communicationThread.threadRead (rwParameters, a_strMessageText, out m_bTerminatedByUser, tag);
                // A user abort returns ERROR before any value is assigned, so parameters keep
                // their previous values.
                if (m_bTerminatedByUser) {
                    return CommunicationResultType.ERROR;
                }

                // Check errors
                foreach (CReadWriteParameter rwParameter in rwParameters) {
                    // The first faulty item throws and ends the whole read. With
                    // a_bIncompatibleMessage set, every error except checksum and unknown errors
                    // gets the incompatible-device text in front.
                    if (rwParameter.error.hasError) {
                        // all errors exept of incompatibility and unknown errors are reported
                        if (!a_bIncompatibleMessage || rwParameter.error.errorEnum == RWParameterErrorEnum.WRONG_PARAMETER_LIST_CHECKSUM || rwParameter.error.errorEnum == RWParameterErrorEnum.UNKNOWN_PARAMETER_ERROR) {
                            throw new Exception (communicationThread.threadGetParameterError(rwParameter));
                        } else {
                            throw new Exception (CTV4LanguageManager.languageManager.getString ("error_IncompatibleDevice") + Environment.NewLine + communicationThread.threadGetParameterError(rwParameter));
                        }
                    }
                }

                // distribute the read values amongst all the PARs
                MethodInvoker del = delegate()
                {
                    // One timestamp is taken for the whole batch and passed as the fallback to
                    // getLastDeviceTime.
                    DateTime now = DateTime.Now;
                    foreach (CReadWriteParameter rwParameter in rwParameters)
                    {
                        foreach (CTV4CommunicationParameter ctv4cp in dictCommunicationStringsToParameter[rwParameter.id])
                        {
                            ctv4cp.assignReadedValue (rwParameter.data, communicationThread.getLastDeviceTime (rwParameter, now));
                        }
                    }
                    
                    // parameters without communication item take over the state of the transfer
                    foreach (CTV4CommunicationParameter ctv4cp in commParametersDict.Values) {
                        // Parameters with no communication item are never transferred. Their state
                        // only follows the transfer, and changeToAssigned changes it only if their
                        // pre function succeeded.
                        if (String.IsNullOrEmpty (ctv4cp.communicationItem)) {
                            if (m_bTerminatedByUser) {
                                ctv4cp.transferAbort ();
                            } else {
                                ctv4cp.changeToAssigned (DateTime.Now);
                            }
                        }
                    }
                };
                // Value distribution runs through the same invoke object as the pre and post
                // functions.
                communicationThread.communicationManager.applicationControlManager.invokeObject.invoke (del);

                // execute post read functions for s/z pars
                communicationThread.communicationManager.applicationControlManager.invokeObject.invoke (
                    new executeParameterPrePostFunctionsDelegate (databaseFunctions.executeParameterPrePostFunctions),
                    new object[] { a_parameterTreeNodes, commParametersDict, CTV4DatabaseFunctions.TPrePostFunction.postReadAction, true, true, tv4Action });

                // Any parameter not reaching POST_FUNCTION_SUCCEEDED makes the read fail,
                // including one whose transfer never succeeded.
                foreach (CTV4CommunicationParameter cp in commParametersDict.Values) {
                    if (cp.state != CTV4CommunicationParameter.TStateCommunication.POST_FUNCTION_SUCCEEDED) {
                        // one post function of pars or APs failed
                        return CommunicationResultType.ERROR;
                    }
                }
                return CommunicationResultType.NO_ERROR;
            } finally {
                // Releases the database lock on every path after beginDatabaseProcessing
                // succeeded, including exceptions.
                communicationThread.endDatabaseProcessing ();
            }
        }

        /// <summary>
        /// Checks the status parameter of the device
        /// </summary>
        /// <returns>Successfull, not equal version or communication status error.</returns>
        private CommunicationResultType checkStatusParameter() {            
            // Passes false, so status read errors are reported without the incompatible-device
            // prefix.
            return readParametersInternal (databaseFunctions.getStatusTreeNodes (), CTV4LanguageManager.languageManager.getString ("text_CheckStatus"), false, null);
        }        
    }
}
