namespace IXRIRIO.Common.TypeExtensions
{
    /// <summary>
    /// How GetStringsSurroundedBy finds the end token of a start token.
    /// </summary>
    public enum EndTokenDetectionModes
    {
        /// <summary>
        /// The first end token after the start token.
        /// </summary>
        FirstOccurrence,

        /// <summary>
        /// The end token that belongs to the start token, skipping embedded start/end pairs.
        /// </summary>
        LogicalRelationship
    }
}
