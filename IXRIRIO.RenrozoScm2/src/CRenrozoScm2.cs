/*
 * Implements a serial communication module for a framed request/reply protocol on top of the
 * generic serial SCM base class. writeCommand sends the telegram built by the write command, and
 * readCommand then parses one reply byte by byte through a state machine driven by MessageByte. A
 * reply is either a lone acknowledge byte or a full frame: doubled length, a second start token,
 * fixed address bytes, command id, payload, additive checksum and stop token. Both paths report
 * failures through errorEnum and errorText on the command instead of letting exceptions escape.
 * They share m_lastTimeout so the serial timeout is only reset when it changes, and readByte
 * retries each single-byte receive up to m_maxErrorRetries times.
 */
using System;
using System.Threading;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.Communication.Modules;
using IXRIRIO.GenericSCM2;
using IXRIRIO.RenrozoCommunicationDatabase;

namespace IXRIRIO.RenrozoScm2
{
    /// <summary>
    /// The generic arguments tie this module to the read and write command types whose dataBytes,
    /// errorEnum and errorText it fills in.
    /// </summary>
    public class CRenrozoScm2 : CSerialConnectionScm<CRenrozoReadCommand, CRenrozoWriteCommand>
    {
        /* PROTOCOL TOKENS */
        #region
        private const byte COMMUNICATION_STARTTOKEN = 0x68;
        /// <summary>
        /// When this arrives in place of the start token, the reply is complete as a single byte
        /// and no checksum or stop token follows.
        /// </summary>
        private const byte COMMUNICATION_ACKNOWLEDGE = 0x90;
        /// <summary>
        /// The destination byte of a reply must equal this value exactly and is added into the
        /// checksum.
        /// </summary>
        private const byte COMMUNICATION_DAPROCESS = 0x80;
        /// <summary>
        /// The source byte of a reply must equal this value exactly and is also added into the
        /// checksum.
        /// </summary>
        private const byte COMMUNICATION_PROCESS = 0x00;
        private const byte COMMUNICATION_STOPTOKEN = 0x16;
        #endregion

        /* COMMUNICATION INIT AND SET / GET COMMUNICATION PARAMETER FUNCTIONALITY*/
        #region
        private CCommunicationDatabaseManager<CRenrozoReadCommand, CRenrozoWriteCommand> m_communicationDatabaseManager = new CCommunicationDatabaseManager<CRenrozoReadCommand, CRenrozoWriteCommand>();

        /// <summary>
        /// Returns the single manager instance created together with this object.
        /// </summary>
        protected override CCommunicationDatabaseManager<CRenrozoReadCommand, CRenrozoWriteCommand> communicationDatabaseManager
        {
            get
            {
                return this.m_communicationDatabaseManager;
            }
        }

        /// <summary>
        /// The base class lookup wins; only when it yields null or empty is "databasefilename" (any
        /// letter case) answered from databaseFileName, and every other unknown name returns an
        /// empty string.
        /// </summary>
        public override string getCommunicationParameter(string a_strParameterName)
        {
            this.addLogLine("getCommunicationParameter, Args: " + a_strParameterName, 0);

            // first try the default name-value pair
            string toReturn = base.getCommunicationParameter(a_strParameterName);

            // if not found, try to check for database filename
            if (String.IsNullOrEmpty(toReturn))
            {
                switch (a_strParameterName.ToLower())
                {
                    case "databasefilename":
                        toReturn = this.databaseFileName;
                        break;
                    default:
                        toReturn = String.Empty;
                        break;
                }
            }

            this.addLogLine("getCommunicationParameter, Return Value: " + toReturn, 0);
            return toReturn;
        }

        /// <summary>
        /// The incoming name is lower-cased before the switch, so this key must stay all lower case
        /// to match.
        /// </summary>
        private const string COMM_PARAM_MAX_ERROR_RETRIES = "maxerrorretries";

        public override void setCommunicationParameter(string a_strParameterName, string a_strParameterValue)
        {
            base.addLogLine("setCommunicationParameter", "Param name: \"" + a_strParameterName + "\" value: \"" + a_strParameterValue + "\"");
            switch (a_strParameterName.ToLower())
            {
                case COMM_PARAM_MAX_ERROR_RETRIES:
                    // Int32.Parse throws on a non-numeric value and nothing here catches it. A
                    // value of 0 or below makes readByte skip receiving entirely, so every read
                    // then ends as a timeout.
                    this.m_maxErrorRetries = Int32.Parse(a_strParameterValue);
                    break;
                default:
                    base.setCommunicationParameter(a_strParameterName, a_strParameterValue);
                    break;
            }
        }
        #endregion

