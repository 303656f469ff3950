namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Address range with inclusive end address.
  /// </summary>
  public class CRange
  {
    public uint startAddress { get; private set; }

    public uint endAddress { get; private set; }

    public CRange (uint a_nStartAddress, uint a_nEndAddress)
    {
      startAddress = a_nStartAddress;
      endAddress = a_nEndAddress;
    }

    public bool overlaps (CRange a_range)
    {
      return startAddress <= a_range.endAddress && a_range.startAddress <= endAddress;
    }
  }
}
