using System;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Contiguous firmware data starting at one address.
  /// </summary>
  public class CHexDataBlock
  {
    public uint startAddress { get; private set; }

    public byte[] data { get; private set; }

    /// <summary>
    /// Inclusive end address, e.g. start 0x1000 with 0x100 bytes gives 0x10FF.
    /// </summary>
    public uint endAddress
    {
      get
      {
        return (uint)(startAddress + data.Length - 1);
      }
    }

    public CHexDataBlock (uint a_nStartAddress, byte[] a_data)
    {
      startAddress = a_nStartAddress;
      data = a_data;
    }

    /// <summary>
    /// Cuts the block into pieces of a_nMaxLength bytes; only the last piece may be shorter.
    /// </summary>
    public CHexDataBlock[] split (int a_nMaxLength)
    {
      List<CHexDataBlock> pieces = new List<CHexDataBlock> ();

      for (int nIndex = 0; nIndex < data.Length; nIndex += a_nMaxLength)
      {
        byte[] pieceData = new byte[Math.Min (a_nMaxLength, data.Length - nIndex)];

        Array.Copy (data, nIndex, pieceData, 0, pieceData.Length);
        pieces.Add (new CHexDataBlock ((uint)(startAddress + nIndex), pieceData));
      }

      return pieces.ToArray ();
    }
  }
}
