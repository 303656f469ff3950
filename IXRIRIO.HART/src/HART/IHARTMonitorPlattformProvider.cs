using IXRIRIO.HARTMonitor;

namespace IXRIRIO.HART
{
    /// <summary>
    /// an interface the monitor can query to create an os platform specific hart monitor
    /// </summary>
    public interface IHARTMonitorPlattformProvider
    {
        /// <summary>
        /// Returns a monitor for the current operating system.
        /// </summary>
        IHARTMonitor createHARTMonitor();
    }
}
