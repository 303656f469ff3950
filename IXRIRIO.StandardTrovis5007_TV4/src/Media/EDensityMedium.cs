namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
    /// <summary>
    /// This enum defines the densitiy medium types.
    /// </summary>
    public enum EDensityMedium
    {
        /// <summary>
        /// Defines the medium as Argon (AR)
        /// </summary>
        AR = 0,

        /// <summary>
        /// Defines the medium as Oxygen (O2)
        /// </summary>
        O2 = 1,

        /// <summary>
        /// Defines the medium as Nitrogen (N2)
        /// </summary>
        N2 = 2,

        /// <summary>
        /// Defines the medium as Carbon dioxide (CO2)
        /// </summary>
        CO2 = 3,

        /// <summary>
        /// Defines the medium as Methane (CH4)
        /// </summary>
        CH4 = 4,

        /// <summary>
        /// Defines the medium as Ethylene (C2H4)
        /// </summary>
        C2H4 = 5,

        /// <summary>
        /// Defines the medium as liquefied natural gas (LNG)
        /// </summary>
        LNG = 6,

        /// <summary>
        /// Defines other media then the defined standard media.
        /// </summary>
        Unknown = 255
    }
}
