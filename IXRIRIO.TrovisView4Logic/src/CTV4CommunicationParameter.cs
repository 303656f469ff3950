namespace IXRIRIO.TrovisView4Logic {
    using IXRIRIO.TV4Interfaces;
    using IXRIRIO.CoreDatabaseLogic;
    using IXRIRIO.CoreObjects;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// class for the parameters used in communication
    /// - strings are stored (does not use CTrvParameter class, as it does not fire no events)
    /// - error and success messages are stored besides the up-to-that-time used communication state feature of SAE (integration of both)
    ///   * for performance reasons only when no errors occured, there is only a check for active interface manager during write operations
    ///     in phase of writing, but even for the first error, the state of write operation changes to 2xx, so there is the possibility to distinguish
    ///     if it is a final read state without error, there is no temporily state present: the status can be read as it is, except of write operation
    ///     if a 2xx state is stored and no error occured -> 200 read back only
    ///   * for transfer error messages during write operation -> write verification necessary (s. below)
    /// - only read and write operations are stored (only collection of communication related parameters for AbstractCommandDescriptions) but without
    ///   state but including calculated error message
    /// - for processing parameters, s/z parameters are distincted by validation
    ///   * a_z parameter store the post process enum device mode value in case of a value deviation (particularly necessary for write verification)
    ///     to determine what to do in post process function (roll back)
    /// As a CommParameter can have more than one AP or PAR assigned, it has to be unique and cannot be directly assigned to one data source. So
    /// the data source here is used as states (n.s. has to be transfered to PARs; and the reverse case...).
    /// Another problem is the direct assignment it a CommParameter to a state or transfer error message, because of write and read verification.
    /// The engineering "has to" be put in single steps:
    /// 1. assigning transfer error message
    /// 2. assigning value from application manager or from device (see also CTV4CommunicationParameter::m_dataSource)
    /// a) reading (*multi* APs assigning, validation, but different error messages and later on, post read functions)
    /// b) writing (*multi* GUI assigning, but different error messages, but only one value to send to the device)
    /// ATTENTION: because of parameter assignment during writing, this values can change their owning tree node values!!!
    /// </summary>
    [DebuggerDisplay ("ID={parameter.id}, Name={parameter.name}, State={state}, communicationItem={communicationItem}, rawValue={Value} ")]
    internal class CTV4CommunicationParameter {
        /// <summary>
        /// this enum contains the possible states of a comm parameter;
        /// c = transferCommunication()
        /// p = processThePars()
        /// </summary>
        internal enum TStateCommunication {
            /// <summary>
            /// initalize state of every comm parameter -> can be used in first pre read/write operation
            /// </summary>
            NONE = 0, 
            PRE_FUNCTION_SUCCEEDED, // in p); fired from preFunctionOfPAR
            PRE_FUNCTION_FAILED, // in p); fired from preFunctionOfPAR
            TRANSFER_SUCCEEDED, // in c); fired from assignReadedValue; from after write operation
            TRANSFER_FAILED, // in c); fired from assignTransferError
            TRANSFER_ABORTED,  // in c); fired from transferAbort
            POST_FUNCTION_SUCCEEDED, // in p); fired from readPar
            POST_FUNCTION_FAILED
        }

        #region members
        /// <summary>
        /// parameter reference of parameter that is handled in this communication parameter instance
        /// </summary>
        private IBaseParameter m_parameter = null;

        /// <summary>
        /// communication state (similar to TStateGUI of BaseCommandDescription
        /// </summary>
        private TStateCommunication m_state;

        /// <summary>
        /// previously parameterSource
        /// </summary>
        private TParameterDataSource m_dataSource;

        /// <summary>
        /// needed for pre and post execution functions execution
        /// </summary>
        private CTV4DatabaseFunctions m_dbFunctions;
        #endregion

        #region constructor
        /// <summary>
        /// construcor for the class
        /// </summary>
        /// <param name="a_parameter"></param>
        /// <param name="a_dataSource"></param>
        internal CTV4CommunicationParameter (IBaseParameter a_parameter, TParameterDataSource a_dataSource) {
            // The parameter's database must be a CTV4BaseDatabase, otherwise the cast in the
            // constructor throws. Every instance starts in NONE.
            m_parameter = a_parameter;
            m_state = TStateCommunication.NONE;
            m_dataSource = a_dataSource;
            m_dbFunctions = new CTV4DatabaseFunctions { 
                database = (CTV4BaseDatabase) a_parameter.database };
        }
        #endregion

        #region properties
        /// <summary>
        /// Communication state
        /// </summary>
        internal TStateCommunication state {
            get { return m_state; }
        }

        /// <summary>
        /// returns the additional params
        /// </summary>
        internal IEnumerable<IBaseParameter> getAPs () {
            return m_parameter.getDirectCommunicationDependetParameters ();
        }

        /// <summary>
        /// direct wrapper for the cache methode of the CTrvParameter class
        /// </summary>
        internal string communicationItem {
            get { return m_parameter.communicationItem; }
        }

        /// <summary>
        /// provides access for the corresponding parameter
        /// </summary>
        internal IBaseParameter parameter {
            get { return this.m_parameter; }
        }

        /// <summary>
        /// direct access to parameter wit m_value
        /// </summary>
        internal string Value {
            get { return m_parameter.Value; }
        }
        #endregion

        #region methodes
        /// <summary>
        /// wrapper; only executed once per read() command (potential multiple parameter createion is avoided)
        /// </summary>
        internal void executePreRead () {
            // Runs only from NONE. When the same parameter is reached through several tree nodes
            // or APs, its pre read runs once. Reuse for another read needs reset first.
            if(m_state != TStateCommunication.NONE) {
                return;
            }
            // Execute internal pre read method
            if (m_dbFunctions.database.delayMethodInvoker.invokeActionMethod (m_parameter.preRead)) {
                // The result of the delayed invoke decides the state. Callers check this state
                // rather than catching an exception.
                m_state = TStateCommunication.PRE_FUNCTION_SUCCEEDED;
            } else {
                m_state = TStateCommunication.PRE_FUNCTION_FAILED;
            }
        }

        /// <summary>
        /// Execution of pre write function
        /// </summary>
        internal void executePreWrite () {
            if (m_state != TStateCommunication.NONE) {
                return;
            }
            // Execute pre write method
            if (m_dbFunctions.database.delayMethodInvoker.invokeActionMethod (m_parameter.preWrite)) {
                m_state = TStateCommunication.PRE_FUNCTION_SUCCEEDED;
            } else {
                m_state = TStateCommunication.PRE_FUNCTION_FAILED;
            }
        }

        /// <summary>
        /// wrapper; only executed once per read() command (potential multiple parameter creation is avoided)
        /// </summary>
        /// <param name="a_strValue">the value that has to be assigned to this communication prameter</param>
        /// <param name="a_LastDeviceTime">Last device time of the corresponding parameters</param>
        internal void assignReadedValue (string a_strValue, DateTime a_LastDeviceTime) {
            // Clears a previous error before the new value and the data source are stored, and
            // moves the state to TRANSFER_SUCCEEDED whatever state it had before.
            m_parameter.errorMessage = null; // remove error message
            ((ITV4Parameter)m_parameter).setValueAndParameterSource (a_strValue, m_dataSource);
            ((ITV4Parameter)m_parameter).lastDeviceTime = a_LastDeviceTime;
            m_state = TStateCommunication.TRANSFER_SUCCEEDED;
        }
        
        /// <summary>
        /// Changes the communication parameter to the assigned status, so that all dependet parameters of the
        /// owning tree node will have the Transfer succedded message
        /// </summary>
        /// <param name="a_LastDeviceTime">The last device time.</param>
        internal void changeToAssigned (DateTime a_LastDeviceTime) {
            // Only a parameter whose pre function succeeded is marked transferred. Failed or
            // already transferred entries keep their state.
            if (m_state != TStateCommunication.PRE_FUNCTION_SUCCEEDED) {
                return;
            }
            m_parameter.errorMessage = null; // remove error message
            m_parameter.parameterSource = m_dataSource;
            ((ITV4Parameter)m_parameter).lastDeviceTime = a_LastDeviceTime;
            m_state = TStateCommunication.TRANSFER_SUCCEEDED;
        }

        /// <summary>
        /// Informs the communication parameter that the corresponding parameter was successfully written
        /// </summary>
        internal void valueSuccessfullyWritten () {
            m_parameter.errorMessage = null; // remove error message
            m_parameter.parameterSource = m_dataSource;
            m_state = TStateCommunication.TRANSFER_SUCCEEDED;
        }

        /// <summary>
        /// wrapper; only executed once per read() command (potential multiple parameter createion is avoided)
        /// </summary>
        /// <param name="a_strErrorMessage"></param>
        /// <param name="a_LastDeviceTime"></param>
        internal void assignTransferError (string a_strErrorMessage, DateTime a_LastDeviceTime) {
            // Unlike transferAbort, this stores the message on the parameter, so the error stays
            // visible until a later successful assignment clears it.
            m_parameter.errorMessage = a_strErrorMessage;
            ((ITV4Parameter)m_parameter).lastDeviceTime = a_LastDeviceTime;
            m_state = TStateCommunication.TRANSFER_FAILED;
        }

        /// <summary>
        /// wrapper; only executed onec per read() / write() command, when aborting is executed (potential multiple parameter createion is avoided)
        /// NOTE: this method does not SET A errorMessage, so there will never be a reference to the errorMessage of parameter in the TreeNodeErrorMap
        /// </summary>
        internal void transferAbort () {
            // Only the state changes. The value, error message and device time of the parameter
            // stay as they were.
            m_state = TStateCommunication.TRANSFER_ABORTED;
        }

        /// <summary>
        /// Informs the communication parameter that a preFunction of aPar failed, preventing this current parameter
        /// with a status delearating the failure of its pre function
        /// </summary>
        internal void preFunctionOfAPFailed () {
            // Overwrites any current state unconditionally. This also blocks the post functions,
            // because they require TRANSFER_SUCCEEDED.
            m_state = TStateCommunication.PRE_FUNCTION_FAILED;
        }

        /// <summary>
        /// Execution of post read command;
        /// is only executed after a successful transfer
        /// </summary>
        internal void executePostRead () {
            // Without a successful transfer, the post read is skipped and the state stays as it
            // is. readParametersInternal then sees no POST_FUNCTION_SUCCEEDED and reports ERROR.
            if (m_state != TStateCommunication.TRANSFER_SUCCEEDED) {
                return;
            }
            if (m_dbFunctions.database.delayMethodInvoker.invokeActionMethod(m_parameter.postRead)) {
                m_state = TStateCommunication.POST_FUNCTION_SUCCEEDED;
            } else {
                m_state = TStateCommunication.POST_FUNCTION_FAILED;
            }
        }

        /// <summary>
        /// Execution of post write function;
        /// is only executed after a successful transfer
        /// </summary>
        internal void executePostWrite() {
            if (m_state != TStateCommunication.TRANSFER_SUCCEEDED) {
                return;                       
            }
            // execute post function
            if (m_dbFunctions.database.delayMethodInvoker.invokeActionMethod(m_parameter.postWrite)) {
                m_state = TStateCommunication.POST_FUNCTION_SUCCEEDED;
            } else {
                m_state = TStateCommunication.POST_FUNCTION_FAILED;                        
            }
        }

        /// <summary>
        /// resets the communication state
        /// </summary>
        internal void reset() {
            // Needed before reusing the instance, because the pre functions run only from NONE.
            m_state = TStateCommunication.NONE;                        
        }
        
        /// <summary>
        /// Execution of pre and post functions
        /// </summary>
        /// <param name="a_prePostFunction">The prePostFunction.</param>
        internal void executePrePost(CTV4DatabaseFunctions.TPrePostFunction a_prePostFunction) {
            switch (a_prePostFunction) {
                case CTV4DatabaseFunctions.TPrePostFunction.preReadAction: {
                        executePreRead();
                    break;
                }
                case CTV4DatabaseFunctions.TPrePostFunction.preWriteAction: {
                        executePreWrite();
                    break;
                }
                case CTV4DatabaseFunctions.TPrePostFunction.postReadAction: {
                        executePostRead();
                    break;
                }
                case CTV4DatabaseFunctions.TPrePostFunction.postWriteAction: {
                        executePostWrite();
                    break;
                } 
                // Any TPrePostFunction value not listed above throws an exception.
                default: {
                        throw new Exception("Unknown TPrePostFunction");
                }                                   
            }
        }
        #endregion
    }    
}
