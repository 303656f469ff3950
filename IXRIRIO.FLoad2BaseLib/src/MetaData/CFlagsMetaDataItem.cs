/*
 * Holds FLAGS as lower-cased text. Chip erase is enabled unless "nochiperase" appears anywhere in
 * the text, and isChipEraseEnabled stays false until setValue runs.
 */
namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CFlagsMetaDataItem : CBaseMetaDataItem<string>
  {
    public bool isChipEraseEnabled { get; private set; }

    public const string ITEM_KEY = "FLAGS";
    public const string NO_CHIP_ERASE_FLAG = "nochiperase";

    public override string key
    {
      get
      {
        return ITEM_KEY;
      }
    }

    public override void setValue (string a_strValue)
    {
      value = a_strValue.ToLowerInvariant ();

      isChipEraseEnabled = !value.Contains (NO_CHIP_ERASE_FLAG);
    }
  }
}
