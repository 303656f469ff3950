namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// Whether a page moves on to its next page by itself (AutoNext entry).
    /// </summary>
    public enum NextMode
    {
        No,
        Yes
    }
}
