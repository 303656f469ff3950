/*
 * Carries one log message text as event data; the text is fixed at construction.
 */
using System;

namespace IXRIRIO.Common.Services
{
    public class CLogMessageEventArgs : EventArgs
    {
        public string logMessage { get; }

        public CLogMessageEventArgs(string a_logMessage)
        {
            this.logMessage = a_logMessage;
        }
    }
}
