/*
 * Holds a 32-bit integer registry value, reading it from hex text and writing it back as a
 * "name"=dword: line with eight hex digits.
 */
using System.Diagnostics;
using System.Text;

using Microsoft.Win32;


namespace IXRIRIO.Common.Registry
{
  public class CWeakRegistryDWordValue : CWeakRegistryValue
  {
    [DebuggerStepThrough]
    public CWeakRegistryDWordValue(string a_name)
      : this(a_name, 0)
    {

    }

    public CWeakRegistryDWordValue(string a_name, int a_value)
    : base (a_name, RegistryValueKind.DWord)
    {
      this.value = a_value;
    }

    public override object value
    {
      get
      {
        return m_value;
      }
      set
      {
        // The cast throws InvalidCastException unless the assigned object is a boxed int.
        m_value = (int)value;
      }
    }

    protected override CWeakRegistryValue parseAndApplyValue(string a_encodedValue)
    {
      // The encoded text carries no prefix, so "0x" is added before the hex conversion.
      this.value = CHexEncoding.toInt32("0x" + a_encodedValue);

      return this;
    }

    internal override void toStringBuilder(StringBuilder a_stringBuilder)
    {
      // X8 pads to eight uppercase hex digits, so 31 is written as 0000001F and -1 as FFFFFFFF.
      a_stringBuilder.Append(string.Format("\r\n\"{0}\"=dword:{1}", this.name, m_value.ToString("X8")));
    }

    private int m_value;
  }
}