        /* LOGGING FUNCTIONALITY */
        #region
        private ILogging m_logging = new CNullLogging();

        /// <summary>
        /// Starts as a CNullLogging object until a caller assigns another logger.
        /// </summary>
        public override ILogging log
        {
            get
            {
                return this.m_logging;
            }
            set
            {
                this.m_logging = value;
            }
        }

        /// <summary>
        /// Tags every message from this class with the same source name and the given priority.
        /// </summary>
        private void addLogLine(string a_strMessage, int a_nPriority)
        {
            base.addLogLine("CRenrozoSCM2", a_strMessage, a_nPriority);
        }
        #endregion

        /* MODULE PROPERTIES */
        #region
        public override string moduleName
        {
            get
            {
                // The reported module name is this fixed string, not derived from the class name.
                return "LegacyScm2";
            }
        }
        #endregion

        /* CHANNEL READ FUNCTIONS */
        #region
        private enum MessageByte
        {
            START_TOKEN = 0,
            DATA_LENGTH1 = 1,
            DATA_LENGTH2 = 2,
            START_TOKEN2 = 3,
            DA_BYTE = 4,
            SA_BYTE = 5,
            COMMAND_ID = 6,
            DATA = 7,
            CHECKSUM = 8,
            END_TOKEN = 9,
            FINISHED = 10
        }

