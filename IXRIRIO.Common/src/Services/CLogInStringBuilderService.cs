/*
 * Collects log output in memory: every call appends to the public stringBuilder, which callers
 * read or clear themselves. When isTimestampPrefixEnabled is set, log and logLine put the local
 * time in timestampFormat plus three spaces in front of the message. logEmptyLine and logSeparator
 * never add that prefix.
 */
using System;
using System.Text;

namespace IXRIRIO.Common.Services
{
    public class CLogInStringBuilderService : ILoggingService
    {
        public StringBuilder stringBuilder { get; } = new StringBuilder();

        public bool isTimestampPrefixEnabled { get; set; } = false;

        /// <summary>
        /// By default this renders the date, the time and the milliseconds, with the milliseconds
        /// after a colon.
        /// </summary>
        public string timestampFormat { get; set; } = "yyyy-MM-dd, HH:mm:ss:fff";

        #region ILoggingService

        public void clear()
        {
            this.stringBuilder.Clear();
        }

        /// <summary>
        /// Appends no line break, so successive log calls run together on one line.
        /// </summary>
        public void log(string a_logMessage)
        {
            if (this.isTimestampPrefixEnabled)
            {
                this.stringBuilder.Append(DateTime.Now.ToString(this.timestampFormat));
                this.stringBuilder.Append("   ");
            }

            this.stringBuilder.Append(a_logMessage);
        }

        public void logLine(string a_logMessage)
        {
            if (this.isTimestampPrefixEnabled)
            {
                this.stringBuilder.Append(DateTime.Now.ToString(this.timestampFormat));
                this.stringBuilder.Append("   ");
            }

            this.stringBuilder.AppendLine(a_logMessage);
        }

        public void logEmptyLine()
        {
            this.stringBuilder.AppendLine(String.Empty);
        }

        public void logSeparator()
        {
            this.stringBuilder.AppendLine("----------");
        }
        #endregion
    }
}
