namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
    /// <summary>
    /// The Interface for the list medium
    /// </summary>
    public interface IListMedium
    {
        /// <summary>
        /// The code of the medium. This is the main key for the medium database.
        /// </summary>
        string code { get; set; }

        /// <summary>
        /// Must minimum differential pressure be checked
        /// <para>
        /// This is a toggle owned by the view and handed over to the medium object
        /// </para>
        /// </summary>
        /// <returns><c>true</c> if valid; otherwise, <c>false</c>.</returns>
        bool IsMinDP100Valid { get; set; }

        /// <summary>
        /// Must maximum differential pressure be checked
        /// <para>
        /// This is a toggle owned by the view and handed over to the medium object
        /// </para>
        /// </summary>
        /// <returns><c>true</c> if valid; otherwise, <c>false</c>.</returns>
        bool IsMaxDP100Valid { get; set; }

        /// <summary>
        /// The maximum usable capacity (EMD) of the medium
        /// </summary>
        double maxCapacityNominal { get; set; }

        /// <summary>
        /// The maximum permissible differential pressure in [kPa]
        /// </summary>
        double maxDifferentialPressure { get; set; }

        /// <summary>
        /// The minimum differential pressure. t is in valid range , if (Pop-Pd) >= pd
        /// </summary>
        double minDifferentialPressure { get; set; }

        /// <summary>
        /// The operating filling limit. Hint: Traditionally it was between 75% and 85%. Outstanding for MCN.
        /// </summary>
        double operatingFillingLimit { get; set; }

        /// <summary>
        /// The safe usable capacity (EMD) of the medium
        /// </summary>
        double safeCapacityNominal { get; set; }

        /// <summary>
        /// The medium unit in 4.6 this is kg
        /// </summary>
        EMediumUnit unit { get; set; }

        /// <summary>
        /// Nominal volume up to the reference pointShould be Volume of the medium at Ref.Point
        /// </summary>
        double usableCapacityWork { get; set; }
    }
}
