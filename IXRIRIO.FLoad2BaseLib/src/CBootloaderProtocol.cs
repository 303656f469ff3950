using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;

namespace IXRIRIO.FLoad2BaseLib
{
  public static class CBootloaderProtocol
  {
    public enum Variants
    {
      Unknown,
      Renrozo,
      SSP_5_1,
      SSP_5_2,
      Ssp,
      Usbssp,
      Unsigned
    }

    public static bool isSSP (Variants a_protocol)
    {
      switch (a_protocol)
      {
        case Variants.SSP_5_1:
        case Variants.SSP_5_2:
        case Variants.Ssp:
        case Variants.Usbssp:
        case Variants.Unsigned:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// The protocol that the file's meta data names. A file with meta data but no protocol item is
    /// a Renrozo file (the item writes Renrozo as its default); a file without meta data gives
    /// Unknown.
    /// </summary>
    public static Variants getProtocolTypeOfFile (CBaseHexFile a_firmwareFile)
    {
      if (a_firmwareFile == null || a_firmwareFile.metaDataDic == null)
      {
        return Variants.Unknown;
      }

      if (a_firmwareFile.metaDataDic.ContainsKey (CProtocolTypeMetaDataItem.ITEM_KEY))
      {
        return ((CProtocolTypeMetaDataItem)a_firmwareFile.metaDataDic[CProtocolTypeMetaDataItem.ITEM_KEY]).value;
      }

      return Variants.Renrozo;
    }
  }
}
