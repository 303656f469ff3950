namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
  /// <summary>
  /// One "KEY=value" item of an IXRIRIO hex file's meta data; ToString gives its line(s).
  /// </summary>
  public interface IBaseMetaDataItem
  {
    string key { get; }

    void setValue (string a_strValue);
  }
}
