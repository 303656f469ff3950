/*
 * Event data that hands a command starter an AutoResetEvent, exposed as signalReady and supplied
 * at construction.
 */
using System;
using System.Threading;

namespace IXRIRIO.TrovisView4Logic
{
    public class CCommunicationCommandStartEventArgs : EventArgs
    {
        public CCommunicationCommandStartEventArgs(AutoResetEvent a_handle)
        {
            signalReady = a_handle;
        }

        public AutoResetEvent signalReady { get; private set; }
    }
}
