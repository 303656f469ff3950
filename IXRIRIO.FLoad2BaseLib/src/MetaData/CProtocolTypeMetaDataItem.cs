using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CProtocolTypeMetaDataItem : CBaseMetaDataItem<CBootloaderProtocol.Variants>
  {
    #region constants

    public const string ITEM_KEY = "PROT_TYPE";
    public const string RENROZO_PROT_KEY = "renrozo";
    public const string SSP51_PROT_KEY = "ssp5.1";
    public const string SSP52_PROT_KEY = "ssp5.2";

    #endregion constants

    #region ctor

    public CProtocolTypeMetaDataItem ()
    {
      value = CBootloaderProtocol.Variants.Unknown;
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

    /// <summary>
    /// Only "renrozo", "ssp5.1" and "ssp5.2" are accepted, ignoring case. Any other name throws,
    /// with the name placed into the localized message.
    /// </summary>
    public override void setValue (string a_strValue)
    {
      switch (a_strValue.ToLowerInvariant ())
      {
        case RENROZO_PROT_KEY:
          value = CBootloaderProtocol.Variants.Renrozo;
          break;
        case SSP51_PROT_KEY:
          value = CBootloaderProtocol.Variants.SSP_5_1;
          break;
        case SSP52_PROT_KEY:
          value = CBootloaderProtocol.Variants.SSP_5_2;
          break;
        default:
          throw new ArgumentException (CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString ("InvalidBootloaderProtocol").Replace ("$BootloaderProtocolName$", a_strValue));
      }
    }

    /// <summary>
    /// Unknown and every other value are written as "renrozo", so Unknown reads back as Renrozo.
    /// </summary>
    public override string ToString ()
    {
      string protocolKeyText = RENROZO_PROT_KEY;

      switch (value)
      {
        case CBootloaderProtocol.Variants.SSP_5_1:
          protocolKeyText = SSP51_PROT_KEY;
          break;
        case CBootloaderProtocol.Variants.SSP_5_2:
          protocolKeyText = SSP52_PROT_KEY;
          break;
        default:
          protocolKeyText = RENROZO_PROT_KEY;
          break;
      }

      return key + CIxririoHexFile.META_DATA_SEPARATOR_TOKEN + protocolKeyText;
    }

    #endregion public methods
  }
}
