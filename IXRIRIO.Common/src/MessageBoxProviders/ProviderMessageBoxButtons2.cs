namespace IXRIRIO.Common.MessageBoxProviders
{
    /// <summary>
    /// The buttons of a message box; the values are those of WPF's MessageBoxButton, to which
    /// CMessageBoxProvider casts them.
    /// </summary>
    public enum ProviderMessageBoxButtons2
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }
}
