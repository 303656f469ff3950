namespace IXRIRIO.StandardTrovis5007_TV4.UserDatabase
{
    /// <summary>
    /// The user database info data modes.
    /// </summary>
    public enum EUserDatabaseDataModes
    {
        /// <summary>
        /// The data mode is not determined.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The data mode is Media
        /// </summary>
        Medium = 1,

        /// <summary>
        /// The data mode is Tank
        /// </summary>
        Tank = 2
    }
}
