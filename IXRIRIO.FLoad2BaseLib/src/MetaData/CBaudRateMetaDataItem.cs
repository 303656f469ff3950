/*
 * Holds BAUD_RATE, a key the metadata builder requires, as an int. Text that int.Parse rejects is
 * rethrown as InvalidOperationException with the parse error inside.
 */
using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CBaudRateMetaDataItem : CBaseMetaDataItem<int>
  {
    public const string ITEM_KEY = "BAUD_RATE";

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
