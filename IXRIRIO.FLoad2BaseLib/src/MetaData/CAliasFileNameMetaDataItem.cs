/*
 * Holds the ALIAS_FILE_NAME header entry as a plain string; any text, empty included, is stored
 * unchanged.
 */
namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CAliasFileNameMetaDataItem : CBaseMetaDataItem<string>
  {
    public const string ITEM_KEY = "ALIAS_FILE_NAME";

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
