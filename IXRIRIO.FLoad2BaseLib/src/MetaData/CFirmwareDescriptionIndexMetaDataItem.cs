/*
 * Holds FW_DESC_INDEX as an int, given either in decimal or in hex with a 0x prefix.
 */
using System;
using System.Globalization;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CFirmwareDescriptionIndexMetaDataItem : CBaseMetaDataItem<int>
  {
    public const string ITEM_KEY = "FW_DESC_INDEX";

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
        // Lowering first lets "0X1A" match the prefix check, and trimming makes " 26 " parse as
        // 26.
        a_strValue = a_strValue.ToLowerInvariant().Trim();

        if (a_strValue.StartsWith("0x"))
        {
          a_strValue = a_strValue.Remove(0, 2);
          // "0x1a" becomes "1a" and parses as 26; a bare "0x" leaves an empty string and fails.
          value = int.Parse(a_strValue, NumberStyles.HexNumber);
        }
        else
        {
          value = int.Parse(a_strValue);
        }
      }
      catch (Exception exc)
      {
        // Every failure surfaces as ArgumentException that quotes the lowered, trimmed text.
        throw new ArgumentException (string.Format ("Could not parse firmware description index from value \"{0}\"! Exception message: {1}", a_strValue, exc.Message));
      }
    }
  }
}
