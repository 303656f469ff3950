namespace IXRIRIO.SbcSCS
{
    /// <summary>
    /// Represents a info structure with information about a SBC connection
    /// </summary>
    public struct TTCPConnectionInfo
    {
        /// <summary>
        /// name of computer of client.
        /// </summary>
        public string clientComputerName;

        /// <summary>
        /// name of user of client.
        /// </summary>
        public string clientUserName;
    }
}
