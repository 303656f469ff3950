namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
    /// <summary>
    /// Interface of a container consisting of container parts.
    /// </summary>
    public interface IContainer
    {
        /// <summary>
        /// Gets the angle of the container.
        /// </summary>
        /// <value>
        /// The angle in degrees.
        /// </value>
        int angle { get; }

        /// <summary>
        /// Gets the position of the given part within the container.
        /// </summary>
        /// <param name="a_containerPart">The container part.</param>
        /// <returns>The position of the part.</returns>
        int getContainerPosition(CContainerPart a_containerPart);
    }
}
