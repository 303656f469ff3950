/*
 * Collects every C11Y_MSG header line into one list, because the builder passes repeated keys to
 * the same instance. Each value is turned into a message by CCompatibilityMessage.parse. When
 * written back, each message becomes one C11Y_MSG= line, joined by CRLF with no trailing CRLF.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CCompatibilityMessagesMetaDataItem : CBaseMetaDataItem<List<CCompatibilityMessage>>
  {
    #region constants

    public const string ITEM_KEY = "C11Y_MSG";

    #endregion constants

    #region ctor

    public CCompatibilityMessagesMetaDataItem ()
    {
      value = new List<CCompatibilityMessage> ();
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
      // A null or empty value adds nothing and raises no error.
      if (!string.IsNullOrEmpty (a_strValue))
      {
        CCompatibilityMessage newMessage = CCompatibilityMessage.parse (a_strValue);

        // Duplicates are found with the message type's own Equals, so what counts as equal is
        // decided there.
        if (!value.Contains (newMessage))
        {
          value.Add (newMessage);
        }
      }
    }

    public override string ToString ()
    {
      string allCompatibilityMessages = string.Empty;

      foreach (CCompatibilityMessage nextMessage in value)
      {
        // The CRLF goes only between lines, so a single message gives one line with no separator.
        if (!string.IsNullOrEmpty (allCompatibilityMessages))
        {
          allCompatibilityMessages += CIxririoHexFile.META_DATA_CRLF;
        }

        allCompatibilityMessages = allCompatibilityMessages + key + CIxririoHexFile.META_DATA_SEPARATOR_TOKEN + nextMessage.ToString ();
      }

      return allCompatibilityMessages;
    }

    #endregion public methods
  }
}
