namespace IXRIRIO.GARNOTEC {
    /// <summary>
    /// A UI dependency property has flags.
    /// </summary>
    public interface IUIDependencyProperty {
        /// <summary>
        /// Gets the UI flags.
        /// </summary>
        UIDependencyPropertyFlags uiFlags { get; }
    }
}
