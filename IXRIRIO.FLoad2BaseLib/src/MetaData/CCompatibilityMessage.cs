using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  /// <summary>
  /// Message shown for a device compatibility code, written as "code|text".
  /// </summary>
  public class CCompatibilityMessage
  {
    private const string SEPARATOR = "|";

    public ushort compatibilityCode { get; private set; }

    public string message { get; private set; }

    public CCompatibilityMessage (ushort a_nCompatibilityCode, string a_strMessage)
    {
      compatibilityCode = a_nCompatibilityCode;
      message = a_strMessage;
    }

    public static CCompatibilityMessage parse (string a_strValue)
    {
      int nSeparatorIndex = a_strValue.IndexOf (SEPARATOR);

      if (nSeparatorIndex < 0)
      {
        throw new FormatException ("A compatibility message must be of format \"[Code]|[Message]\"!");
      }

      return new CCompatibilityMessage (ushort.Parse (a_strValue.Substring (0, nSeparatorIndex)), a_strValue.Substring (nSeparatorIndex + 1));
    }

    public override bool Equals (object a_obj)
    {
      CCompatibilityMessage other = a_obj as CCompatibilityMessage;

      return other != null && other.compatibilityCode == compatibilityCode && other.message == message;
    }

    public override int GetHashCode ()
    {
      return compatibilityCode.GetHashCode () ^ (message ?? string.Empty).GetHashCode ();
    }

    public override string ToString ()
    {
      return compatibilityCode + SEPARATOR + message;
    }
  }
}
