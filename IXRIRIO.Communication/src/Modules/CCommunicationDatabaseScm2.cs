/*
 * Reads and writes device parameters by turning each request into commands from a communication
 * database, and sends them through the abstract readCommand and writeCommand hooks that a derived
 * class provides. Setting the database file name loads the database into the manager, and any
 * parameter missing from that manager's parameterDict is rejected. Both paths split plain
 * parameters from complex ones whose IDs carry "$[write:...]$" tokens. They ask the manager for
 * one command group for all plain parameters and one group for each complex parameter. Before each
 * command in every group after the first, the group's write tokens are sent as pre-writes. Values,
 * errors and timestamps are stored directly on the caller's CReadWriteParameter objects, matched
 * by the plain ID that follows the last "]$".
 */
using System.Collections.Generic;
using System.Linq;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.Common.Languages;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;
using System;

namespace IXRIRIO.Communication.Modules
{
    /// <summary>
    /// Base for database-driven SCM2 modules: a derived class supplies the database manager and the
    /// device transfer for a single command, and this class plans, orders and evaluates the
    /// commands around those calls.
    /// </summary>
    public abstract class CCommunicationDatabaseScm2<TReadCommand, TWriteCommand> : CScm2Base
        where TReadCommand : CReadWriteCommandBase<TReadCommand, TWriteCommand>, new()
        where TWriteCommand : CReadWriteCommandBase<TReadCommand, TWriteCommand>, new()
    {
        /// <summary>
        /// Name of the one communication parameter with special handling; names are compared after
        /// lower-casing, so callers may use any casing.
        /// </summary>
        protected const string COMM_PARAM_DATABASE_FILENAME = "databasefilename";

        /// <summary>
        /// Holds every communication parameter other than the database file name, keyed by the
        /// lower-cased name that setCommunicationParameter stored.
        /// </summary>
        private Dictionary<string, string> m_additionalCommParams = new Dictionary<string, string>();
        /// <summary>
        /// Supplies the parameter and command tables, the readability and writeability checks, and
        /// the read and write command planning used throughout; loadXML is called on it when the
        /// database file name is set.
        /// </summary>
        protected abstract CCommunicationDatabaseManager<TReadCommand, TWriteCommand> communicationDatabaseManager { get; }

        /// <summary>
        /// After this returns, the read loop checks errorEnum and errorText on
        /// a_command.readCommand and, on success, decodes its dataBytes into a_command.Struct.
        /// </summary>
        protected abstract void readCommand(CCommunicationCommand<TReadCommand, TWriteCommand> a_command, ProgressDelegate a_progessDelegate);
        /// <summary>
        /// Called with writeCommand.dataBytes already encoded from the struct; afterwards the loop
        /// checks writeCommand.errorEnum and errorText.
        /// </summary>
        protected abstract void writeCommand(CCommunicationCommand<TReadCommand, TWriteCommand> a_command, ProgressDelegate a_progessDelegate);

        /// <summary>
        /// Last value given for the database file name; it stays null until that parameter is set,
        /// and it keeps the new value even if loading the file then throws.
        /// </summary>
        protected string databaseFileName
        {
            get;
            private set;
        }

        protected CCommunicationDatabaseScm2()
        {
        }

        #region CScm2Base implementation
        /// <summary>
        /// Looks up a communication parameter case-insensitively; unknown names give an empty
        /// string, and the database file name gives null until it has been set.
        /// </summary>
        public override string getCommunicationParameter(string a_strParameterName)
        {
            CTracer.traceMethodBegin("CCommunicationDatabaseScm2.getCommunicationParameter", a_strParameterName);

            string _return = string.Empty;
            try
            {
                // Lower-casing matches the lower-cased keys that setCommunicationParameter writes,
                // so "DatabaseFileName" and "databasefilename" find the same entry.
                a_strParameterName = a_strParameterName.ToLowerInvariant();
                switch (a_strParameterName)
                {
                    case (COMM_PARAM_DATABASE_FILENAME):
                        {
                            _return = databaseFileName;
                            break;
                        }

                    default:
                        {
                            if (m_additionalCommParams.ContainsKey(a_strParameterName))
                            {
                                _return = m_additionalCommParams[a_strParameterName];
                                break;
                            }

                            _return = string.Empty;
                            break;
                        }
                }
            }
            finally
            {
                CTracer.traceMethodEnd("CCommunicationDatabaseScm2.getCommunicationParameter", _return);
            }
            return _return;
        }

        /// <summary>
        /// Lists only the database file name; names stored in m_additionalCommParams are not
        /// reported here.
        /// </summary>
        public override IList<string> getCommunicationParameterNames()
        {
            return new List<string>
            {
                COMM_PARAM_DATABASE_FILENAME
            };
        }

        /// <summary>
        /// Language is read from and written to LanguageManager, so this class keeps no language
        /// state of its own.
        /// </summary>
        public override string language
        {
            get
            {
                return LanguageManager.CurrentThreeLetterIsoLanguageName;
            }

            set
            {
                LanguageManager.SetLanguage(value);
            }
        }

        /// <summary>
        /// Stores a communication parameter; the database file name is loaded into the manager at
        /// once, and every other name is kept for getCommunicationParameter. A failure, including a
        /// null name, is traced and rethrown.
        /// </summary>
        public override void setCommunicationParameter(string a_strParameterName, string a_strParameterValue)
        {
            CTracer.traceInfo("CCommunicationDatabaseScm2.setCommunicationParameter", a_strParameterName, a_strParameterValue);
            try
            {
                a_strParameterName = a_strParameterName.ToLowerInvariant();
                switch (a_strParameterName)
                {
                    case COMM_PARAM_DATABASE_FILENAME:
                        {
                            // The file name is assigned before loadXML runs, so a load that throws
                            // still leaves the new name in databaseFileName.
                            databaseFileName = a_strParameterValue;
                            communicationDatabaseManager.loadXML(databaseFileName);
                            return;
                        }

                    default:
                        {
                            // Arbitrary Parameters are filled into an inherent CCommunication-Parameter list
                            m_additionalCommParams[a_strParameterName] = a_strParameterValue;
                            return;
                        }
                }
            }
            catch (Exception ex)
            {
                CTracer.traceException("CCommunicationDatabaseScm2.setCommunicationParameter", ex);
                throw;
            }
        }
        #endregion

        #region CScm2Base implementation (protected)

        /// <summary>
        /// Reads the requested parameters once, or, with cyclic reading, again and again over the
        /// same command plan. Each command's decoded struct values are copied into the matching
        /// request parameters, and each failure is recorded on them.
        /// </summary>
        protected override void readParametersFromDeviceInternal(IList<CReadWriteParameter> a_paramsList, bool a_bCyclicReadEnabled, ProgressDelegate a_progessDelegate)
        {
            // A disconnected device fails the whole request at once, before any filtering or
            // planning.
            if (!isDeviceConnected())
            {
                setParametersError(a_paramsList, RWParameterErrorEnum.OTHER_ERROR, CCommunicationResources.LANGUAGE_MANAGER.getString("DeviceNotConnected"), "CCommunicationDatabaseScm2.readParametersFromDeviceInternal");
                return;
            }

            // Parameters that are unknown to the database or not readable are marked with an error
            // here and left out of the working list.
            var workingParameterList = createWorkingParameterList(a_paramsList, true);
            if (workingParameterList.Count == 0)
            {
                // Progress is still reported once for an all-rejected request, so a caller waiting
                // for progress is not left without a call.
                onProgress(a_progessDelegate);
                return;
            }

            var normalParameters = new List<CReadWriteParameter>();
            var complexWriteParameters = new List<CReadWriteParameter>();
            // Plain parameters share one command group; each complex parameter gets its own group
            // so its pre-writes can be sent just before its own commands.
            buildComplexWriteParametersSeperatedLists(workingParameterList, out normalParameters, out complexWriteParameters);

            var commandsListList = new List<IList<CCommunicationCommand<TReadCommand, TWriteCommand>>>();
            var commandsListParametersDict = new Dictionary<IList<CCommunicationCommand<TReadCommand, TWriteCommand>>, Dictionary<string, CReadWriteParameter>>();

            // Cyclic reading asks the database for fast command analysis. Complex write
            // parameters are always planned with exact.
            TStructAnalyseQuality quality = TStructAnalyseQuality.exact;
            if (a_bCyclicReadEnabled)
            {
                quality = TStructAnalyseQuality.fast;
            }
            // On a planning failure every working parameter already carries the error, so there is
            // nothing more to do.
            if (!buildReadCommandsLists(quality, workingParameterList, normalParameters, complexWriteParameters, out commandsListList, out commandsListParametersDict))
            {
                return;
            }


            // Without cyclic reading the body runs once; with it, the only returns inside the loop
            // follow an onProgress call that reports cancellation.
            do
            {
                // Reset on each pass, so the first group of every cycle runs without pre-writes.
                bool preWritesExecuted = false;

                foreach (IList<CCommunicationCommand<TReadCommand, TWriteCommand>> commands in commandsListList)
                {
                    // Maps plain IDs to this group's request parameters; only struct parameters
                    // found in it receive values or errors.
                    Dictionary<string, CReadWriteParameter> parameterDict = commandsListParametersDict[commands];

                    foreach (CCommunicationCommand<TReadCommand, TWriteCommand> command in commands)
                    {
                        try
                        {
                            if (command.readCommand == null)
                            {
                                // This continue, and the one after a failed pre-write, skip the
                                // onProgress call at the end of the loop body.
                                continue;
                            }

                            // Added for virtual Commands
                            if (command.readCommand.isVirtualCommand)
                            {
                                CTracer.traceInfo("CCommunicationDatabaseScm2.readParametersFromDeviceInternal", "Virtual Command: " + command.id);
                                // A virtual command has no device transfer; the values already in
                                // its struct are copied to the request parameters as a successful
                                // read.
                                assignValues(parameterDict, command);

                                //test if the user canceled the process
                                if (!onProgress(a_progessDelegate))
                                {
                                    return;
                                }

                                continue;
                            }

                            // Connection is checked again for each command, because the device can
                            // drop during a long plan; only this command's parameters are failed
                            // and the loop goes on.
                            if (!isDeviceConnected())
                            {
                                setCommandParametersError(parameterDict, command, RWParameterErrorEnum.OTHER_ERROR, CCommunicationResources.LANGUAGE_MANAGER.getString("DeviceNotConnected"), "CCommunicationDatabaseScm2.readParametersFromDeviceInternal");

                                //test if the user canceled the process
                                if (!onProgress(a_progessDelegate))
                                {
                                    return;
                                }

                                continue;
                            }


                            // For groups after the first, a complex group's dictionary holds
                            // exactly one parameter, so the first entry is that parameter. Its
                            // full ID, tokens included, gives the write list.
                            if (preWritesExecuted)
                            {
                                // Enumerating the dictionary gives its first entry without knowing
                                // the key.
                                Dictionary<string, CReadWriteParameter>.Enumerator enumerator = parameterDict.GetEnumerator();
                                enumerator.MoveNext();
                                CReadWriteParameter sampleParameter = enumerator.Current.Value;

                                // On failure doPreWriteCommands has already put the pre-write
                                // error on sampleParameter, so the command is skipped without
                                // reading.
                                if (!doPreWriteCommands(sampleParameter, getWriteParametersList(sampleParameter.id)))
                                {
                                    CTracer.traceError("CCommunicationDatabaseScm2.readParametersFromDeviceInternal", "doPreWriteCommands() failed for command :" + command.id);
                                    continue;
                                }
                            }

                            readCommand(command, a_progessDelegate);

                            if (command.readCommand.errorEnum != RWParameterErrorEnum.NO_ERROR)
                            {
                                setCommandParametersError(parameterDict, command, command.readCommand.errorEnum, command.readCommand.errorText, "CCommunicationDatabaseScm2.readParametersFromDeviceInternal");
                            }
                            else if (!command.Struct.setParameterValuesFromByteArray(command.readCommand.dataBytes, 0, command.readCommand.dataBytes.Length, false))
                            {
                                string errorText = string.Format(CCommunicationResources.LANGUAGE_MANAGER.getString("IllegalAnswerFromDevice"), command.id);

                                setCommandParametersError(parameterDict, command, RWParameterErrorEnum.OTHER_ERROR, errorText, "CCommunicationDatabaseScm2.readParametersFromDeviceInternal");
                            }
                            else
                            {
                                assignValues(parameterDict, command);
                            }
                        }
                        catch (Exception ex)
                        {
                            CTracer.traceException("CCommunicationDatabaseScm2.readParametersFromDeviceInternal", ex, "Command failed!");
                            // A null category makes setCommandParametersError skip its own trace,
                            // since the exception was just traced above.
                            setCommandParametersError(parameterDict, command, RWParameterErrorEnum.OTHER_ERROR, ex.Message, null);
                        }


                        //test if the user canceled the process
                        if (!onProgress(a_progessDelegate))
                        {
                            return;
                        }


                        // If the last read command was not successful then we wait a bit to not overcharge the communication with requests
                        if (a_bCyclicReadEnabled && (!isDeviceConnected()))
                        {
                            // In cyclic mode a disconnected device would otherwise make each
                            // remaining command fail at once; the 100 ms pause per command limits
                            // that rate.
                            System.Threading.Thread.Sleep(100);
                        }
                    }

                    //the pre-write are done after the first readCommand
                    preWritesExecuted = true;
                }
            }
            while (a_bCyclicReadEnabled);
        }


        /// <summary>
        /// Writes the requested parameters. Struct fields that were not requested are first filled
        /// from a read of the device, so each command sends a complete struct. Each parameter is
        /// then marked written or failed.
        /// </summary>
        protected override void writeParametersToDeviceInternal(IList<CReadWriteParameter> a_paramsList, ProgressDelegate a_progessDelegate)
        {
            if (!isDeviceConnected())
            {
                setParametersError(a_paramsList, RWParameterErrorEnum.OTHER_ERROR, CCommunicationResources.LANGUAGE_MANAGER.getString("DeviceNotConnected"), "CCommunicationDatabaseScm2.writeParametersToDeviceInternal");
                return;
            }

            // Parameters unknown to the database or not writeable are marked with an error and
            // left out.
            var workingParameterList = createWorkingParameterList(a_paramsList, false);
            if (workingParameterList.Count == 0)
            {
                onProgress(a_progessDelegate);
                return;
            }

            List<CReadWriteParameter> normalParameters;
            List<CReadWriteParameter> complexWriteParameters;
            buildComplexWriteParametersSeperatedLists(workingParameterList, out normalParameters, out complexWriteParameters);

            List<IList<CCommunicationCommand<TReadCommand, TWriteCommand>>> commandsListList;
            Dictionary<IList<CCommunicationCommand<TReadCommand, TWriteCommand>>, Dictionary<string, CReadWriteParameter>> commandsListParametersDict;
            IList<string> strReadParameterIds;
            // Besides the command groups, planning returns the IDs of struct fields that must be
            // read before writing, collected over all groups.
            if (!buildWriteCommandsLists(workingParameterList, normalParameters, complexWriteParameters, out commandsListList, out commandsListParametersDict, out strReadParameterIds))
            {
                return;
            }

            Dictionary<string, CReadWriteParameter> readParametersDict;
            // One read of all extra IDs is done before any write, so every group can take the
            // unrequested fields of its structs from readParametersDict.
            readAdditionalParameters(a_progessDelegate, strReadParameterIds, out readParametersDict);

            // Unlike the cyclic read, this flag is set once per call; only the first group runs
            // without pre-writes.
            bool preWritesExecuted = false;

            foreach (IList<CCommunicationCommand<TReadCommand, TWriteCommand>> commands in commandsListList)
            {
                Dictionary<string, CReadWriteParameter> parameterDict = commandsListParametersDict[commands];

                foreach (CCommunicationCommand<TReadCommand, TWriteCommand> command in commands)
                {
                    try
                    {
                        bool skip = false;

                        // Fills every field of the command's struct. Requested fields take the
                        // caller's value, and other fields take the value read before the write. A
                        // field that is both dummy and const is left as it is.
                        foreach (CParameter<TReadCommand, TWriteCommand> structParameter in command.Struct.parameters)
                        {
                            if (parameterDict.ContainsKey(structParameter.id))
                            {
                                //Parameter will be written twice and the first one had an error!
                                if(parameterDict[structParameter.id].error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                                {
                                    CTracer.traceError("CCommunicationDatabaseScm2.writeParametersToDeviceInternal", "Parameter will be written twice and the first one had an error. ParameterID:" + structParameter.id);
                                    setCommandParametersError(parameterDict, command, parameterDict[structParameter.id].error.errorEnum, parameterDict[structParameter.id].error.errorText, "CCommunicationDatabaseScm2.writeParametersToDeviceInternal");
                                    skip = true;
                                    break;
                                }

                                // The caller's data string becomes the struct field value, which
                                // getByteArrayFromParameterValues encodes later.
                                structParameter.parameterValue = parameterDict[structParameter.id].data;
                                continue;
                            }


                            // Reading before writing is skipped only when a field is both a dummy
                            // value and a const parameter; if either flag is false, a read value
                            // is required.
                            if (!structParameter.isDummyValue || !structParameter.isConstParameter)
                            {
                                CReadWriteParameter readParameter;
                                if (!readParametersDict.ContainsKey(structParameter.id))
                                {
                                    string errorText = string.Format(CCommunicationResources.LANGUAGE_MANAGER.getString("MissingReadBeforeWrite"), structParameter.id);

                                    // This error is set on every parameter of the original
                                    // request, not only on this command's parameters, while the
                                    // loops go on with the next command.
                                    setParametersError(a_paramsList, RWParameterErrorEnum.OTHER_ERROR, errorText, "CCommunicationDatabaseScm2.writeParametersToDeviceInternal");
                                    skip = true;
                                    break;
                                }
                                readParameter = readParametersDict[structParameter.id];
                                // A zero timestamp is taken to mean the extra read never set this
                                // parameter, so it counts as a failed read as well.
                                if (readParameter.timeStamp == 0 || readParameter.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                                {
                                    string errorText = string.Format(CCommunicationResources.LANGUAGE_MANAGER.getString("ReadBeforeWriteError"), structParameter.id, readParameter.error.errorText);

                                    setCommandParametersError(parameterDict, command, RWParameterErrorEnum.OTHER_ERROR, errorText, "CCommunicationDatabaseScm2.writeParametersToDeviceInternal");
                                    skip = true;
                                    break;
                                }

                                structParameter.parameterValue = readParameter.data;
                            }
                        }

                        // The inner break could only leave the struct loop; this flag carries the
                        // skip to the command loop, and it also skips the onProgress call below.
                        if (skip)
                        {
                            continue;
                        }


                        // Pre-writes run before the null and virtual checks, so a group after the
                        // first sends them even for a command that is then skipped.
                        if (preWritesExecuted)
                        {
                            var enumerator = parameterDict.GetEnumerator();
                            enumerator.MoveNext();
                            CReadWriteParameter sampleParameter = enumerator.Current.Value;

                            if (!doPreWriteCommands(sampleParameter, getWriteParametersList(sampleParameter.id)))
                            {
                                CTracer.traceError("CCommunicationDatabaseScm2.writeParametersToDeviceInternal", "doPreWriteCommands() failed for command :" + command.id);
                                continue;
                            }
                        }

                        if (command.writeCommand == null)
                        {
                            continue;
                        }

                        // Added for virtual Commands
                        if (command.writeCommand.isVirtualCommand)
                        {
                            CTracer.traceInfo("CCommunicationDatabaseScm2.writeParametersToDeviceInternal", "Virtual Command: " + command.id);
                            // A virtual command sends nothing; its requested parameters are marked
                            // written with a new timestamp and no error.
                            setParametersWritten(parameterDict, command);

                            //test if the user canceled the process
                            if (!onProgress(a_progessDelegate))
                            {
                                return;
                            }

                            continue;
                        }

                        if (!isDeviceConnected())
                        {
                            setCommandParametersError(parameterDict, command, RWParameterErrorEnum.OTHER_ERROR, CCommunicationResources.LANGUAGE_MANAGER.getString("DeviceNotConnected"), "CCommunicationDatabaseScm2.writeParametersToDeviceInternal");

                            //test if the user canceled the process
                            if (!onProgress(a_progessDelegate))
                            {
                                return;
                            }

                            continue;
                        }

                        // The struct, filled above from requested and read values, is encoded into
                        // the bytes that writeCommand sends.
                        command.writeCommand.dataBytes = command.Struct.getByteArrayFromParameterValues();

                        writeCommand(command, a_progessDelegate);

                        if (command.writeCommand.errorEnum != RWParameterErrorEnum.NO_ERROR)
                        {
                            setCommandParametersError(parameterDict, command, command.writeCommand.errorEnum, command.writeCommand.errorText, "CCommunicationDatabaseScm2.writeParametersToDeviceInternal");
                        }
                        else
                        {
                            // Only the error and timestamp change; the caller's data string is
                            // left as it was.
                            setParametersWritten(parameterDict, command);
                        }
                    }
                    catch (Exception ex)
                    {
                        CTracer.traceException("CCommunicationDatabaseScm2.writeParametersToDeviceInternal", ex, "Command failed!");
                        // A null category avoids a second trace of the exception just traced
                        // above.
                        setCommandParametersError(parameterDict, command, RWParameterErrorEnum.OTHER_ERROR, ex.Message, null);
                    }


                    //test if the user canceled the process
                    if (!onProgress(a_progessDelegate))
                    {
                        return;
                    }
                }

                //the pre-write are done after the first readCommand
                preWritesExecuted = true;
            }
        }

        #endregion

        #region internal methods
        /// <summary>
        /// Copies the struct values of a command, decoded from the device answer or held by a
        /// virtual command, into the request parameters with matching plain IDs, and clears their
        /// error and stamps the time. Struct fields that were not requested are ignored.
        /// </summary>
        private void assignValues(Dictionary<string, CReadWriteParameter> a_parameterDict, CCommunicationCommand<TReadCommand, TWriteCommand> a_command)
        {
            foreach (CParameter<TReadCommand, TWriteCommand> structParameter in a_command.Struct.parameters)
            {
                if (a_parameterDict.ContainsKey(structParameter.id))
                {
                    string strValue = structParameter.parameterValue;
                    CReadWriteParameter param = a_parameterDict[structParameter.id];

                    param.data = strValue;
                    param.error = TParameterErrorInfo.NO_ERROR;
                    param.timeStamp = CPerformanceCounter.getAbsoluteMS();
                }
            }
        }

        /// <summary>
        /// Splits on whether the ID contains "$[write:" in any casing. IDs with only
        /// "$[command:...]$" tokens count as plain and share the common group.
        /// </summary>
        private void buildComplexWriteParametersSeperatedLists(IList<CReadWriteParameter> a_parameterList, out List<CReadWriteParameter> a_normalParameters, out List<CReadWriteParameter> a_complexWriteParameters)
        {
            a_normalParameters = new List<CReadWriteParameter>(a_parameterList.Count);
            a_complexWriteParameters = new List<CReadWriteParameter>();

            foreach (CReadWriteParameter param in a_parameterList)
            {
                // This plain ID is computed but does not affect the split.
                string plainParameterID = getPlainParameterID(param.id);

                if (isComplexWriteParameter(param.id))
                {
                    a_complexWriteParameters.Add(param);
                }
                else
                {
                    a_normalParameters.Add(param);
                }
            }
        }

        /// <summary>
        /// Builds the read plan: the first list holds the commands for all plain parameters at
        /// a_quality, and each further list serves one complex parameter at exact quality. Each
        /// list is also a key that leads to its request parameters. Returns false after failing
        /// every parameter in a_parameterList if planning throws.
        /// </summary>
        private bool buildReadCommandsLists(TStructAnalyseQuality a_quality, IList<CReadWriteParameter> a_parameterList, List<CReadWriteParameter> a_normalParameters, List<CReadWriteParameter> a_complexWriteParameters, out List<IList<CCommunicationCommand<TReadCommand, TWriteCommand>>> a_commandsListList, out Dictionary<IList<CCommunicationCommand<TReadCommand, TWriteCommand>>, Dictionary<string, CReadWriteParameter>> a_commandsListParametersDict)
        {
            List<string> strNormalParameterIds = new List<string>(a_normalParameters.Count);
            foreach (CReadWriteParameter param in a_normalParameters)
            {
                strNormalParameterIds.Add(getPlainParameterID(param.id));
            }

            a_commandsListList = new List<IList<CCommunicationCommand<TReadCommand, TWriteCommand>>>();
            a_commandsListParametersDict = new Dictionary<IList<CCommunicationCommand<TReadCommand, TWriteCommand>>, Dictionary<string, CReadWriteParameter>>();


            try
            {

                // Commands named in "$[command:...]$" tokens are passed to the manager so they are
                // part of the plan.
                IList<CCommunicationCommand<TReadCommand, TWriteCommand>> forcedCommands = getForcedCommands(a_normalParameters);

                IList<CCommunicationCommand<TReadCommand, TWriteCommand>> commandsList = communicationDatabaseManager.getReadCommands(strNormalParameterIds, a_quality, forcedCommands);

                a_commandsListList.Add(commandsList);
                // The command list object itself is the dictionary key, so each list must be a
                // distinct instance for Add to succeed. A duplicate key, or two parameters with
                // the same plain ID, throws and is caught below.
                a_commandsListParametersDict.Add(commandsList, createParameterDict(a_normalParameters));


                foreach (CReadWriteParameter param in a_complexWriteParameters)
                {
                    forcedCommands = getForcedCommands(new CReadWriteParameter[] { param });
                    commandsList = communicationDatabaseManager.getReadCommands(new string[] { getPlainParameterID(param.id) }, TStructAnalyseQuality.exact, forcedCommands);

                    a_commandsListList.Add(commandsList);
                    a_commandsListParametersDict.Add(commandsList, createParameterDict(new CReadWriteParameter[] { param }));
                }
            }
            catch (Exception ex)
            {
                CTracer.traceException("CCommunicationDatabaseScm2.buildReadCommandsLists", ex);
                setParametersError(a_parameterList, RWParameterErrorEnum.OTHER_ERROR, string.Format(CCommunicationResources.LANGUAGE_MANAGER.getString("OptimizeErrorException"), ex.Message), "CCommunicationDatabaseScm2.buildReadCommandsLists");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the write plan in the same shape as buildReadCommandsLists and also returns the
        /// IDs the manager needs read before writing. On an exception it fails every parameter in
        /// a_parameterList and returns false.
        /// </summary>
        private bool buildWriteCommandsLists(IList<CReadWriteParameter> a_parameterList, List<CReadWriteParameter> a_normalParameters, List<CReadWriteParameter> a_complexWriteParameters, out List<IList<CCommunicationCommand<TReadCommand, TWriteCommand>>> a_commandsListList, out Dictionary<IList<CCommunicationCommand<TReadCommand, TWriteCommand>>, Dictionary<string, CReadWriteParameter>> a_commandsListParametersDict, out IList<string> a_strAddReadParameterIDs)
        {
            List<string> additionalReadIDs = new List<string>();
            // The out list is assigned before the try block, so it is never null, even when
            // planning fails.
            a_strAddReadParameterIDs = additionalReadIDs;

            List<string> strNormalParameterIds = new List<string>(a_normalParameters.Count);
            foreach (CReadWriteParameter param in a_normalParameters)
            {
                strNormalParameterIds.Add(getPlainParameterID(param.id));
            }

            a_commandsListList = new List<IList<CCommunicationCommand<TReadCommand, TWriteCommand>>>();
            a_commandsListParametersDict = new Dictionary<IList<CCommunicationCommand<TReadCommand, TWriteCommand>>, Dictionary<string, CReadWriteParameter>>();

            try
            {

                IList<CCommunicationCommand<TReadCommand, TWriteCommand>> forcedCommands = getForcedCommands(a_normalParameters);

                IList<string> strAddReadParameterIds;
                IList<CCommunicationCommand<TReadCommand, TWriteCommand>> commandsList = communicationDatabaseManager.getWriteCommands(strNormalParameterIds, out strAddReadParameterIds, forcedCommands);
                // Extra read IDs from all groups are collected into one list, which may hold
                // duplicates. readAdditionalParameters removes the duplicates before it adds each
                // one to a dictionary.
                additionalReadIDs.AddRange(strAddReadParameterIds);

                a_commandsListList.Add(commandsList);
                a_commandsListParametersDict.Add(commandsList, createParameterDict(a_normalParameters));


                foreach (CReadWriteParameter param in a_complexWriteParameters)
                {
                    forcedCommands = getForcedCommands(new CReadWriteParameter[] { param });
                    commandsList = communicationDatabaseManager.getWriteCommands(new string[] { getPlainParameterID(param.id) }, out strAddReadParameterIds, forcedCommands);
                    additionalReadIDs.AddRange(strAddReadParameterIds);

                    a_commandsListList.Add(commandsList);
                    a_commandsListParametersDict.Add(commandsList, createParameterDict(new CReadWriteParameter[] { param }));
                }
            }
            catch (Exception ex)
            {
                CTracer.traceException("CCommunicationDatabaseScm2.buildWriteCommandsLists", ex);
                setParametersError(a_parameterList, RWParameterErrorEnum.OTHER_ERROR, string.Format(CCommunicationResources.LANGUAGE_MANAGER.getString("OptimizeErrorException"), ex.Message), "CCommunicationDatabaseScm2.buildWriteCommandsLists");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keys each parameter by its plain ID; two parameters with the same plain ID make Add
        /// throw, which both planners catch.
        /// </summary>
        private Dictionary<string, CReadWriteParameter> createParameterDict(IList<CReadWriteParameter> a_parameters)
        {
            Dictionary<string, CReadWriteParameter> retVal = new Dictionary<string, CReadWriteParameter>();
            foreach (CReadWriteParameter param in a_parameters)
            {
                retVal.Add(getPlainParameterID(param.id), param);
            }
            return retVal;
        }

        /// <summary>
        /// Keeps, in input order, only the parameters whose plain ID exists in the database and has
        /// the needed access. Each parameter that is dropped gets an error naming its plain ID.
        /// </summary>
        private IList<CReadWriteParameter> createWorkingParameterList(IList<CReadWriteParameter> a_ParameterList, bool a_bRead)
        {
            List<CReadWriteParameter> workingList = new List<CReadWriteParameter>(a_ParameterList.Count);

            foreach (CReadWriteParameter param in a_ParameterList)
            {
                string id = getPlainParameterID(param.id);

                if (!communicationDatabaseManager.parameterDict.ContainsKey(id))
                {
                    // Unknown IDs get a direction-specific message, while known IDs without the
                    // needed access get NotAllowedReadCommand or NotAllowedWriteCommand.
                    string strErrorName = a_bRead ? "UnassignedReadableCommParam" : "UnassignedWriteableCommParam";
                    setParameterError(param, RWParameterErrorEnum.OTHER_ERROR, string.Format(CCommunicationResources.LANGUAGE_MANAGER.getString(strErrorName), id), "CCommunicationDatabaseScm2.createWorkingParameterList");
                    continue;
                }

                if (a_bRead && !communicationDatabaseManager.isParameterReadable(id))
                {
                    setParameterError(param, RWParameterErrorEnum.OTHER_ERROR, string.Format(CCommunicationResources.LANGUAGE_MANAGER.getString("NotAllowedReadCommand"), id), "CCommunicationDatabaseScm2.createWorkingParameterList");
                    continue;
                }

                if (!a_bRead && !communicationDatabaseManager.isParameterWriteable(id))
                {
                    setParameterError(param, RWParameterErrorEnum.OTHER_ERROR, string.Format(CCommunicationResources.LANGUAGE_MANAGER.getString("NotAllowedWriteCommand"), id), "CCommunicationDatabaseScm2.createWorkingParameterList");
                    continue;
                }

                workingList.Add(param);
            }
            
            return workingList;
        }

        /// <summary>
        /// Sends a_writeList through writeParametersToDevice with no progress callback. The first
        /// entry with an error has its error copied onto a_rwParameter, and the method returns
        /// false.
        /// </summary>
        private bool doPreWriteCommands(CReadWriteParameter a_rwParameter, IList<CReadWriteParameter> a_writeList)
        {
            writeParametersToDevice(a_writeList, null);

            foreach (CReadWriteParameter param in a_writeList)
            {
                if (param.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                {
                    setParameterError(a_rwParameter, param.error.errorEnum, param.error.errorText, "CCommunicationDatabaseScm2.doPreWriteCommands");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Collects, without duplicates, the database commands named in "$[command:name:name]$"
        /// tokens of all given IDs. For example, "$[command:A:B]$Temp" yields the commands A and B,
        /// if both exist in commandsDict.
        /// </summary>
        private IList<CCommunicationCommand<TReadCommand, TWriteCommand>> getForcedCommands(IList<CReadWriteParameter> a_parameterList)
        {
            List<CCommunicationCommand<TReadCommand, TWriteCommand>> forcedCommands = new List<CCommunicationCommand<TReadCommand, TWriteCommand>>();

            foreach (CReadWriteParameter param in a_parameterList)
            {
                string strParam = param.id;
                // Each pass handles the first token and removes it, so the next IndexOf finds the
                // next token. Tokens of other kinds, such as write, are removed without effect.
                while (strParam.Contains("$["))
                {
                    //evaluate tolken
                    int iTolkenStart = strParam.IndexOf("$[");
                    int iTolkenEnd = strParam.IndexOf("]$", iTolkenStart);
                    // IndexOf returns -1 when no "]$" follows, which is below the start, so an
                    // unclosed token ends parsing for this ID.
                    if (iTolkenEnd < iTolkenStart)
                    {
                        break;
                    }

                    string strTolken = strParam.Substring(iTolkenStart + 2, iTolkenEnd - iTolkenStart - 2);
                    int iDotIndex = strTolken.IndexOf(':');
                    // A token without a colon, or one that starts with a colon, ends parsing for
                    // this ID, and any later tokens in it are not read.
                    if (iDotIndex <= 0)
                    {
                        break;
                    }

                    string strFirstPart = strTolken.Substring(0, iDotIndex);
                    string strSecondPart = strTolken.Substring(iDotIndex + 1);

                    switch (strFirstPart.ToLowerInvariant())
                    {
                        case ("command"):
                            {
                                // If a name is unknown, the names before it stay added, and the
                                // token is still removed below so parsing goes on.
                                processForcedCommandToken(strSecondPart, forcedCommands);
                                break;
                            }
                        default:
                            break;
                    }

                    // Removes the whole token with its delimiters: for "$[write:X=1]$P" the start
                    // is 0 and the end is 11, so 13 characters go and "P" is left.
                    strParam = strParam.Remove(iTolkenStart, iTolkenEnd - iTolkenStart + 2);
                }
            }

            return forcedCommands;
        }

        /// <summary>
        /// Strips all tokens by taking the text after the last "]$". With "$[write:X=1]$P",
        /// LastIndexOf gives 11, so Substring(13) returns "P"; an ID without "]$" is returned
        /// unchanged.
        /// </summary>
        private string getPlainParameterID(string a_strComplexParameterID)
        {
            if (!a_strComplexParameterID.Contains("]$"))
            {
                return a_strComplexParameterID;
            }

            int index = a_strComplexParameterID.LastIndexOf("]$");
            return a_strComplexParameterID.Substring(index + 2);
        }

        /// <summary>
        /// Turns each "$[write:X=1:Y=2]$" token of a complex ID into parameters to write, here X
        /// with "1" and Y with "2". Token parsing follows getForcedCommands.
        /// </summary>
        private IList<CReadWriteParameter> getWriteParametersList(string a_strComplextWriteID)
        {
            var writeActionList = new List<CReadWriteParameter>();

            while (a_strComplextWriteID.Contains("$["))
            {
                //evaluate tolken
                int iTolkenStart = a_strComplextWriteID.IndexOf("$[");
                int iTolkenEnd = a_strComplextWriteID.IndexOf("]$", iTolkenStart);
                if (iTolkenEnd < iTolkenStart)
                {
                    break;
                }

                string strTolken = a_strComplextWriteID.Substring(iTolkenStart + 2, iTolkenEnd - iTolkenStart - 2);
                int iDotIndex = strTolken.IndexOf(':');
                if (iDotIndex <= 0)
                {
                    break;
                }

                string strFirstPart = strTolken.Substring(0, iDotIndex);
                string strSecondPart = strTolken.Substring(iDotIndex + 1);

                switch (strFirstPart.ToLowerInvariant())
                {
                    case ("write"):
                        {
                            // A malformed pair stops all parsing, and the pairs added before it
                            // are still returned and written.
                            if (!processWriteToken(strSecondPart, writeActionList))
                            {
                                //break while loop if failed!
                                return writeActionList;
                            }
                            break;
                        }
                    default:
                        break;
                }

                a_strComplextWriteID = a_strComplextWriteID.Remove(iTolkenStart, iTolkenEnd - iTolkenStart + 2);
            }

            return writeActionList;
        }

        /// <summary>
        /// Matching is case-insensitive here, while the token delimiters "$[" and "]$" are matched
        /// exactly elsewhere.
        /// </summary>
        private bool isComplexWriteParameter(string a_strParameterID)
        {
            return a_strParameterID.ToLowerInvariant().Contains("$[write:");
        }

        /// <summary>
        /// Splits the text after "command:" at colons and adds each named command once. It returns
        /// false at the first unknown name, and the commands before that name stay in the list.
        /// </summary>
        private bool processForcedCommandToken(string a_strTolkenSecondPart, IList<CCommunicationCommand<TReadCommand, TWriteCommand>> a_forcedCommands)
        {
            string[] strFCs = a_strTolkenSecondPart.Split(':');
            foreach (string strFc in strFCs)
            {
                if (!communicationDatabaseManager.commandsDict.ContainsKey(strFc))
                {
                    // command not found
                    return false;
                }

                CCommunicationCommand<TReadCommand, TWriteCommand> cmd = communicationDatabaseManager.commandsDict[strFc];

                if (!a_forcedCommands.Contains(cmd))
                {
                    a_forcedCommands.Add(cmd);
                }
            }
            return true;
        }

        /// <summary>
        /// Splits the text after "write:" at colons into "id=value" pairs and adds one
        /// CReadWriteParameter for each. Any pair without exactly one "=" returns false, and the
        /// pairs before it stay added.
        /// </summary>
        private bool processWriteToken(string a_strTolkenSecondPart, List<CReadWriteParameter> a_writeParameterActionsList)
        {
            string[] strFCs = a_strTolkenSecondPart.Split(':');
            foreach (string strFc in strFCs)
            {
                string[] parameterValuePair = strFc.Split('=');
                if (parameterValuePair.Length != 2)
                {
                    return false;
                }

                a_writeParameterActionsList.Add(new CReadWriteParameter() { id = parameterValuePair[0], data = parameterValuePair[1] });
            }
            return true;
        }

        /// <summary>
        /// Makes one parameter object for each distinct ID and reads them all in one non-cyclic
        /// call. The dictionary holds those same objects, so whatever that read stores on them is
        /// what the write loop checks.
        /// </summary>
        private void readAdditionalParameters(ProgressDelegate a_progessDelegate, IList<string> strReadParameterIds, out Dictionary<string, CReadWriteParameter> a_readParametersDict)
        {
            // Duplicates come from several groups asking for the same field; without Distinct the
            // Add below would throw on the second copy.
            strReadParameterIds = strReadParameterIds.Distinct().ToList();
            CReadWriteParameter[] parameterArray = new CReadWriteParameter[strReadParameterIds.Count];
            a_readParametersDict = new Dictionary<string, CReadWriteParameter>(strReadParameterIds.Count);
            for (int i = 0; i < parameterArray.Length; i++)
            {
                parameterArray[i] = new CReadWriteParameter { id = strReadParameterIds[i] };
                a_readParametersDict.Add(strReadParameterIds[i], parameterArray[i]);
            }

            readParametersFromDevice(parameterArray, false, a_progessDelegate);
        }

        /// <summary>
        /// Fails only the parameters that are both in this group's dictionary and in the command's
        /// struct, and traces once per command when a category is given.
        /// </summary>
        private void setCommandParametersError(Dictionary<string, CReadWriteParameter> a_paramterDict, CCommunicationCommand<TReadCommand, TWriteCommand> a_command, RWParameterErrorEnum a_errorEnum, string a_strErrorText, string a_strTracerCategory)
        {
            if (!string.IsNullOrEmpty(a_strTracerCategory))
            {
                CTracer.traceError(a_strTracerCategory, string.Format("Command \"{0}\" failed! Details: {1}", a_command.id, a_strErrorText));
            }

            foreach (CParameter<TReadCommand, TWriteCommand> structParameter in a_command.Struct.parameters)
            {
                if (a_paramterDict.ContainsKey(structParameter.id))
                {
                    CReadWriteParameter param = a_paramterDict[structParameter.id];
                    setParameterError(param, a_errorEnum, a_strErrorText, null);
                }
            }
        }

        /// <summary>
        /// Marks one parameter as failed: its data is cleared, the error is set and the time
        /// stamped. An empty text becomes the CommonError resource, and a null parameter is only
        /// traced.
        /// </summary>
        private void setParameterError(CReadWriteParameter a_param, RWParameterErrorEnum a_errorEnum, string a_errorText, string a_tracerCategory)
        {
            if (string.IsNullOrEmpty(a_errorText))
            {
                a_errorText = CCommunicationResources.LANGUAGE_MANAGER.getString("CommonError");
            }

            if (!string.IsNullOrEmpty(a_tracerCategory))
            {
                CTracer.traceError(a_tracerCategory, a_errorText);
            }

            if (a_param != null)
            {
                a_param.data = null;
                a_param.error = new TParameterErrorInfo { errorEnum = a_errorEnum, errorText = a_errorText };
                a_param.timeStamp = CPerformanceCounter.getAbsoluteMS();
            }
        }

        /// <summary>
        /// Traces once for the whole collection, then fails each parameter without tracing again.
        /// </summary>
        private void setParametersError(ICollection<CReadWriteParameter> a_paramsList, RWParameterErrorEnum a_errorEnum, string a_strErrorText, string a_strTracerCategory)
        {
            if (!string.IsNullOrEmpty(a_strTracerCategory))
            {
                CTracer.traceError(a_strTracerCategory, a_strErrorText);
            }
            foreach (CReadWriteParameter param in a_paramsList)
            {
                setParameterError(param, a_errorEnum, a_strErrorText, null);
            }
        }

        /// <summary>
        /// Marks a written command's requested parameters as successful by clearing the error and
        /// stamping the time; other fields of the struct are ignored.
        /// </summary>
        private void setParametersWritten(Dictionary<string, CReadWriteParameter> a_parameterDict, CCommunicationCommand<TReadCommand, TWriteCommand> a_command)
        {
            foreach (CParameter<TReadCommand, TWriteCommand> structParameter in a_command.Struct.parameters)
            {
                if (a_parameterDict.ContainsKey(structParameter.id))
                {
                    CReadWriteParameter param = a_parameterDict[structParameter.id];
                    param.error = TParameterErrorInfo.NO_ERROR;
                    param.timeStamp = CPerformanceCounter.getAbsoluteMS();
                }
            }
        } 
        #endregion
    }
}
