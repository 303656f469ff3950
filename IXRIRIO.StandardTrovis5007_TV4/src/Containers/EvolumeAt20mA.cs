namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
    /// <summary>
    /// Possible calculation base values for the volume at 20mA electric current.
    /// </summary>
    public enum EVolumeAt20MA
    {
        /// <summary>
        /// Total volume of the tank, only valid for specific cases e.g. MCN.
        /// </summary>
        NONE = 0,

        /// <summary>
        /// Total volume of the tank.
        /// </summary>
        MCN_TOTAL_VOLUME = 1,
        
        /// <summary>
        /// Total volume up to gauge pipe.
        /// </summary>
        SCN_VOLUME_UP_TO_GAUGE_PIPE = 2
    }
}
