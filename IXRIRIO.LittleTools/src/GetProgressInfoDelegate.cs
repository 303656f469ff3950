namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// Returns the current progress of an operation; CProgressInfoInterrogatorThread polls it.
    /// </summary>
    public delegate TProgressInfo GetProgressInfoDelegate();
}
