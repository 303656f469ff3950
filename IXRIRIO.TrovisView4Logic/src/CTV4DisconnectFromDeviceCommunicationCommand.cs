/*
 * Closes the device connection for the guid given at construction, which is stored in the same
 * inherited m_guid field the connect command fills. The start notification is raised before
 * disconnecting, and no version conversion or requeue is ever reported.
 */
using System;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    class CTV4DisconnectFromDeviceCommunicationCommand : CTV4BaseCommunicationCommand
    {
        internal CTV4DisconnectFromDeviceCommunicationCommand(Guid a_guid, asyncCommunicationDelegate a_callback, TCommunicationCommand a_command, Object[] a_commandArgs, Boolean a_bIsFinalStep, Object a_tag)
            : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag)
        {
            m_guid = a_guid;
        }

        internal override bool execute(out bool a_bVersionConverted, out bool a_bRequeue)
        {
            fireCommunicationCommandStart();
            a_bVersionConverted = false;
            a_bRequeue = false;
            disconnectFromDevice();
            return false;
        }
    }
}
