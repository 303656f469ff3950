namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
    /// <summary>
    /// Density calculation modes
    /// </summary>
    public enum EDensityCalculation
    {
        /// <summary>
        /// The manual density calculation for Trovis 6/7
        /// </summary>
        MANUAL = 0,

        /// <summary>
        /// The automatic density calculation at operating pressure
        /// </summary>
        AUTOMATIC_AT_OPERATING_PRESSURE = 1,

        /// <summary>
        /// The automatic density calculation using a pressure sensor for Trovis 7 only
        /// </summary>
        AUTOMATIC_WITH_PRESSURE_SENSOR = 2
    }
}
