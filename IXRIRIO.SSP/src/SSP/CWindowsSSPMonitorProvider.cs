/*
 * Supplies the platform provider, which returns a new CSSPMonitor on every request.
 */
using IXRIRIO.SSPMonitor;
namespace IXRIRIO.SSP
{
    public class CWindowsSSPMonitorProvider : ISSPMonitorPlattformProvider
    {
        public ISSPMonitor createSSPMonitor()
        {
            return new CSSPMonitor();
        }
    }
}
