namespace IXRIRIO.SSPMonitor
{
    /// <summary>
    /// an implementing interface provides meta information required for showing an instance of this interface as settings
    /// </summary>
    public interface ISSPSettings
    {
        string connection { get; }
        bool isOpen { get; }
        int baud { get; }
        int maxErrorRetries { get; }
        int maxBusyRetries { get; }
        int busyWait { get; }
        bool enableManualCommandDelay { get; }
        int manualCommandDelay { get; }
        bool reopen { get; }
        int openWaitTime { get; }
        string databaseFileName { get; }
        ushort deviceType { get; }
        int serialNumber { get; }
        string language { get; }
        int standardCommandsTimeout { get; }
        int addReadCommandDelay { get; }
        int addWriteCommandDelay { get; }
        bool enableCELOptimization { get; }
    }
}
