using System;
using System.Threading;

namespace IXRIRIO.Common.Diagnostics
{
    /// <summary>
    /// The lines of a trace log file: a header, then one line a message.
    /// </summary>
    public static class CTracerMessageBuilder
    {
        public static string getTracerHeader()
        {
            return "Time\tThread\tCategory\tMessage";
        }

        public static string buildTracerMessageString(string a_strCategory, string a_strMessage)
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + Thread.CurrentThread.ManagedThreadId + "\t" + a_strCategory + "\t" + a_strMessage;
        }
    }
}
