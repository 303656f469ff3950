namespace IXRIRIO.Trovis5007_TV4
{
    /// <summary>
    /// The kind of measuring range check that the first parameter of the check functions selects.
    /// </summary>
    public enum Check
    {
        CheckPercentage = 0,
        CheckAbsolute = 1
    }
}
