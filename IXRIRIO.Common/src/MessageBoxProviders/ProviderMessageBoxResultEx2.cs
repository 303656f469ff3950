namespace IXRIRIO.Common.MessageBoxProviders
{
    /// <summary>
    /// The button with which a message box was closed.
    /// </summary>
    public enum ProviderMessageBoxResultEx2
    {
        OK,
        Cancel,
        Yes,
        No
    }
}
