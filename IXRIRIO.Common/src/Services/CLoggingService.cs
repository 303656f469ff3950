/*
 * Forwards logging calls as events instead of storing text. clear raises Clear, while log and
 * logLine raise LogMessageReceived, with logLine appending Environment.NewLine. Without
 * subscribers the calls do nothing.
 */
using System;

namespace IXRIRIO.Common.Services
{
    public class CLoggingService : ILoggingService
    {
        public event EventHandler Clear;

        public event EventHandler<CLogMessageEventArgs> LogMessageReceived;

        public void clear()
        {
            this.Clear?.Invoke(this, EventArgs.Empty);
        }

        public void log(string a_logMessage)
        {
            this.LogMessageReceived?.Invoke(this, new CLogMessageEventArgs(a_logMessage));
        }

        public void logLine(string a_logMessage)
        {
            this.LogMessageReceived?.Invoke(this, new CLogMessageEventArgs(a_logMessage + Environment.NewLine));
        }
    }
}
