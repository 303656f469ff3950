/*
 * Holds MAX_ERROR_RETRIES as an int; FormatException or OverflowException from int.Parse reaches
 * the caller unwrapped.
 */
namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CMaxErrorRetriesMetaDataItem : CBaseMetaDataItem<int>
  {
    public const string ITEM_KEY = "MAX_ERROR_RETRIES";

    public override string key
    {
      get
      {
        return ITEM_KEY;
      }
    }

    public override void setValue(string a_strValue)
    {
      value = int.Parse(a_strValue);
    }
  }
}
