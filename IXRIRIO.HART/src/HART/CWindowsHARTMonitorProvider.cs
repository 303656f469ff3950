using IXRIRIO.HARTMonitor;

namespace IXRIRIO.HART
{
    public class CWindowsHARTMonitorProvider : IHARTMonitorPlattformProvider
    {
        /// <summary>
        /// Each call returns a new, separate monitor instance.
        /// </summary>
        public IHARTMonitor createHARTMonitor()
        {
            return new CHARTMonitor();
        }
    }
}
