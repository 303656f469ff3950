namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
    /// <summary>
    /// This enum defines the medium units
    /// </summary>
    public enum EMediumUnit
    {
        /// <summary>
        /// Defines the medium unit as Percent.
        /// </summary>
        PERCENT = 0,

        /// <summary>
        /// Defines the medium unit as kilogram
        /// </summary>
        KILOGRAM = 1,

        /// <summary>
        /// Defines the medium unit as cubic meter.
        /// </summary>
        CUBIC_METER = 2,

        /// <summary>
        /// Defines the medium unit as Liter
        /// </summary>
        LITER = 3,

        /// <summary>
        /// Defines the medium unit as cubic feet.
        /// </summary>
        CUBIC_FEET = 4,

        /// <summary>
        /// Defines the medium unit as Pound.
        /// </summary>
        POUND = 5
    }
}
