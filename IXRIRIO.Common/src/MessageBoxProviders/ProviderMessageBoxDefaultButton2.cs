namespace IXRIRIO.Common.MessageBoxProviders
{
    /// <summary>
    /// The default button of a message box.
    /// </summary>
    public enum ProviderMessageBoxDefaultButton2
    {
        Button1,
        Button2,
        Button3
    }
}
