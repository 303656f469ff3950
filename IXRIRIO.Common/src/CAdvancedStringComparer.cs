using System;
using System.Collections.Generic;

namespace IXRIRIO.Common
{
  /// <summary>
  /// This class provides an advanced comparer for strings.
  /// It determines first the length of the strings and sorts them 
  /// ascending first by the lengths.
  /// </summary>
  public class CAdvancedStringComparer : IComparer<string>
  {
    /// <summary>
    /// The string will be sorted first by their string length and
    /// if they are equal, they will be compared lexicographically.
    /// </summary>
    public int Compare(string a_strA, string a_strB)
    {
      return compareStrings(a_strA, a_strB);
    }

    /// <summary>
    /// The string will be sorted first by their string length and
    /// if they are equal, they will be compared lexicographically.
    /// </summary>
    public static int compareStrings(string a_strA, string a_strB)
    {
      // Null arguments throw a NullReferenceException; the comparer does not order nulls.
      int intA = a_strA.Length;
      int intB = a_strB.Length;

      if (intA != intB)
      {
        // Length decides first, so "b" sorts before "aa".
        return intA.CompareTo(intB);
      }
      else
      {
        // Equal lengths fall back to a culture-sensitive comparison, not an ordinal one.
        return a_strA.CompareTo(a_strB);
      }
    }
  }
}
