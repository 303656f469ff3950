namespace IXRIRIO.TWizard
{
    /// <summary>
    /// How the wizard window brings in the next page: sliding in, or at once (the editor's
    /// preview).
    /// </summary>
    public enum AnimationType
    {
        None,
        Slide
    }
}
