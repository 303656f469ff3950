namespace IXRIRIO.Common.Services
{
    /// <summary>
    /// Takes log messages.
    /// </summary>
    public interface ILoggingService
    {
        void clear();

        void log(string a_logMessage);

        void logLine(string a_logMessage);
    }
}
