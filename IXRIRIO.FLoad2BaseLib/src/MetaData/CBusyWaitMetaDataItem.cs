/*
 * Holds BUSY_WAIT as an int; int.Parse errors reach the caller without being wrapped.
 */
namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CBusyWaitMetaDataItem : CBaseMetaDataItem<int>
  {
    public const string ITEM_KEY = "BUSY_WAIT";

    public override string key
    {
      get
      {
        return ITEM_KEY;
      }
    }

    public override void setValue (string a_strValue)
    {
      value = int.Parse (a_strValue);
    }
  }
}
