/*
 * Gathers every APP_DESC header line into one dictionary from application description to
 * bootloader password, because the builder passes repeated APP_DESC keys to the same instance.
 * When written back, each entry becomes its own APP_DESC= line, and the lines are joined by CRLF.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CBootloaderStringsMetaDataItem : CBaseMetaDataItem<Dictionary<string, string>>
  {
    #region constants

    public const string BTL_PWD_SEPARATOR = "|";
    public const string ITEM_KEY = "APP_DESC";

    #endregion constants

    #region ctor

    public CBootloaderStringsMetaDataItem ()
    {
      value = new Dictionary<string, string> ();
    }

    #endregion ctor

    #region public methods

    public override string key
    {
      get
      {
        return ITEM_KEY;
      }
    }

    public override void setValue (string a_strValue)
    {
      // An empty line is refused here, unlike C11Y_MSG, which ignores one.
      if (string.IsNullOrEmpty (a_strValue))
      {
        throw new ArgumentNullException ("The value may not be null or empty!");
      }

      // "App|pw" gives description "App" with password "pw", "App" alone gets an empty password,
      // and any parts after a second "|" are dropped.
      string[] stringValues = a_strValue.Split (new string[] { BTL_PWD_SEPARATOR }, StringSplitOptions.None);
      string applicationDescription = stringValues[0];
      string bootloaderPassword = stringValues.Length > 1 ? stringValues[1] : string.Empty;

      // A repeated description keeps its first password, and later lines for it are ignored
      // without error.
      if (!value.ContainsKey (applicationDescription))
      {
        value.Add (applicationDescription, bootloaderPassword);
      }
    }

    public override string ToString ()
    {
      string allBootloaderStrings = string.Empty;
      string bootloaderString = string.Empty;

      foreach (KeyValuePair<string, string> nextData in value)
      {
        if (!string.IsNullOrEmpty (allBootloaderStrings))
        {
          allBootloaderStrings += CIxririoHexFile.META_DATA_CRLF;
        }

        // An empty password writes the description alone, so "APP_DESC=App" round-trips unchanged.
        bootloaderString = string.IsNullOrEmpty (nextData.Value) ? nextData.Key : nextData.Key + "|" + nextData.Value;
        allBootloaderStrings = allBootloaderStrings + key + CIxririoHexFile.META_DATA_SEPARATOR_TOKEN + bootloaderString;
      }

      return allBootloaderStrings;
    }

    #endregion public methods
  }
}
