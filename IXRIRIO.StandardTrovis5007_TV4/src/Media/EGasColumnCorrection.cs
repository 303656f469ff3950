namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
    /// <summary>
    /// This enum defines the Gas column correction (GCC) modes
    /// </summary>
    public enum EGasColumnCorrection
    {
        /// <summary>
        /// No gas column correction is activated
        /// </summary>
        Off = 0,

        /// <summary>
        /// Manual gas column correction takes place
        /// </summary>
        Manual = 1,

        /// <summary>
        /// Automatic gas column correction takes place
        /// <para>
        /// .. Using a manually activated Temp.Sensor and a Pressure sensor
        /// </para>
        /// </summary>
        Automatic = 2
    }
}
