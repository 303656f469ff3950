/*
 * Holds FW_SUB_VER as a ushort from 0 to 65535. CVersionFormatter can append it to the main
 * version, e.g. 123 and 4 give "1.23.4".
 */
using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CSubVersionMetaDataItem : CBaseMetaDataItem<ushort>
  {
    public const string ITEM_KEY = "FW_SUB_VER";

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
        value = ushort.Parse (a_strValue);
      }
      catch (Exception exc)
      {
        throw new InvalidOperationException ("The item could not be parsed from the string!", exc);
      }
    }
  }
}
