using System;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  public static class CRangeLayout
  {
    /// <summary>
    /// Firmware files packed together must not write the same address; overlapping ranges throw.
    /// </summary>
    public static void validateRanges (List<CRange> a_ranges)
    {
      for (int i = 0; i < a_ranges.Count; i++)
      {
        for (int j = i + 1; j < a_ranges.Count; j++)
        {
          if (a_ranges[i].overlaps (a_ranges[j]))
          {
            throw new ArgumentException ("The ranges of the firmware files overlap!");
          }
        }
      }
    }
  }
}
