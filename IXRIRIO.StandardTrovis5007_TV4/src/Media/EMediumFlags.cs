using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
    /// <summary>
    /// Flags for storing what the user has changed.
    /// </summary>
    [Flags]
    public enum EMediumFlags
    {
        /// <summary>
        /// Nothing changed.
        /// </summary>
        NONE = 0,

        /// <summary>
        /// Mixed density changed.
        /// </summary>
        MIXED_DENSITY_CHANGED = 1,

        /// <summary>
        /// Reference end value changed.
        /// </summary>
        REFERENCE_END_VALUE_CHANGED = 2,

        /// <summary>
        /// Gas column correction changed.
        /// </summary>
        GAS_COLUMN_CORRECTION_CHANGED = 4,

        /// <summary>
        /// Nominal capacity type changed.
        /// </summary>
        NOMINAL_CAPACITY_TYPE_CHANGED = 8
    }
}