        /// <summary>
        /// Counts receive attempts per byte, not per telegram.
        /// </summary>
        private int m_maxErrorRetries = 3;
        protected override void readCommand(CCommunicationCommand<CRenrozoReadCommand, CRenrozoWriteCommand> a_command, ProgressDelegate a_progessDelegate)
        {
            this.addLogLine("readCommand", 0);
            // Results are reset first so nothing left from an earlier use of the same command
            // object survives a failed read.
            a_command.readCommand.dataBytes = new byte[0];
            a_command.readCommand.errorEnum = RWParameterErrorEnum.NO_ERROR;
            a_command.readCommand.errorText = string.Empty;

            if (a_command.readDelay > 0)
            {
                System.Threading.Thread.Sleep(a_command.readDelay);
            }

            string sErrorMessage = string.Empty;
            try
            {
                this.updateTimeout(a_command.readTimeout);

                bool finished = false;
                MessageByte messageByte = MessageByte.START_TOKEN;

                // Holds the running sum of DA, SA, command id and payload bytes, keeping only the
                // low 8 bits; for example 0x80 + 0x00 + 0x05 + 0x10 + 0x20 gives 0xB5, and 0x80 +
                // 0x00 + 0xA0 gives 0x20.
                byte checkSum = 0x00;
                int lengthByte = 0x00;
                byte oneByte = 0x00;

                do
                {
                    // Every loop pass consumes exactly one byte before the switch; only the DATA
                    // state reads further bytes on its own. A timeout returns at once and skips
                    // the closing log line.
                    if (!this.readByte(out oneByte))
                    {
                        a_command.readCommand.errorEnum = RWParameterErrorEnum.TIMEOUT;
                        a_command.readCommand.errorText = "Timeout detected!";
                        return;
                    }

                    switch (messageByte)
                    {
                        case MessageByte.START_TOKEN:
                            if (oneByte == COMMUNICATION_STARTTOKEN)
                            {
                                messageByte = MessageByte.DATA_LENGTH1;
                            }
                            else if (oneByte == COMMUNICATION_ACKNOWLEDGE)
                            {
                                // The acknowledge byte itself becomes the whole result.
                                a_command.readCommand.dataBytes = new byte[] { oneByte };
                                finished = true;
                            }
                            else
                            {
                                // There is no resynchronisation: any other first byte ends the
                                // read with an error rather than being skipped.
                                sErrorMessage = string.Format("Legacy protocol violation! Start token '0x{0:X2}' or acknowledge byte '0x{1:X2}' expected! Received value: '0x{2:X2}'", COMMUNICATION_STARTTOKEN, COMMUNICATION_ACKNOWLEDGE, oneByte);
                            }
                            break;
                        case MessageByte.DATA_LENGTH1:
                            lengthByte = oneByte;
                            messageByte = MessageByte.DATA_LENGTH2;
                            break;
                        case MessageByte.DATA_LENGTH2:
                            // The length is sent twice and both copies must agree; a mismatch
                            // aborts the read.
                            if (lengthByte == oneByte)
                            {
                                messageByte = MessageByte.START_TOKEN2;
                            }
                            else
                            {
                                sErrorMessage = string.Format("Legacy protocol violation! The second data length byte must be identical with the first one! Received values: '0x{0:X2}' and '0x{1:X2}'", lengthByte, oneByte);
                            }
                            break;
                        case MessageByte.START_TOKEN2:
                            if (oneByte == COMMUNICATION_STARTTOKEN)
                            {
                                messageByte = MessageByte.DA_BYTE;
                            }
                            else
                            {
                                sErrorMessage = string.Format("Legacy protocol violation! Second start token '0x{0:X2}' expected! Received value: '0x{1:X2}'", COMMUNICATION_STARTTOKEN, oneByte);
                            }
                            break;
                        case MessageByte.DA_BYTE:
                            if (oneByte == COMMUNICATION_DAPROCESS)
                            {
                                checkSum += oneByte;
                                messageByte = MessageByte.SA_BYTE;
                            }
                            else
                            {
                                sErrorMessage = string.Format("Legacy protocol violation! DA_PROCESS token '0x{0:X2}' expected! Received value: '0x{1:X2}'", COMMUNICATION_DAPROCESS, oneByte);
                            }
                            break;
                        case MessageByte.SA_BYTE:
                            if (oneByte == COMMUNICATION_PROCESS)
                            {
                                checkSum += oneByte;
                                messageByte = MessageByte.COMMAND_ID;
                            }
                            else
                            {
                                sErrorMessage = string.Format("Legacy protocol violation! SA_BYTE token '0x{0:X2}' expected! Received value: '0x{1:X2}'", COMMUNICATION_PROCESS, oneByte);
                            }
                            break;
                        case MessageByte.COMMAND_ID:
                            // this is always ignored, since the received package cannot be identified by this value.
                            // this SCM is designed to work with no more than one outstanding request.
                            // therefore we are sure, that the received package is the response of the 
                            // previously send command.

                            checkSum += oneByte;
                            // A zero length skips the DATA state, so the next byte read is the
                            // checksum.
                            if (lengthByte > 0x00)
                            {
                                messageByte = MessageByte.DATA;
                            }
                            else
                            {
                                messageByte = MessageByte.CHECKSUM;
                            }

                            break;
                        case MessageByte.DATA:

                            // On entry, oneByte already holds the first payload byte. The loop
                            // stores it and reads the next byte only while more payload remains,
                            // so no extra byte is consumed; for length 3 it stores b0, reads b1,
                            // stores b1, reads b2, stores b2 and stops, and the next pass reads
                            // the checksum.
                            a_command.readCommand.dataBytes = new byte[lengthByte];

                            for (int i = 0; i < lengthByte; ++i)
                            {
                                a_command.readCommand.dataBytes[i] = oneByte;
                                checkSum += oneByte;

                                // The check i < lengthByte - 1 keeps the loop from reading past
                                // the last payload byte.
                                if ((i < (lengthByte - 1)) && (!this.readByte(out oneByte)))
                                {
                                    a_command.readCommand.errorEnum = RWParameterErrorEnum.TIMEOUT;
                                    a_command.readCommand.errorText = "Timeout detected!";
                                    return;
                                }
                            }

                            messageByte = MessageByte.CHECKSUM;
                            break;
                        case MessageByte.CHECKSUM:
                            // The received checksum byte is compared with the low 8 bits of the
                            // running sum built from the DA byte onward.
                            byte calcChecksum = (byte)(checkSum & 0xFF);
                            if (oneByte == calcChecksum)
                            {
                                messageByte = MessageByte.END_TOKEN;
                            }
                            else
                            {
                                sErrorMessage = String.Format("Legacy protocol violation! Checksum error detected! Expected checksum '0x{0:X2}'. Received checksum: '0x{1:X2}'", calcChecksum, oneByte);
                            }
                            break;
                        case MessageByte.END_TOKEN:
                            if (oneByte == COMMUNICATION_STOPTOKEN)
                            {
                                finished = true;
                                messageByte = MessageByte.FINISHED;
                            }
                            else
                            {
                                sErrorMessage = String.Format("Legacy protocol violation! End token '0x{0:X2}' expected! Received value: '0x{1:X2}'", COMMUNICATION_STOPTOKEN, oneByte);
                            }
                            break;
                    }

                    // The check runs after every byte: any protocol violation discards the data,
                    // marks OTHER_ERROR and leaves the do-while loop at once.
                    if (!String.IsNullOrEmpty(sErrorMessage))
                    {
                        a_command.readCommand.dataBytes = new byte[0];
                        a_command.readCommand.errorEnum = RWParameterErrorEnum.OTHER_ERROR;
                        a_command.readCommand.errorText = sErrorMessage;
                        break;
                    }

                } while (!finished);
            }
            catch (Exception exp)
            {
                // An exception from updateTimeout or the serial receive ends as OTHER_ERROR
                // carrying the exception message, with no data.
                a_command.readCommand.errorEnum = RWParameterErrorEnum.OTHER_ERROR;
                a_command.readCommand.errorText = exp.Message;
                a_command.readCommand.dataBytes = new byte[0];
            }
            // On success the logged error text is empty; after an exception it is also empty,
            // because the exception message is stored only in errorText.
            this.addLogLine("readCommand returned - Error text: " + sErrorMessage, 0);
        }

