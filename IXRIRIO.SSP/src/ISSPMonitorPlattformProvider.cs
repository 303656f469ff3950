using IXRIRIO.SSPMonitor;

namespace IXRIRIO.SSP
{
    /// <summary>
    /// an interface the ssp module can query to create an os platform specific ssp monitor
    /// </summary>
    public interface ISSPMonitorPlattformProvider
    {
        ISSPMonitor createSSPMonitor();
    }
}
