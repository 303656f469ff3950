namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  /// <summary>
  /// Abstract meta data item class.
  /// </summary>
  /// <typeparam value="TValueType">C# value type of meta data item.</typeparam>
  public abstract class CBaseMetaDataItem <TValueType> : IBaseMetaDataItem
  {
    /// <summary>
    /// Key of meta data item.
    /// </summary>
    public abstract string key { get; }

    /// <summary>
    /// (Type-save) value of meta data item.
    /// </summary>
    public TValueType value { get; protected set; }

    /// <summary>
    /// Sets string value of meta data item.
    /// </summary>
    /// <param name="a_strValue">Value to set in string format.</param>
    public abstract void setValue (string a_strValue);

    #region public methods

    /// <summary>
    /// Default "KEY=value" form for one metadata line. Items holding several entries override this
    /// to write several lines.
    /// </summary>
    public override string ToString ()
    {
      return key + "=" + value;
    }

    #endregion public methods
  }
}
