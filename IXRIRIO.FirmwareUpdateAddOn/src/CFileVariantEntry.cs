namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// One firmware file variant of an update, shown by its description in the variant combo box.
    /// </summary>
    public class CFileVariantEntry
    {
        public string file { get; set; }

        public string description { get; set; }
    }
}
