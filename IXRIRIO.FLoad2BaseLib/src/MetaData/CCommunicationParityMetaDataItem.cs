/*
 * Holds COMM_PARITY as a Parity value parsed by name without regard to case, so "even" and "EVEN"
 * both give Parity.Even.
 */
using System.IO.Ports;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  public class CCommunicationParityMetaDataItem : CBaseMetaDataItem<Parity>
  {
    public const string ITEM_KEY = "COMM_PARITY";

    public override string key
    {
      get
      {
        return ITEM_KEY;
      }
    }

    public override void setValue (string a_strValue)
    {
      value = (Parity)System.Enum.Parse (typeof (Parity), a_strValue, true);
    }
  }
}
