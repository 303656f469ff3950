/*
 * Holds FW_VER, a mandatory header key, as a ushort whose last two digits are the minor number.
 * CVersionFormatter shows 123 as "1.23", and the static converter turns such text back into the
 * stored digit form.
 */
using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CVersionMetaDataItem : CBaseMetaDataItem<ushort>
  {
    public const string ITEM_KEY = "FW_VER";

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

    /// <summary>
    /// Removes the dot from "Major.Minor" text, so "1.23" returns "123" and "12.05" returns "1205".
    /// The returned string is unparsed text, and a leading zero as in "01.23" is kept.
    /// </summary>
    public static string convertVersionToExtendedNamurVersion (string a_strValue)
    {
      if (string.IsNullOrEmpty (a_strValue))
      {
        throw new ArgumentNullException ("The source string may not be null or empty!");
      }

      string[] versionArray = a_strValue.Split (new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

      if (versionArray.Length != 2)
      {
        throw new ArgumentException ("The source string must be of format \"[MajorNumber].[MinorNumber]\"!");
      }

      // A one-digit minor such as "1.5" is refused, because "15" would read as 0.15.
      if (versionArray[1].Length != 2)
      {
        throw new ArgumentException ("The minor number must consist of 2 diggits!");
      }

      a_strValue = a_strValue.Replace (".", string.Empty);

      ushort nTempVal = 0;

      // The joined digits must fit a ushort, so "655.35" gives 65535 and passes, while "655.36"
      // fails.
      if (!ushort.TryParse (a_strValue, out nTempVal))
      {
        throw new ArgumentOutOfRangeException ("The source version may not be negative or greater than \"655.35\"!");
      }

      return a_strValue;
    }
  }
}
