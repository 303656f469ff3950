using System.Text;

using Microsoft.Win32;

namespace IXRIRIO.Common.Registry
{
  /// <summary>
  /// A named registry value of one kind, held apart from the registry and written in the text
  /// form of a .reg file.
  /// </summary>
  public abstract class CWeakRegistryValue
  {
    protected CWeakRegistryValue(string a_name, RegistryValueKind a_kind)
    {
      this.name = a_name;
      this.kind = a_kind;
    }

    public string name { get; }

    public RegistryValueKind kind { get; }

    public abstract object value { get; set; }

    /// <summary>
    /// Takes the value from its .reg text (the part after the type prefix).
    /// </summary>
    protected abstract CWeakRegistryValue parseAndApplyValue(string a_encodedValue);

    /// <summary>
    /// Appends the value as a .reg line.
    /// </summary>
    internal abstract void toStringBuilder(StringBuilder a_stringBuilder);
  }
}
