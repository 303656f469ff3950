/*
 * Holds C11Y_CODE as a ushort from 0 to 65535. The builder demands a C11Y_MSG entry whenever this
 * key appears, and parse failures become InvalidOperationException.
 */
using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CCompatibilityCodeMetaDataItem : CBaseMetaDataItem<ushort>
  {
    public const string ITEM_KEY = "C11Y_CODE";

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
