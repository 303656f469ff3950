namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// NO_ERROR is zero, so a default value means no error.
    /// </summary>
    public enum RWParameterErrorEnum
    {
        NO_ERROR = 0,
        /// <summary>
        /// The only code whose display text comes from errorText.
        /// </summary>
        OTHER_ERROR,
        NOT_CONNECTED,
        TIMEOUT,
        WRITE_PROTECTED,
        BUSY,
        CANCELED,
        COMMUNICATION_ERROR,
        COMMUNICATION_ABORTED
    }
}
