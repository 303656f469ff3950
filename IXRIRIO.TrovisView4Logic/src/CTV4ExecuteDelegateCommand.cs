/*
 * Runs an arbitrary delegate as one step in the command sequence by handing it to the application
 * control manager's invoke object. It has no callback or tag, and execute returns false with both
 * out flags cleared.
 */
using System;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    class CTV4ExecuteDelegateCommand : CTV4BaseCommunicationCommand
    {
        private Object m_state;
        private CTV4ExecuteDelegateCommandDelegate m_delegate;

        internal CTV4ExecuteDelegateCommand(CTV4ExecuteDelegateCommandDelegate a_delegate, Object a_state, TCommunicationCommand a_command, Object[] a_commandArgs, Boolean a_bIsFinalStep)
            : base(null, a_command, a_commandArgs, a_bIsFinalStep, null)
        {
            m_delegate = a_delegate;
            m_state = a_state;
        }

        internal override bool execute(out bool a_bVersionConverted, out bool a_bRequeue)
        {
            a_bVersionConverted = false;
            a_bRequeue = false;
            // m_state is wrapped as the only element of the argument array, so the delegate
            // receives it as its single parameter.
            communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(m_delegate, new object[] { m_state });
            return false;
        }
    }
}
