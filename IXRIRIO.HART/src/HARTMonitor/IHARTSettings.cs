namespace IXRIRIO.HARTMonitor
{
    /// <summary>
    /// an implementing interface provides meta information required for showing an instance of this interface as settings
    /// </summary>
    public interface IHARTSettings
    {
        /// <summary>
        /// Read-only snapshot of the settings a monitor shows; updateHARTSettings passes it in when
        /// they change.
        /// </summary>
        string connection { get; }
        bool isOpen { get; }
        int baud { get; }
        int maxErrorRetries { get; }
        int maxBusyRetries { get; }
        int busyWait { get; }
        string databaseFileName { get; }
        string language { get; }
        /// <summary>
        /// The CEL size limits below only take effect when this optimization is enabled.
        /// </summary>
        bool enableCELOptimization { get; }
        string address { get; }
        int maxCELReadStructSize { get; }
        int maxCELCommandSize { get; }
    }
}
