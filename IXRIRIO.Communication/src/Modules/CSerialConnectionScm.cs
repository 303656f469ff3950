/*
 * Adapts a communication-database module to a serial link owned by a CManagedSerialConnection. The
 * connection string, baud rate, parity and reopen wait time are exposed as named communication
 * parameters; names are matched after lower-casing, and any other name goes to the base class.
 * Connecting opens the port if it is closed, and disposing stops the base class workers before
 * closing it.
 */
using System;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.CommunicationDatabase;
using System.Diagnostics;

namespace IXRIRIO.Communication.Modules
{
    public abstract class CSerialConnectionScm<TReadCommand, TWriteCommand> : CCommunicationDatabaseScm2<TReadCommand, TWriteCommand>
        where TReadCommand : CReadWriteCommandBase<TReadCommand, TWriteCommand>, new()
        where TWriteCommand : CReadWriteCommandBase<TReadCommand, TWriteCommand>, new()
    {
        /// <summary>
        /// Keys are lower case because incoming names are lower-cased before the switch, so
        /// "BaudRate" matches too.
        /// </summary>
        protected const string COMM_PARAM_BAUD_RATE = "baudrate";
        protected const string COMM_PARAM_PARITY = "parity";
        protected const string COMM_PARAM_WAIT_TIME_BEFORE_REOPEN = "waittimebeforereopen";


        protected CManagedSerialConnection serialConnection { get; } = new CManagedSerialConnection();

        public override string connection
        {
            get
            {
                return serialConnection.connection;
            }
            set
            {
                serialConnection.connection = value;
            }
        }

        protected override bool connectToDeviceInternal()
        {
            // Reports success whenever opening does not throw; an already open port is left as is.
            if (!serialConnection.isOpen)
            {
                serialConnection.openConnection();
            }
            return true;
        }

        protected override void disconnectFromDeviceInternal()
        {
            if (serialConnection.isOpen)
            {
                serialConnection.closeConnection();
            }

        }

        public override void Dispose()
        {
            // Order matters: the base disposal stops the communication workers before the port is
            // closed under them.
            base.Dispose();
            disconnectFromDeviceInternal();
        }

        public override String getCommunicationParameter(String a_parameterName)
        {
            IXRIRIO.Common.Diagnostics.CTracer.traceMethodBegin("CSerialConnectionScm.getCommunicationParameter", a_parameterName);
            // The base class value wins; the serial settings are only consulted when it is null or
            // empty, and an unknown name returns the base value unchanged. Example: "Parity" with
            // no base value returns the connection's parity as text.
            String retval = base.getCommunicationParameter(a_parameterName);
            try
            {
                if (String.IsNullOrEmpty(retval))
                {
                    switch (a_parameterName.ToLower())
                    {
                        case COMM_PARAM_BAUD_RATE:
                            retval = serialConnection.baud.ToString();
                            break;
                        case COMM_PARAM_PARITY:
                            retval = serialConnection.parity.ToString();
                            break;
                        case COMM_PARAM_WAIT_TIME_BEFORE_REOPEN:
                            retval = serialConnection.openWaitTime.ToString();
                            break;
                    }
                }
                return retval;
            }
            finally
            {
                // Runs on every exit, so the trace records the value actually returned.
                IXRIRIO.Common.Diagnostics.CTracer.traceMethodEnd("CSerialConnectionScm.getCommunicationParameter", retval);
            }
        }

        public override System.Collections.Generic.IList<String> getCommunicationParameterNames()
        {
            // The collection initializer appends the three serial keys after the base names.
            return new System.Collections.Generic.List<String>(base.getCommunicationParameterNames())
            {
                COMM_PARAM_BAUD_RATE, COMM_PARAM_PARITY,  COMM_PARAM_WAIT_TIME_BEFORE_REOPEN
            };
        }

        [DebuggerStepThrough]
        public override System.Collections.Generic.IList<CConnectionInfo> getPossibleConnections()
        {
            // Each port name becomes a connection entry with null as its second argument.
            return serialConnection.getPossibleConnections().Select(s => new CConnectionInfo(s, null)).ToList();
        }

        public override bool isCommunicationParameterSetCompatible(System.Collections.Generic.SortedList<String, String> a_parameterSet)
        {
            bool retval = false;
            try
            {
                // Every entry must match the connection's settings; any key other than baud rate
                // or parity, including the reopen wait time, makes the set incompatible, and an
                // empty set is compatible. Example: {"BaudRate": "9600"} is compatible only at
                // 9600 baud.
                foreach (System.Collections.Generic.KeyValuePair<String, String> entry in a_parameterSet)
                {
                    switch (entry.Key.ToLower())
                    {
                        case COMM_PARAM_BAUD_RATE:
                            if (serialConnection.baud != Int32.Parse(entry.Value))
                                return false;
                            break;
                        case COMM_PARAM_PARITY:
                            if (serialConnection.parity != (ParityType)Enum.Parse(typeof(ParityType), entry.Value))
                                return false;
                            break;
                        default:
                            return false;
                    }
                }
                // retval stays false on the early returns, so the finally trace logs false for
                // them.
                retval = true;
                return retval;
            }
            catch (Exception e)
            {
                // Parse failures are traced and rethrown rather than reported as incompatible.
                IXRIRIO.Common.Diagnostics.CTracer.traceException("CSerialConnectionScm.isCommunicationParameterSetCompatible", e);
                throw;
            }
            finally
            {
                IXRIRIO.Common.Diagnostics.CTracer.traceInfo("CSerialConnectionScm.isCommunicationParameterSetCompatible", retval);
            }
        }

        public override void setCommunicationParameter(String a_parameterName, String a_parameterValue)
        {
            IXRIRIO.Common.Diagnostics.CTracer.traceInfo("CSerialConnectionScm.setCommunicationParameter", a_parameterName, a_parameterValue);
            try
            {
                switch (a_parameterName.ToLower())
                {
                    case COMM_PARAM_BAUD_RATE:
                        serialConnection.baud = Int32.Parse(a_parameterValue);
                        break;
                    case COMM_PARAM_PARITY:
                        // The value is upper-cased before Enum.Parse, which is case-sensitive in
                        // this overload, so a value is accepted only if its upper-case form names
                        // a ParityType member.
                        serialConnection.parity = (ParityType)Enum.Parse(typeof(ParityType), a_parameterValue.ToUpperInvariant());
                        break;
                    case COMM_PARAM_WAIT_TIME_BEFORE_REOPEN:
                        serialConnection.openWaitTime = int.Parse(a_parameterValue);
                        break;
                    default:
                        // Names this class does not know are passed on to the base class.
                        base.setCommunicationParameter(a_parameterName, a_parameterValue);
                        break;
                }
            }
            catch (Exception e)
            {
                IXRIRIO.Common.Diagnostics.CTracer.traceException("CSerialConnectionScm.setCommunicationParameter", e);
                throw;
            }
        }
    }
}
