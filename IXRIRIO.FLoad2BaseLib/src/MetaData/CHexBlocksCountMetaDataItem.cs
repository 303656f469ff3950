/*
 * Holds HEX_BLOCKS_COUNT as an int. If this key is present, CIxririoHexFile.loadHexFile reads that
 * many binary blocks itself rather than calling the base loader.
 */
using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CHexBlocksCountMetaDataItem : CBaseMetaDataItem<int>
  {
    public const string ITEM_KEY = "HEX_BLOCKS_COUNT";

    public override string key
    {
      get
      {
        return ITEM_KEY;
      }
    }

    public override void setValue (string a_strValue)
    {
      try
      {
        value = int.Parse (a_strValue);
      }
      catch (Exception exc)
      {
        throw new InvalidOperationException ("The item could not be parsed from the string!", exc);
      }
    }
  }
}
