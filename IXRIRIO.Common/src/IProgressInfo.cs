namespace IXRIRIO.Common
{
    /// <summary>
    /// Text and progress information for progress dialogs (TProgressInfo, CActivity).
    /// </summary>
    public interface IProgressInfo
    {
        bool isFailed { get; }

        string message { get; }

        int progress { get; }
    }
}
