namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
    /// <summary>
    /// Nominal capacity modes
    /// </summary>
    public enum ENominalCapacity
    {
        /// <summary>
        /// The maximum usable capacity (EMD) of the medium
        /// </summary>
        MAX = 0,

        /// <summary>
        /// The safe usable capacity (EMD) of the medium
        /// </summary>
        SAFE = 1
    }
}
