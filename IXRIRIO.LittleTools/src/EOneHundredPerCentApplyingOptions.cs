namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// When a progress capable command reports 100 %.
    /// </summary>
    public enum EOneHundredPerCentApplyingOptions
    {
        /// <summary>
        /// As soon as all progress steps are finished.
        /// </summary>
        Immediately,

        /// <summary>
        /// Only when the command has been executed (or has failed).
        /// </summary>
        End
    }
}
