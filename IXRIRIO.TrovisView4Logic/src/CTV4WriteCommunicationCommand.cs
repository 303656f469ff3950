/*
 * Writes the parameter values of a list of tree nodes to a connected device and records the
 * outcome on each parameter. `execute` connects and optionally checks version and status. It then
 * optionally reads auto dependencies and lets listeners veto a write that contains invalid values.
 * Pre-write functions run through the application's invoke object, and parameters are grouped by
 * communication string, one write entry per string. Each entry's result is copied back onto every
 * parameter in its group, post-write functions and the directory read/write run, and errors are
 * raised as one exception. The private helpers gather writeable parameters and their direct
 * communication dependents for the auto-dependency read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;


namespace IXRIRIO.TrovisView4Logic
{
internal class CTV4WriteCommunicationCommand : CTV4BaseCommunicationCommand
{
    #region ".....PROPERTIES....."

    /// <summary>
    /// Holds its own copy of the node list, so later changes to the caller's list do not reach this
    /// command.
    /// </summary>
    private List<IBaseTreeNode> m_NodeList;
    public IList<IBaseTreeNode> nodeList
    {
        get
        {
            return this.m_NodeList;
        }

        private set
        {
            // A null value fails here at `value.Count` with a NullReferenceException.
            this.m_NodeList = new System.Collections.Generic.List<IBaseTreeNode>(value.Count);
            this.m_NodeList.AddRange(value);
        }
    }
    #endregion

    #region ".....EVENT FUNCTIONS....."
    /// <summary>
    /// `Cancel` starts as true, so the write is confirmed only if `Cancel` is cleared during the
    /// event call.
    /// </summary>
    protected virtual bool onActionConfirmed()
    {
        CancelEventArgs cea = new CancelEventArgs(true);
        this.communicationThread.communicationManager.invokeActionWriteDeviceConfirmedEvent(this, cea);
        return (!cea.Cancel);
    }

    /// <summary>
    /// Same pattern as the confirmation: proceeding with invalid values needs `Cancel` to be
    /// cleared during the event call.
    /// </summary>
    protected bool onInvalidWriteParameters()
    {
        CancelEventArgs cea = new CancelEventArgs(true);

        this.communicationThread.communicationManager.invokeInvalidWriteParametersEvent(this, cea);

        return (!cea.Cancel);
    }
    #endregion

    #region ".....FIELDS/PROPERTIES....."
    /// <summary>
    /// The first constructor keeps these defaults, so status is checked, subdirectories are
    /// included and communication exceptions are thrown. The second constructor keeps
    /// `m_bAlwaysConfirmCompleteWrite` at true.
    /// </summary>
    private bool m_bCheckStatus = true;
    private bool m_bAlwaysConfirmCompleteWrite = true;
    #endregion

    #region ".....FIELDS/PROPERTIES....."
    /// <summary>
    /// A readonly instance field, so each command object gets its own Guid; it is stored in
    /// `m_guid` and passed to `connectToDevice`.
    /// </summary>
    private readonly Guid WRITE_COMMAND_GUID = Guid.NewGuid();
    private bool m_bRekursivOnSubdirectories = true;
    private bool m_bCheckInvalidValues = true;
    #endregion
    private bool m_bIgnoreCommExceptions = false;

    #region Constructors
    internal CTV4WriteCommunicationCommand(asyncCommunicationDelegate a_callback, IList<IBaseTreeNode> a_NodeList,
    TCommunicationCommand a_command, object[] a_commandArgs, bool a_bIsFinalStep,  bool a_bCheckInvalidValues, bool a_bAlwaysConfirmCompleteWrite, object a_tag)
        : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag)
    {
        this.nodeList = a_NodeList;

        this.m_guid = WRITE_COMMAND_GUID;
        this.m_bCheckInvalidValues = a_bCheckInvalidValues;
        m_bAlwaysConfirmCompleteWrite = a_bAlwaysConfirmCompleteWrite;
    }

    internal CTV4WriteCommunicationCommand(IList<IBaseTreeNode> a_NodeList, bool a_bCheckStatus, bool a_bRekursivOnSubdirectories, asyncCommunicationDelegate a_callback,
        bool a_bShowProgress, bool a_bIgnoreCommExceptions, TCommunicationCommand a_command, object[] a_commandArgs, bool a_bIsFinalStep,  bool a_bCheckInvalidValues,
        object a_tag)
        : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag)
    {
        this.nodeList = a_NodeList;
        this.m_bCheckStatus = a_bCheckStatus;

        this.m_bRekursivOnSubdirectories = a_bRekursivOnSubdirectories;
        this.fireCommunicationCommandStartEvent = a_bShowProgress;

        m_bIgnoreCommExceptions = a_bIgnoreCommExceptions;
        this.m_guid = WRITE_COMMAND_GUID;
        this.m_bCheckInvalidValues = a_bCheckInvalidValues;
    }

    
    #endregion


    /// <summary>
    /// Every return here yields true and `a_bRequeue` is never set to true; failures surface as
    /// early returns, user termination flags or a thrown exception.
    /// </summary>
    internal override bool execute(out bool a_bVersionConverted, out bool a_bRequeue)
    {
        this.fireCommunicationCommandStart();

        a_bVersionConverted = false;
        a_bRequeue = false;
        // The connection is made before the try block, so the finally block disconnects on every
        // exit, including early returns and thrown errors.
        bool bConnected = connectToDevice(WRITE_COMMAND_GUID);
        try
        {
            if (bConnected && this.m_bCheckStatus)
            {
                CommunicationResultType crt = checkVersionAndStatusParams();
                // VERSION_CONVERTED is not SUCCESSFULLY, so after setting the out flag the next
                // check still returns without writing.
                if (crt == CommunicationResultType.VERSION_CONVERTED)
                {
                    a_bVersionConverted = true;
                }
                if (crt != CommunicationResultType.SUCCESSFULLY)
                {
                    return true;
                }
            }
            if (this.databaseFunctions.database.currentMainTable.autoTreeDep)
            {
                if (readAutoDependencies() == CommunicationResultType.ERROR)
                {
                    return true;
                }
            }
            // The action flags are combined from both sources and passed to every pre and post
            // hook; termination bits are OR'ed in later.
            TTV4Action action = this.databaseFunctions.getCommunicationTV4Action() | this.databaseFunctions.getCommunicationWriteTV4Action();


#region invalid write handling
            bool bInvalid = false;
            // A single invalid writeable parameter is enough to ask the user, so the scan stops at
            // the first hit.
            if (m_bCheckInvalidValues)
            {
                foreach (IBaseTreeNode node in this.m_NodeList)
                {
                    if (node.isInvalid)
                    {
                        if (CTV4DatabaseFunctions.hasInvalidWriteableParameters(node)) //due to performance ...
                        {
                            bInvalid = true;
                            break;
                        }
                    }

                }
            }
            if (bInvalid)
            {
                if (!onInvalidWriteParameters())
                {
                    // Refusing the invalid write marks the command as not started by the user
                    // before leaving.
                    m_bNotStartedByUser = true;
                    return true;
                }
            }
            #endregion

            // The invoke object calls the delegate with the object array, so the array's order and
            // types must match the delegate's parameters.
            communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeDirectoryPrePostDelegate(
            databaseFunctions.executeDirectoryPrePostFunctions),
            new Object[] { m_NodeList, CTV4DatabaseFunctions.TPrePostFunction.preWriteAction, action });

            ICollection<CTV4Directory> lDirs = null;
            // Recursive mode collects directories together with their subdirectories; otherwise
            // only nodes that are directories themselves are taken, and parameter nodes add none.
            if (this.m_bRekursivOnSubdirectories)
            {
                lDirs = CTV4DatabaseFunctions.getDirectoriesWithSubDirs(this.m_NodeList, CTV4DatabaseFunctions.TCommunicationType.write);
            }
            else
            {
                System.Collections.Generic.List<CTV4Directory> lList = new System.Collections.Generic.List<CTV4Directory>();

                foreach (IBaseTreeNode node in this.m_NodeList)
                {
                    if ( node.treeItemType == TTreeItemTypes.Directory )
                    {
                        lList.Add( (CTV4Directory) node.treeItemDirectory);
                    }
                }
                lDirs = lList;
            }

            // The same directory set is passed later to `threadReadWriteSifs`, so both calls see
            // the same directories.
            communicationThread.threadCalculateSifsActionsCount(lDirs, true);

            // A single node without a parent is the root. A whole-device write asks for
            // confirmation once, unless the directory's pre-write is overwritten or confirmation
            // is switched off.
            if (this.m_NodeList.Count == 1 && this.m_NodeList[0].parentTreeNode == null)
            { // the root directory is about to write
                if (!((CTV4Directory)this.m_NodeList[0].treeItemDirectory).isPreWriteOverwritten &&
                    this.m_bAlwaysConfirmCompleteWrite)
                { // there are no pre write dependencies so we have to confirm once
                    if (!onActionConfirmed())
                    {
                        //terminated by user
                        return true;
                    }
                }
            }

            // An empty list skips the root check above, because `Count == 1` fails, and ends here.
            if (this.m_NodeList.Count == 0)
            { //no parameter need write
                return true;
            }

            // The last argument is the inverse of the invalid-value check, so disabling the check
            // passes true.
            COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> parameters =
                CTV4DatabaseFunctions.generateCommParametersDict(this.m_NodeList, CTV4DatabaseFunctions.TCommunicationType.write, m_bRekursivOnSubdirectories, this.databaseFunctions.getCommunicationDataSource(), !m_bCheckInvalidValues);

            CTV4DatabaseFunctions.addAllAPsToCommParametersDict(parameters, CTV4DatabaseFunctions.TCommunicationType.write, this.databaseFunctions.getCommunicationDataSource());

            communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeParameterPrePostFunctionsDelegate(
            databaseFunctions.executeParameterPrePostFunctions),
            new Object[] { m_NodeList, parameters, CTV4DatabaseFunctions.TPrePostFunction.preWriteAction, false, m_bRekursivOnSubdirectories, action });

            communicationThread.communicationManager.invokeWriteParametersEvent(parameters);

            // Several parameters can share one communication string; the dictionary maps each
            // string to the list of its parameters.
            COrderdDictionary<string, System.Collections.Generic.List<CTV4CommunicationParameter>> parameterStringDict =
                        CTV4DatabaseFunctions.generateCommStringsDict(parameters.Values, true);

            System.Collections.Generic.ICollection<string> lCommStrings = parameterStringDict.Keys;

            List<CReadWriteParameter> readWriteData = new List<CReadWriteParameter>(lCommStrings.Count);

            // One write entry per string, carrying the first parameter's value. If two parameters
            // share string "X", only the first one's Value is sent, and both receive the result
            // below.
            foreach (string keys in lCommStrings)
            {
                CReadWriteParameter rwParameter = new CReadWriteParameter();
                rwParameter.id = keys;
                rwParameter.data = parameterStringDict[keys][0].Value;
                readWriteData.Add(rwParameter);
            }

            // The global pre-write hook can cancel the whole write before any data is sent; its
            // result is cast to bool, so the invoke must return one.
            if (!(bool)communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
                    new executeGlobalPreWriteDelegate(databaseFunctions.executeGlobalPreWrite),
                    new Object[] { parameters.Values, action }))
            {
                return true;
            }

            // The write reports user termination through `m_bTerminatedByUser`, which then adds
            // the terminate flag to the post hooks' action.
            communicationThread.threadWrite(readWriteData,
                CTV4LanguageManager.languageManager.getString("text_WriteParameter"), out m_bTerminatedByUser, this.tag);

            if (m_bTerminatedByUser)
            {
                action = action | TTV4Action.taActionTerminateByUser;
            }

            #region Workaround for Trovis6495
            // Results are mapped back per string. `count` grows whenever an error text differs
            // from the previous one, so errors A, B, A give a count of 3, not 2.
            bool bVisible = false;
            string sErr = "";
            int count = 0;
            DateTime completedTime = System.DateTime.Now;

            foreach (CReadWriteParameter rwp in readWriteData)
            {

                List<CTV4CommunicationParameter> pa = parameterStringDict[rwp.id];

                foreach (CTV4CommunicationParameter p in pa)
                {
                    if (!rwp.error.hasError)
                    {
                        // The device time is used when available, with `completedTime` as the
                        // fallback taken once before the loop.
                        p.changeToAssigned(communicationThread.getLastDeviceTime(rwp, completedTime));
                    }
                    else
                    {
                        // A failed entry with no timestamp after user termination is treated as
                        // never sent: it is aborted and neither counted nor marked visible.
                        if (rwp.timeStamp==0)
                        {
                            if (m_bTerminatedByUser)
                            {
                                p.transferAbort();
                                continue;
                            }
                        }
                        string s = communicationThread.threadGetParameterError(rwp);
                        if (s != sErr)
                        {
                            sErr = s;
                            count++;
                        }
                        if (databaseFunctions.isParameterVisible(p.parameter))
                        {
                            bVisible = true;
                        }

                        // `sErr` equals the current error text here, because it was just updated
                        // if it differed.
                        p.assignTransferError(sErr, communicationThread.getLastDeviceTime(rwp, completedTime));
                    }
                }
            }
            #endregion

            // Parameters without a communication item were never part of a write string, so they
            // are settled here: aborted on termination, otherwise assigned at the current time.
            foreach (CTV4CommunicationParameter p in parameters.Values)
            {
                if (string.IsNullOrEmpty(p.communicationItem))
                {

                    if (m_bTerminatedByUser)
                    {
                        p.transferAbort();
                    }
                    else
                    {
                        p.changeToAssigned(System.DateTime.Now);
                    }
                }

            }

            CTV4DatabaseFunctions.setPmAErrorMessagesOnAPErrors(parameters, System.DateTime.Now);

            // The global post-write hook gets a fixed action of write plus after-action, not the
            // combined `action` used by the other hooks.
            communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeGlobalPostWriteDelegate(
            databaseFunctions.executeGlobalPostWrite),
            new Object[] { parameters.Values, TTV4Action.taWrite | TTV4Action.taActionAfterActionID });

            communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeParameterPrePostFunctionsDelegate(
            databaseFunctions.executeParameterPrePostFunctions),
            new Object[] { m_NodeList, parameters, CTV4DatabaseFunctions.TPrePostFunction.postWriteAction, false, m_bRekursivOnSubdirectories, action });



            // The directory read/write runs only if the parameter write was not terminated; that
            // call can itself set the flag, as the existing comment notes.
            if (!m_bTerminatedByUser)
            {
                communicationThread.threadReadWriteSifs(lDirs, true, out m_bTerminatedByUser, this.tag);

                if (m_bTerminatedByUser) //because of exception
                {
                    action = action | TTV4Action.taActionTerminateByUser;
                }
            }

            communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeDirectoryPrePostDelegate(
            databaseFunctions.executeDirectoryPrePostFunctions),
            new Object[] { m_NodeList, CTV4DatabaseFunctions.TPrePostFunction.postWriteAction, action });


            // Thrown inside the try, so the device is disconnected before the exception leaves.
            // One error gives its own text; several give a generic text chosen by whether any
            // errored parameter is visible.
            if (!m_bIgnoreCommExceptions)
            {
                if (count == 1)
                {
                    throw new System.Exception(sErr);
                }
                if (count > 1)
                {
                    if (bVisible)
                    {
                        throw new System.Exception(CTV4LanguageManager.languageManager.getString("error_ParameterWriting"));
                    }
                    else
                    {
                        throw new System.Exception(CTV4LanguageManager.languageManager.getString("error_InvisibleParameterWriting"));
                    }
                }
            }
            return true;
        }
        finally
        {
            this.disconnectFromDevice();
        }

    }

    /// <summary>
    /// The hash set keeps each tree node once even when several listed nodes add the same
    /// dependency. The read covers these nodes together with every writeable parameter and its
    /// direct dependents.
    /// </summary>
    private CommunicationResultType readAutoDependencies()
    {
        System.Collections.Generic.HashSet<IBaseTreeNode> lTreeNodes = new System.Collections.Generic.HashSet<IBaseTreeNode>();
        IEnumerable<IBaseParameter > allParameters;

        foreach (IBaseTreeNode node in this.m_NodeList)
        {
            addAutoDepParametersForTreeNode(node, lTreeNodes, true, m_bRekursivOnSubdirectories);
        }
        allParameters = getAllWriteParameters();

        return readParametersInternal(lTreeNodes, CTV4LanguageManager.languageManager.getString("text_AutoDep"), false, allParameters);
    }

     /// <summary>
     /// A set, so a parameter reached from several nodes or dependency chains is returned once.
     /// </summary>
     private IEnumerable < IBaseParameter> getAllWriteParameters()
     {
        HashSet < IBaseParameter > writeParameters = new HashSet<IBaseParameter>();
         foreach (IBaseTreeNode node in this.m_NodeList )
         {
             addAllWriteParametersInternal(node, writeParameters);
         }
         return writeParameters;
     }



    /// <summary>
    /// Walks depth-first through every child, whatever its type, but only writeable parameter nodes
    /// add a parameter.
    /// </summary>
    private static void addAllWriteParametersInternal(IBaseTreeNode a_node, HashSet<IBaseParameter> a_writeParameters)
    {
        if (a_node.treeItemType == TTreeItemTypes.Parameter )
        {
            if (a_node.isItemWriteable)
            {

                IBaseParameter  parameter = a_node.treeItemParameter ;
                addWriteParameterInternalWithAPs(a_writeParameters, parameter);

            }
        }
        foreach (IBaseTreeNode node in a_node.childNodes )
        {
            addAllWriteParametersInternal(node, a_writeParameters);
        }
    }

    /// <summary>
    /// The Contains check ends the recursion on repeats. If A depends on B and B on A, both are
    /// added once and the second visit to A stops.
    /// </summary>
    private static void addWriteParameterInternalWithAPs(HashSet<IBaseParameter> a_writeParameters, IBaseParameter a_parameter)
    {
        if (!a_writeParameters.Contains(a_parameter))
        {
            a_writeParameters.Add(a_parameter);

            foreach (IBaseParameter parameter in a_parameter.getDirectCommunicationDependetParameters())
            {
                addWriteParameterInternalWithAPs(a_writeParameters, parameter);
            }
        }
    }
}
}
