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
        /// <summary>
        /// The device has no packet of the requested type; the kernel goes on with the next module.
        /// </summary>
        NO_PACKET_OF_THIS_TYPE_EXISTING,
        WRONG_PARAMETER_LIST_CHECKSUM,
        UNKNOWN_PARAMETER_ERROR,
        COMMUNICATION_ERROR,
        COMMUNICATION_ABORTED
    }
}
