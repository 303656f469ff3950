using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  /// <summary>
  /// Checksum of ixririo hex file meta data item.
  /// </summary>
  public class CChecksumMetaDataItem : CBaseMetaDataItem<ushort>
  {
    public const string ITEM_KEY = "CHECKSUM";

    /// <param value="a_nChecksum">Value to initialize checksum with.</param>
    public CChecksumMetaDataItem (ushort a_nChecksum)
    {
      value = a_nChecksum;
    }

    public override string key
    {
      get
      {
        return ITEM_KEY;
      }
    }

    /// <summary>
    /// Errors are wrapped in an InvalidOperationException with the parse error as inner exception.
    /// </summary>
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
