/*
 * Wraps a constant string as an ITreeItem for code that only reads its value. Value, doubleValue
 * and intValue are derived from the stored string, and their setters ignore writes. Every other
 * member throws NotSupportedException. Being a struct, a default instance holds a null string.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
  /// <summary>
  /// The debugger shows just the wrapped string.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DebuggerDisplay("{Value}")]
  public struct TConstStringITreeItem: ITreeItem
  {
    private string m_strValue;

    public TConstStringITreeItem(String a_strValue)
    {
      this.m_strValue = a_strValue;
    }

    public IBaseDatabase database
    {
      get { throw new NotSupportedException(); }
    }

    public String name
    {
      get { throw new NotSupportedException(); }
    }

    public String shortName
    {
      get { throw new NotSupportedException(); }
    }

    public String comment
    {
      get { throw new NotSupportedException(); }
    }

    public String help
    {
      get { throw new NotSupportedException(); }
    }

    public String rangeString
    {
      get { throw new NotSupportedException(); }
    }

    public String defaultValue
    {
      get { throw new NotSupportedException(); }
    }

    public String unit
    {
      get { throw new NotSupportedException(); }
    }

    public String edit
    {
      get { throw new NotSupportedException(); }
    }

    public String communicationItem
    {
      get { throw new NotSupportedException(); }
    }

    public int iconIndex
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public String errorMessage
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public String Value
    {
      get { return this.m_strValue; }
      // Writes are ignored; the wrapped string is constant.
      set { }
    }

    public double doubleValue
    {
      get
      {
        double result;
        // The parse success flag is ignored, so the result is whatever CMathHelper.tryParseDouble
        // writes to result.
        CMathHelper.tryParseDouble(this.m_strValue, out result);
        return result;
      }
      set
      {
      }
    }

    public int intValue
    {
      get
      {
        // Only a lowercase 0x prefix counts, and the rest is read as base 16; example: 0x1F gives
        // 31, and 0xFFFFFFFF gives -1 as two's complement. A null string throws here.
        if (this.Value.StartsWith("0x"))
          return Convert.ToInt32(this.Value.Substring(2), 16);
        // Rounds half away from zero, because the cast truncates toward zero; example: 2.5 gives
        // 3, -2.5 gives -3, and 2.4 gives 2.
        if (doubleValue >= 0)
          return (int)(doubleValue + 0.5);
        else
          return (int)(doubleValue - 0.5);
      }
      set { }
    }

    public TParameterFlags parameterFlags
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public TDirectoryFlags directoryFlags
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public TSeparatorFlags separatorFlags
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public TTreeItemFlags treeItemFlags
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public double minValue
    {
      get { throw new NotSupportedException(); }
    }

    public double maxValue
    {
      get { throw new NotSupportedException(); }
    }
  }
}
