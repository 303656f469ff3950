namespace IXRIRIO.Common.MessageBoxProviders
{
    /// <summary>
    /// The icon of a message box.
    /// </summary>
    public enum ProviderMessageBoxIcon2
    {
        None,
        Asterisk,
        Error,
        Question,
        Warning
    }
}
