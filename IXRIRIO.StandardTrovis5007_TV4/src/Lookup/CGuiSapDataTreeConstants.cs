namespace IXRIRIO.StandardTrovis5007_TV4.Lookup
{
  /// <summary>
  /// Layout of the parameter lists that the function links hand over.
  /// </summary>
  public static class CGuiSapDataTreeConstants
  {
    /// <summary>
    /// The online mode comes first; the container data start behind it.
    /// </summary>
    public const int ELEMENT_NUMBER_BEFORE_DATA_START = 1;
  }
}
