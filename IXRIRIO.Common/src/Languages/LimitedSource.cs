namespace IXRIRIO.Common.Languages
{
    /// <summary>
    /// Source of a language term (the Source column of a language file).
    /// </summary>
    public enum LimitedSource
    {
        Old_Limited
    }
}
