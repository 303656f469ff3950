using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Firmware file: data blocks sorted by start address, and the meta data of the formats that
  /// carry it (null for the others).
  /// </summary>
  public abstract class CBaseHexFile
  {
    public List<CHexDataBlock> hexDataBlocks { get; private set; }

    public SortedDictionary<string, IBaseMetaDataItem> metaDataDic { get; protected set; }

    /// <summary>
    /// From the lowest start to the highest end address of all blocks; null without blocks.
    /// </summary>
    public CRange range
    {
      get
      {
        if (hexDataBlocks == null || hexDataBlocks.Count == 0)
        {
          return null;
        }

        return new CRange (hexDataBlocks.Min (a_block => a_block.startAddress), hexDataBlocks.Max (a_block => a_block.endAddress));
      }
    }

    public abstract void loadHexFile (Stream a_stream);

    public abstract void saveHexFile (Stream a_stream);

    protected void setHexDataBlocks (CHexDataBlock[] a_hexDataBlocks)
    {
      hexDataBlocks = a_hexDataBlocks.OrderBy (a_block => a_block.startAddress).ToList ();
    }

    public int getDataBytesCount ()
    {
      return hexDataBlocks == null ? 0 : hexDataBlocks.Sum (a_block => a_block.data.Length);
    }

    /// <summary>
    /// Widens every block to whole pages (the added bytes get a_nFillByte), joins blocks that share
    /// a page, and cuts the result into portions of at most a_nMaxDataLength bytes.
    /// </summary>
    public CHexDataBlock[] splitData (int a_nMaxDataLength, int a_nPageSize, byte a_nFillByte)
    {
      List<CHexDataBlock> portions = new List<CHexDataBlock> ();

      if (hexDataBlocks == null)
      {
        return portions.ToArray ();
      }

      uint nPageSize = (uint)Math.Max (1, a_nPageSize);
      List<ulong[]> pageRanges = new List<ulong[]> ();

      // page aligned ranges [start, end), joined where they touch or overlap
      foreach (CHexDataBlock block in hexDataBlocks)
      {
        ulong nStart = block.startAddress - block.startAddress % nPageSize;
        ulong nEnd = (ulong)block.startAddress + (ulong)block.data.Length;

        nEnd = (nEnd + nPageSize - 1) / nPageSize * nPageSize;

        if (pageRanges.Count > 0 && nStart <= pageRanges[pageRanges.Count - 1][1])
        {
          pageRanges[pageRanges.Count - 1][1] = Math.Max (nEnd, pageRanges[pageRanges.Count - 1][1]);
        }
        else
        {
          pageRanges.Add (new ulong[] { nStart, nEnd });
        }
      }

      foreach (ulong[] pageRange in pageRanges)
      {
        byte[] buffer = Enumerable.Repeat (a_nFillByte, (int)(pageRange[1] - pageRange[0])).ToArray ();

        foreach (CHexDataBlock block in hexDataBlocks)
        {
          if (block.startAddress >= pageRange[0] && block.startAddress < pageRange[1])
          {
            Array.Copy (block.data, 0, buffer, (int)(block.startAddress - pageRange[0]), block.data.Length);
          }
        }

        portions.AddRange (new CHexDataBlock ((uint)pageRange[0], buffer).split (a_nMaxDataLength));
      }

      return portions.ToArray ();
    }
  }
}
