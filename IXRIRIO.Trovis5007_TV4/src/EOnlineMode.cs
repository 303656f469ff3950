namespace IXRIRIO.Trovis5007_TV4
{
    /// <summary>
    /// The mode that the function links hand over as their first parameter.
    /// </summary>
    public enum EOnlineMode
    {
        offline = 0,
        online = 1
    }
}
