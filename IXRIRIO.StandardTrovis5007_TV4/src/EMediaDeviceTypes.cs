namespace IXRIRIO.StandardTrovis5007_TV4
{
    /// <summary>
    /// Possible media device types.
    /// </summary>
    public enum EMediaDeviceTypes
    {
        /// <summary>
        /// The device type is not determined.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Media 6 device.
        /// </summary>
        Media6 = 1,

        /// <summary>
        /// Media 7 device.
        /// </summary>
        Media7 = 2
    }
}
