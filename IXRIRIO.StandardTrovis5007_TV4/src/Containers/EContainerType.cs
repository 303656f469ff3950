namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
    /// <summary>
    /// Container type definition.
    /// </summary>
    public enum EContainerType
    {
        /// <summary>
        /// Vertical cylinder.
        /// </summary>
        VERTICAL_CYLINDER = 0,

        /// <summary>
        /// Horizontal cylinder.
        /// </summary>
        HORIZONTAL_CYLINDER = 1,

        /// <summary>
        /// Angular container.
        /// </summary>
        ANGULAR = 2,

        /// <summary>
        /// Ball container.
        /// </summary>
        BALL = 3,

        /// <summary>
        /// Container based on a freely generated characteristic.
        /// </summary>
        CHARACTERISTIC = 4
    }
}
