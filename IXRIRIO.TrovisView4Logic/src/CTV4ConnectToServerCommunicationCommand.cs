/*
 * Opens the server connection as a single step, with no device guid and, unlike the device connect
 * command, no start notification; both out flags stay false and execute returns false.
 */
using System;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    class CTV4ConnectToServerCommunicationCommand : CTV4BaseCommunicationCommand
    {
        public CTV4ConnectToServerCommunicationCommand(TCommunicationCommand a_command, asyncCommunicationDelegate a_callback, Object[] a_commandArgs, Boolean a_bIsFinalStep, Object a_tag)
            : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag)
        {
        }
        internal override bool execute(out bool a_bVersionConverted, out bool a_bRequeue)
        {
            a_bVersionConverted = false;
            a_bRequeue = false;
            connectToServer();
            return false;
        }
    }
}
