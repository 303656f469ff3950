namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// One row of the medium list, bound by name to the list view columns.
    /// </summary>
    public class CMediumDataRow
    {
        public string mediumName { get; set; }
        public string mediumPressure { get; set; }
        public string mediumLiquidDensity { get; set; }
    }
}
