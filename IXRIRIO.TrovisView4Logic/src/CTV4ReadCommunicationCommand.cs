/*
 * Reads parameter values from the device for a selection of tree nodes and writes the results back
 * into the database. execute connects under a per-instance guid, optionally checks version and
 * status, and reads auto-dependent parameters. It then builds communication parameters and runs
 * pre-read functions. For the device read it releases the database, then takes it back to assign
 * values or errors through the UI invoke object, transfers SIFs and runs post-read functions. A
 * locked database sets the requeue flag, and after the connect every exit ends database processing
 * and disconnects. Read errors end in an exception unless they are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using System.Diagnostics;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TrovisView4Logic
{
    class CTV4ReadCommunicationCommand : CTV4BaseCommunicationCommand
    {
        /// <summary>
        /// Readonly instance field set by Guid.NewGuid, so each command instance has its own guid;
        /// it serves both as the base m_guid and as the guid the device connection is opened with.
        /// </summary>
        private readonly Guid READ_COMMAND_GUID = Guid.NewGuid();
        private List<IBaseTreeNode> m_NodeList;
        /// <summary>
        /// Defaults used by the short constructor: the status is checked, subdirectories are read
        /// recursively and read errors end in an exception.
        /// </summary>
        private Boolean m_bCheckStatus = true;
        private Boolean m_bRekursivOnSubdirectories = true;
        private Boolean m_bIgnoreCommExceptions = false;

        public IList<IBaseTreeNode> nodeList
        {
            get { return m_NodeList; }
            // The setter copies into a new list so the command keeps its own selection; a null
            // argument fails on value.Count with a NullReferenceException.
            private set
            {
                m_NodeList = new List<IBaseTreeNode>(value.Count);
                m_NodeList.AddRange(value);
            }
        }

        internal CTV4ReadCommunicationCommand(asyncCommunicationDelegate a_callback, IList<IBaseTreeNode> a_NodeList, TCommunicationCommand a_command, Object[] a_commandArgs, Boolean a_bIsFinalStep, Object a_tag)
            : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag)
        {
            nodeList = a_NodeList;
            m_guid = READ_COMMAND_GUID;
        }

        internal CTV4ReadCommunicationCommand(IList<IBaseTreeNode> a_NodeList,
                                              Boolean a_bCheckStatus,
                                              Boolean a_bRekursivOnSubdirectories,
                                              Boolean a_bIgnoreCommExceptions,
                                              asyncCommunicationDelegate a_callback,
                                              Boolean a_bShowProgress,
                                              TCommunicationCommand a_command,
                                              Object[] a_commandArgs,
                                              Boolean a_bIsFinalStep,
                                              Object a_tag)
                                              :
                                              base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag)
        {
            nodeList = a_NodeList;
            m_bCheckStatus = a_bCheckStatus;
            m_bRekursivOnSubdirectories = a_bRekursivOnSubdirectories;
            // a_bShowProgress goes to the inherited fireCommunicationCommandStartEvent property;
            // the short constructor leaves it at the base default.
            fireCommunicationCommandStartEvent = a_bShowProgress;
            m_bIgnoreCommExceptions = a_bIgnoreCommExceptions;
            m_guid = READ_COMMAND_GUID;
        }

        internal override bool execute(out bool a_bVersionConverted, out bool a_bRequeue)
        {
            a_bVersionConverted = false;
            a_bRequeue = false;
            #region ----schritt 1----
            fireCommunicationCommandStart();

            // The status check below needs this connect to succeed; the steps after it run either
            // way.
            Boolean bSucces = connectToDevice(READ_COMMAND_GUID);
            try
            {
                if (bSucces && m_bCheckStatus)
                {
                    #region ----TRITT SELTEN/FAST NIE AUF---- // ABER BEI MEHREREN LOKALEN TV4-INSTANZEN
                    // CHECK STATUS
                    CommunicationResultType resultType = checkVersionAndStatusParams();
                    // DATABASE_LOCKED asks the caller to requeue the command; return true leaves
                    // through the outer finally, which ends database processing and disconnects.
                    if (resultType == CommunicationResultType.DATABASE_LOCKED)
                    {
                        a_bRequeue = true;
                        return true;
                    }
                    if (resultType == CommunicationResultType.VERSION_CONVERTED)
                    {
                        a_bVersionConverted = true;
                    }
                    // Any result other than OK stops the read, including VERSION_CONVERTED after
                    // it has set the out flag, so in that case no parameters are read.
                    if (resultType != CommunicationResultType.OK)
                    {
                        return true;
                    }
                    #endregion
                }

                // With autoTreeDep set, the auto-dependent parameters of the selection are read
                // before the main read, and a locked database is handled by the same requeue rule.
                if (databaseFunctions.database.currentMainTable.autoTreeDep)
                {
                    #region  ----auto dep read parameter---- // kann AUCH nicht zugreifen
                    // READ AUTO DEPENDENCIES
                    CommunicationResultType resultType2 = readAutoDependencies();
                    if (resultType2 == CommunicationResultType.DATABASE_LOCKED)
                    {
                        a_bRequeue = true;
                        return true;
                    }
                    if (resultType2 != CommunicationResultType.OK)
                    {
                        return true;
                    }
                    #endregion
                }
                TTV4Action tv4ActionFromUI = databaseFunctions.getCommunicationTV4Action();
                // From here on, a finally runs the global validate on the UI invoke object with
                // tv4ActionFromUI, including the Terminated flag if one was added.
                try
                {
                    #region ----WIRD UNTEN ERNEUT ERMITTELT...
                    // The database is taken for processing before the pre-read directory
                    // functions; if that fails, the command is requeued.
                    if (!communicationThread.beginDatabaseProcessing())
                    {
                        a_bRequeue = true;
                        return true;
                    }
                        communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new executeDirectoryPrePostDelegate(databaseFunctions.executeDirectoryPrePostFunctions), new object[] { m_NodeList, CTV4DatabaseFunctions.TPrePostFunction.preReadAction, tv4ActionFromUI });
                        // Checked after the pre-read directory functions, so an empty selection
                        // still runs them and then ends with nothing read.
                        if (m_NodeList.Count == 0)
                        {
                            return true;
                        }
                        #endregion

                        ICollection<CTV4Directory> directories = null;
                        // A recursive read takes each directory with its subdirectories; otherwise
                        // only directory nodes placed directly in the selection are used and other
                        // node types are skipped.
                        if (m_bRekursivOnSubdirectories)
                        {
                            directories = CTV4DatabaseFunctions.getDirectoriesWithSubDirs(m_NodeList, CTV4DatabaseFunctions.TCommunicationType.read);
                        }
                        else
                        {
                            List<CTV4Directory> list = new List<CTV4Directory>();
                            foreach (IBaseTreeNode node in m_NodeList)
                            {
                                if (node.treeItemType == TTreeItemTypes.Directory)
                                {
                                    // bei nicht rekursivem Lesen werden Unterverzeichnisse ausgelassen
                                    list.Add((CTV4Directory)node.treeItemDirectory);
                                }
                            }
                            directories = list;
                        }
                        #region ----auslagern in threadReadWriteSifs

                        // The SIF action count is computed from the same directory set that
                        // threadReadWriteSifs transfers later.
                        communicationThread.threadCalculateSifsActionsCount(directories, false);
                        Debug.WriteLine("Start: " + DateTime.Now.ToString("HH:mm:ss:fff"));
                        // first of all transfer parameters with APs and PMs
                        COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> commParametersDict = CTV4DatabaseFunctions.generateCommParametersDict(m_NodeList, CTV4DatabaseFunctions.TCommunicationType.read, m_bRekursivOnSubdirectories, databaseFunctions.getCommunicationDataSource(), false);
                        CTV4DatabaseFunctions.addAllAPsToCommParametersDict(commParametersDict, CTV4DatabaseFunctions.TCommunicationType.read, databaseFunctions.getCommunicationDataSource());
                        communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new executeParameterPrePostFunctionsDelegate(databaseFunctions.executeParameterPrePostFunctions), new object[] { m_NodeList, commParametersDict, CTV4DatabaseFunctions.TPrePostFunction.preReadAction, false, m_bRekursivOnSubdirectories, tv4ActionFromUI });

                        communicationThread.communicationManager.invokeReadParametersEvent(commParametersDict);

                        // Parameters are grouped by communication string, so parameters sharing
                        // one string are read from the device once; rwParameters holds one entry
                        // per distinct string, in the key order.
                        COrderdDictionary<string, List<CTV4CommunicationParameter>> dictCommunicationStringsToParameter = CTV4DatabaseFunctions.generateCommStringsDict(commParametersDict.Values, true);
                        ICollection<string> communicationStringList = dictCommunicationStringsToParameter.Keys;

                        List<CReadWriteParameter> rwParameters = new List<CReadWriteParameter>(communicationStringList.Count);
                        foreach (string communicationString in communicationStringList)
                        {
                            CReadWriteParameter readWriteParameter = new CReadWriteParameter();
                            readWriteParameter.id = communicationString;
                            rwParameters.Add(readWriteParameter);
                        }
                        #endregion
                        // DO NOT LOCK THE DATABASE AFTER THIS LINE!!!!!!!
                        communicationThread.endDatabaseProcessing();
                        // The device read runs without the database lock; m_bTerminatedByUser
                        // reports a user abort, which is added to the action passed to the post
                        // functions and the global validate.
                        communicationThread.threadRead(rwParameters, CTV4LanguageManager.languageManager.getString("text_ReadParameter"), out m_bTerminatedByUser, tag);
                        if (m_bTerminatedByUser)
                        {
                            tv4ActionFromUI |= TTV4Action.Terminated;
                        }

                        // AFTER THIS LINE WE ARE WRITTING THE RESULTS INTO THE DATABASE AND RAISING EVENTS!
                        // DO NOT EXIT THIS LOOP OTHERWISE THE DATABASE BLOCK IS NOT RELEASED!!!
                        if (!communicationThread.beginDatabaseProcessing())
                    {
                        // If the database cannot be taken back after the read, the values just
                        // read are not assigned and the command is requeued.
                        a_bRequeue = true;
                        return true;
                    }

                        #region ---- success management  / error management

                        // now all standard parameters have been transfered back
                        Boolean bErrorVisible = false;
                        // These error values are filled inside the delegate below and are
                        // evaluated only after the invoke call.
                        String strLastErrorMessage = "";
                        Int32 nErrorCount = 0;
                        // first of all visit all database parameters
                        MethodInvoker method = delegate
                        {
                            // Taken once and handed to getLastDeviceTime for every read entry.
                            DateTime dtGetLastDeviceTime = DateTime.Now;
                            foreach (CReadWriteParameter rwParameter in rwParameters)
                            {
                                foreach (CTV4CommunicationParameter commParameter in dictCommunicationStringsToParameter[rwParameter.id])
                                {
                                    // Each parameter falls into one of three cases: a read without
                                    // error and with a non-zero time stamp assigns the value; a
                                    // zero time stamp after a user abort marks the transfer
                                    // aborted; anything else counts as an error.
                                    if (!rwParameter.error.hasError && rwParameter.timeStamp != 0)
                                    {
                                        commParameter.assignReadedValue(rwParameter.data, communicationThread.getLastDeviceTime(rwParameter, dtGetLastDeviceTime));
                                    }
                                    else
                                        if (rwParameter.timeStamp == 0 && m_bTerminatedByUser)
                                        {
                                            // -> Read-Command-Abort!
                                            commParameter.transferAbort();
                                        }
                                        else
                                        {
                                            // Errors are counted per communication parameter, not
                                            // per read entry: one failed string shared by two
                                            // parameters gives nErrorCount 2 and so the generic
                                            // message below.
                                            nErrorCount++;
                                            strLastErrorMessage = communicationThread.threadGetParameterError(rwParameter);
                                            // bErrorVisible becomes true as soon as one failed
                                            // parameter is visible; it selects which generic
                                            // message is thrown.
                                            if (databaseFunctions.isParameterVisible(commParameter.parameter))
                                            {
                                                bErrorVisible = true;
                                            }
                                            commParameter.assignTransferError(strLastErrorMessage, communicationThread.getLastDeviceTime(rwParameter, dtGetLastDeviceTime));
                                        }
                                }
                            }
                            foreach (CTV4CommunicationParameter commParameter in commParametersDict.Values)
                            {
                                // These parameters are settled here rather than from a read entry:
                                // marked aborted after a user abort, otherwise assigned with the
                                // current time.
                                if (String.IsNullOrEmpty(commParameter.communicationItem)) // because of parameter with files
                                {
                                    if (m_bTerminatedByUser)
                                    {
                                        commParameter.transferAbort();
                                    }
                                    else
                                    {
                                        commParameter.changeToAssigned(DateTime.Now);
                                    }
                                }
                            }
                            // Called last in the delegate, after every parameter has received its
                            // value, error or abort state.
                            CTV4DatabaseFunctions.setPmAErrorMessagesOnAPErrors(commParametersDict, DateTime.Now);
                        };
                        communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(method);
                        // The SIF transfer runs only when the parameter read was not aborted, and
                        // an abort during it is added to the action the same way.
                        if (!m_bTerminatedByUser)
                        {
                            communicationThread.threadReadWriteSifs(directories, false, out m_bTerminatedByUser, tag);
                            if (m_bTerminatedByUser)
                            {
                                tv4ActionFromUI |= TTV4Action.Terminated;
                            }
                        }
                        Debug.WriteLine("Stop: " + DateTime.Now.ToString("HH:mm:ss:fff"));
                        // fire the prePostFunction now
                        communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new executeParameterPrePostFunctionsDelegate(databaseFunctions.executeParameterPrePostFunctions), new object[] { m_NodeList, commParametersDict, CTV4DatabaseFunctions.TPrePostFunction.postReadAction, false, m_bRekursivOnSubdirectories, tv4ActionFromUI });
                        // Post-read parameter functions run before the post-read directory
                        // functions, the reverse of the pre-read order, and both get the action
                        // with any Terminated flag.
                        communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new executeDirectoryPrePostDelegate(databaseFunctions.executeDirectoryPrePostFunctions), new object[] { m_NodeList, CTV4DatabaseFunctions.TPrePostFunction.postReadAction, tv4ActionFromUI });
                        #endregion
                        // The data set is marked consistent only for a read of the whole tree: the
                        // selection is exactly the root node, no parameter failed and the user did
                        // not abort.
                        if (m_NodeList.Count == 1 && m_NodeList[0] == databaseFunctions.database.currentTreeTable.rootNode)
                        {
                            if (nErrorCount == 0 && !m_bTerminatedByUser)
                            {
                                applicationControlManager.projectData.consistentDataSet = true;
                            }
                        }
                        // Unless errors are ignored, one error throws with that read entry's error
                        // text, and several throw a generic text chosen by whether a failed
                        // parameter is visible; these exceptions still pass through both finally
                        // blocks.
                        if (!m_bIgnoreCommExceptions)
                        {
                            if (nErrorCount == 1)
                            {
                                throw new Exception(strLastErrorMessage);
                            }
                        else
                        if (nErrorCount > 1)
                        {
                            if (bErrorVisible)
                            {
                                throw new Exception(CTV4LanguageManager.languageManager.getString("error_ParameterReading"));
                            }
                            else
                            {
                                throw new Exception(CTV4LanguageManager.languageManager.getString("error_InvisibleParameterReading"));
                            }
                        }
                    }
                    return true;
                }
                finally
                {
                    communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new executeGlobalValidateDelegate(databaseFunctions.executeGlobalValidate), new object[] { tv4ActionFromUI });
                }
            }
            finally
            {
                // Runs for every exit after the connect, including the requeue returns and thrown
                // errors, so this command closes the device connection it opened.
                communicationThread.endDatabaseProcessing();
                disconnectFromDevice();
            }
            #endregion
        }

        /// <summary>
        /// helper method for read command
        /// evaluates all dependend parameters which should also readed automatically
        /// </summary>
        private CommunicationResultType readAutoDependencies()
        {
            // The set keeps a node reached from several selected nodes only once.
            HashSet<IBaseTreeNode> nodes = new HashSet<IBaseTreeNode>();
            foreach (IBaseTreeNode node in m_NodeList)
            {
                addAutoDepParametersForTreeNode(node, nodes, false, m_bRekursivOnSubdirectories);
            }
            // The collected nodes are read through readParametersInternal with the text_AutoDep
            // label; execute checks its result for DATABASE_LOCKED and OK.
            return readParametersInternal(nodes, CTV4LanguageManager.languageManager.getString("text_AutoDep"), false, null);
        }
    }
}
