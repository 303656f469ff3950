/*
 * Holds FW_TXT as free text, stored unchanged; unlike FW_VER it is optional and never parsed.
 */
namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CVersionTextMetaDataItem : CBaseMetaDataItem<string>
  {
    public const string ITEM_KEY = "FW_TXT";

    public override string key
    {
      get
      {
        return ITEM_KEY;
      }
    }

    public override void setValue (string a_strValue)
    {
      value = a_strValue;
    }
  }
}