        /// <summary>
        /// A one-byte buffer kept on the instance and reused for every receive instead of being
        /// allocated per byte.
        /// </summary>
        private byte[] m_receiveBuffer = new byte[1];
        /// <summary>
        /// Makes up to m_maxErrorRetries receive calls; with 3, a success on the second call
        /// returns that byte, while three failures return false with a_result set to 0.
        /// </summary>
        private bool readByte(out byte a_result)
        {
            int retryNumber = 0;
            while (retryNumber < this.m_maxErrorRetries)
            {
                if (this.serialConnection.receiveData(m_receiveBuffer, 1))
                {
                    a_result = m_receiveBuffer[0];
                    return true;
                }
                else
                {
                    retryNumber++;
                }
            }

            a_result = 0;
            return false;
        }
        #endregion

        /* CHANNEL WRITE FUNCTIONALITY */
        #region
        protected override void writeCommand(CCommunicationCommand<CRenrozoReadCommand, CRenrozoWriteCommand> a_command, ProgressDelegate a_progessDelegate)
        {
            this.addLogLine("writeCommand", 0);

            try
            {
                if (a_command.writeDelay > 0)
                {
                    System.Threading.Thread.Sleep(a_command.writeDelay);
                }

                this.updateTimeout(a_command.writeTimeout);
                // The connection is cleared on every write before sending; readCommand depends on
                // the next received frame being the reply to this telegram.
                this.serialConnection.clearCommunication();

                // Framing of outgoing telegrams is done by the write command object, not by this
                // class.
                byte[] telegramm = a_command.writeCommand.convertToByteArray();
                try
                {
                    this.serialConnection.sendData(telegramm);
                }
                catch (TimeoutException)
                {
                    // Only a send timeout maps to TIMEOUT, and it returns without the closing log
                    // line; any other exception falls through to the outer handler as OTHER_ERROR.
                    a_command.writeCommand.errorEnum = RWParameterErrorEnum.TIMEOUT;
                    a_command.writeCommand.errorText = "Timeout detected!";
                    return;
                }
            }
            catch (Exception exp)
            {
                a_command.writeCommand.errorEnum = RWParameterErrorEnum.OTHER_ERROR;
                a_command.writeCommand.errorText = exp.Message;
            }
            this.addLogLine("writeCommand returned", 0);
        }
        #endregion

        /* TIMEOUT FUNCTIONALITY */
        #region
        private int m_lastTimeout = 0;
        /// <summary>
        /// Calls setTimeout only when the value differs from the last one applied; for example, a
        /// read and a write both at 500 cause one call, and a later 1000 causes a second. Because
        /// the cache starts at 0, a first request for 0 never reaches the connection.
        /// </summary>
        private void updateTimeout(int a_newTimeout)
        {
            if (a_newTimeout != this.m_lastTimeout)
            {
                this.serialConnection.setTimeout(a_newTimeout);
                this.m_lastTimeout = a_newTimeout;
            }
        }
        #endregion
    }
}
