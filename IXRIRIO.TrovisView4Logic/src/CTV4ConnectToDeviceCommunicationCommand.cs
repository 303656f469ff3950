/*
 * Opens a device connection under the guid given at construction and, when asked, checks version
 * and status parameters on that connection. A version conversion is reported through the out flag.
 * An ERROR result, or any exception thrown by the check, closes the connection again before the
 * exception goes on. The connection is therefore left open only on success, for a later disconnect
 * command with the same guid.
 */
using System;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    class CTV4ConnectToDeviceCommunicationCommand : CTV4BaseCommunicationCommand
    {
        /// <summary>
        /// When false, execute only connects and makes no parameter check.
        /// </summary>
        private Boolean m_bCheckVersionAndStatusParams;

        internal CTV4ConnectToDeviceCommunicationCommand(Boolean a_bCheckVersionAndStatusParams, Guid a_guid, asyncCommunicationDelegate a_callback, TCommunicationCommand a_command, Object[] a_commandArgs, Boolean a_bIsFinalStep, Object a_tag)
            : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag)
        {
            m_bCheckVersionAndStatusParams = a_bCheckVersionAndStatusParams;
            m_guid = a_guid;
        }

        internal override bool execute(out bool a_bVersionConverted, out bool a_bRequeue)
        {
            a_bVersionConverted = false;
            a_bRequeue = false;
            fireCommunicationCommandStart();
            Boolean bSucces = connectToDevice(m_guid);
            try
            {
                // The check runs only after a successful connect; results other than ERROR and
                // VERSION_CONVERTED keep the connection open and count as success.
                if (m_bCheckVersionAndStatusParams && bSucces)
                {
                    CommunicationResultType resultType = checkVersionAndStatusParams();
                    if (resultType == CommunicationResultType.ERROR)
                    {
                        throw new Exception(""); //wird vom CommunicationThread ignoriert
                    }
                    if (resultType == CommunicationResultType.VERSION_CONVERTED)
                    {
                        a_bVersionConverted = true;
                    }
                }
            }
            catch (Exception)
            {
                disconnectFromDevice();
                throw;
            }
            return false; // siehe CTV4DisconnectFromDeviceCommunicationCommand::execute
        }
    }
}
