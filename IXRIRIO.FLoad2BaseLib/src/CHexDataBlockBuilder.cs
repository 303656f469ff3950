using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Collects data rows into blocks: a row that starts right after the current block is appended
  /// to it, any other row starts a new block. flush must be called before toArray.
  /// </summary>
  public class CHexDataBlockBuilder
  {
    private List<CHexDataBlock> m_blocks = new List<CHexDataBlock> ();
    private List<byte> m_currentData = new List<byte> ();
    private uint m_nCurrentStartAddress;

    public void add (uint a_nAddress, byte[] a_data)
    {
      if (m_currentData.Count > 0 && a_nAddress != m_nCurrentStartAddress + (uint)m_currentData.Count)
      {
        flush ();
      }

      if (m_currentData.Count == 0)
      {
        m_nCurrentStartAddress = a_nAddress;
      }

      m_currentData.AddRange (a_data);
    }

    public void flush ()
    {
      if (m_currentData.Count > 0)
      {
        m_blocks.Add (new CHexDataBlock (m_nCurrentStartAddress, m_currentData.ToArray ()));
        m_currentData.Clear ();
      }
    }

    public CHexDataBlock[] toArray ()
    {
      return m_blocks.ToArray ();
    }
  }
}
