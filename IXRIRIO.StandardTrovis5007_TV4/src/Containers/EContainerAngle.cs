namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
    /// <summary>
    /// Possible values for the container angle.
    /// </summary>
    public enum EContainerAngle
    {
        /// <summary>
        /// Container is horizontal.
        /// </summary>
        HORIZONTAL = 0,

        /// <summary>
        /// Conainer is vertical.
        /// </summary>
        VERTICAL = 90
    }
}
