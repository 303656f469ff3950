namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
    /// <summary>
    /// Container bottom shapes
    /// </summary>
    public enum EContainerBottomShape
    {
        /// <summary>
        /// No special shape -> flat shape is used.
        /// </summary>
        FLAT = 0,

        /// <summary>
        /// Dished container end.
        /// </summary>
        DISHED_END = 1,

        /// <summary>
        /// Basket sphere shape.
        /// </summary>
        BASKET_ARCH = 2,

        /// <summary>
        /// Via radius and flanging radius defined.
        /// </summary>
        VIA_RADIUS_FLANGING_RADIUS = 3,

        /// <summary>
        /// Via radius defined.
        /// </summary>
        VIA_RADIUS = 4,

        /// <summary>
        /// Reference value not yet determined
        /// </summary>
        NONE = 5
    }
}
