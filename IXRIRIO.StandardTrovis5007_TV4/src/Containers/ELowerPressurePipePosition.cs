namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
    /// <summary>
    /// Pressure pipe position.
    /// </summary>
    public enum ELowerPressurePipePosition
    {
        /// <summary>
        /// Inside the tank.
        /// </summary>
        INSIDE = 0,

        /// <summary>
        /// Outside the tank
        /// </summary>
        OUTSIDE = 1,
    }
}
