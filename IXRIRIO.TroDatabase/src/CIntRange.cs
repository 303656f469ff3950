/*
 * Represents a set of integers as a list of comma-separated range strings. Each string is a single
 * number "n", an upper bound "-n" (every value up to n), a lower bound "n-" (n and above) or a
 * closed span "a-b". parse checks and stores the strings, isMember re-reads them on every test,
 * and ToString joins them back with commas. invert, optimize and addRange rewrite the list against
 * the sorted, distinct level IDs gathered from a set of level tables, so their results are
 * expressed in terms of the levels that exist rather than all integers.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{

  public class CIntRange : CTroDBObject {

    private CTroDatabase m_parent = null;
    public override CTroDatabase database
    {
      get
      {
        return m_parent;
      }
    }
    /// <summary>
    /// Empty means the set contains nothing; isMember then returns false for every value.
    /// </summary>
    private string[] m_strRanges = new string[0];

    public CIntRange(CTroDatabase a_parent) {
      m_parent = a_parent;
    }

    /// <summary>
    /// Copies the strings into an array of its own, so replacing entries in one range leaves the
    /// other unchanged.
    /// </summary>
    public CIntRange(CIntRange a_RangeToCopy) {
      m_parent = a_RangeToCopy.m_parent;
      m_strRanges = new string[a_RangeToCopy.m_strRanges.Length];
      for (int i = 0; i < m_strRanges.Length; i++) {
        m_strRanges[i] = a_RangeToCopy.m_strRanges[i];
      }
    }

    public CIntRange(CTroDatabase a_parent, string a_strToken) {
      m_parent = a_parent;
      parse(a_strToken);
    }

    /// <summary>
    /// Example: " 1, 3-5, 8-" is stored as "1", "3-5" and "8-". A leading "-" always means an upper
    /// bound, so negative numbers cannot be written. An empty token clears the set.
    /// </summary>
    public void parse(string a_strToken) {
      if (a_strToken.Length == 0) {
        m_strRanges = new string[0];
        return;
      }

      a_strToken = a_strToken.Replace(" ", "");
      m_strRanges = a_strToken.Split(new char[] { ',' });
      // Each part is parsed only to check it. int.Parse throws on text such as "a" or on the empty
      // part left by ",,", and a span whose start is above its end throws its own exception.
      foreach (string strRange in m_strRanges) {
        int n = strRange.IndexOf('-');
        if (n < 0) {
          int.Parse(strRange);
        }
        else if (n == 0) {
          int.Parse(strRange.Substring(1));
        }
        else if (strRange.EndsWith("-")) {
          int.Parse(strRange.Substring(0, strRange.Length - 1));
        }
        else {
          int from = int.Parse(strRange.Substring(0, n));
          int to = int.Parse(strRange.Substring(n + 1));
          if (from > to) {
            throw new Exception("Bereich läuft rückwärts: " + strRange);
          }
        }
      }
    }

    public override string ToString() {
      string strRet = "";
      for (int i = 0; i < m_strRanges.Length; i++) {
        strRet += m_strRanges[i];
        if (i != (m_strRanges.Length - 1)) { strRet += ","; }
      }
      return strRet;
    }

    /// <summary>
    /// With ranges "1,3-5,8-": 4 is a member through "3-5" and 9 through "8-", while 0 and 6 are
    /// not. The loop stops at the first matching part.
    /// </summary>
    public bool isMember(int a_nTest) {
      bool bMember = false;
      foreach (string strRange in m_strRanges) {
        if (bMember) { break; }
        int n = strRange.IndexOf('-');
        if (n < 0) {
          if (int.Parse(strRange) == a_nTest) {
            bMember = true;
          }
        }
        else if (n == 0) {
          if (a_nTest <= int.Parse(strRange.Substring(1))) { bMember = true; }
        }
        else if (strRange.EndsWith("-")) {
          if (a_nTest >= int.Parse(strRange.Substring(0, strRange.Length - 1))) { bMember = true; }
        }
        else {
          int from = int.Parse(strRange.Substring(0, n));
          int to = int.Parse(strRange.Substring(n + 1));
          if ((a_nTest >= from) && (a_nTest <= to)) { bMember = true; }
        }
      }
      return bMember;
    }

    /// <summary>
    /// Replaces the set with the existing levels that are not members. Runs are formed over
    /// neighbouring entries of the sorted level list, not over consecutive integers, and a run that
    /// reaches the last level is written open-ended. Example with levels {0,1,2,5,7} and range "1":
    /// 0 gives "0", then 2, 5 and 7 form a run to the end, written "2-". The result "0,2-" also
    /// covers 3, 4, 6 and everything above 7.
    /// </summary>
    public void invert(IList<CLevelTable> a_levels) {
      SortedList<int, int> allLevels = createAllLevelsList(a_levels);

      List<string> ranges = new List<string>();
      // -1 marks that no run is open, which relies on level IDs being non-negative.
      int nOpen = -1; int nHere = -1;
      foreach (int nLevel in allLevels.Keys) {
        if (!isMember(nLevel)) {
          if (nOpen < 0) { nOpen = nLevel; }
          nHere = nLevel;
        }
        else if (nOpen >= 0) {
          if (nOpen == nHere) {
            ranges.Add(nOpen.ToString());
          }
          else {
            ranges.Add(nOpen.ToString() + "-" + nHere.ToString());
          }
          nOpen = -1;
        }
      }

      // A trailing run of one level stays a single number; a longer trailing run becomes "n-".
      if (nOpen >= 0) {
        if (nOpen == nHere) {
          ranges.Add(nOpen.ToString());
        }
        else {
          ranges.Add(nOpen.ToString() + "-");
        }
      }

      m_strRanges = ranges.ToArray();
    }

    /// <summary>
    /// Rebuilds the members among existing levels as runs, the same way invert does for
    /// non-members, and keeps the result only if it has fewer parts than the current list. Example
    /// with levels {0..5}: "1,2,3" becomes "1-3"; with levels {0..3} it becomes "1-".
    /// </summary>
    public void optimize(IList<CLevelTable> a_levels) {
      SortedList<int, int> allLevels = createAllLevelsList(a_levels);

      List<string> ranges = new List<string>();
      int nOpen = -1; int nHere = -1;
      foreach (int nLevel in allLevels.Keys) {
        if (isMember(nLevel)) {
          if (nOpen < 0) { nOpen = nLevel; }
          nHere = nLevel;
        }
        else if (nOpen >= 0) {
          if (nOpen == nHere) {
            ranges.Add(nOpen.ToString());
          }
          else {
            ranges.Add(nOpen.ToString() + "-" + nHere.ToString());
          }
          nOpen = -1;
        }
      }

      if (nOpen >= 0) {
        if (nOpen == nHere) {
          ranges.Add(nOpen.ToString());
        }
        else {
          ranges.Add(nOpen.ToString() + "-");
        }
      }

      if (ranges.Count < m_strRanges.Length) {
        m_strRanges = ranges.ToArray();
      }
    }

    /// <summary>
    /// Appends, as single numbers, each existing level that a_IntRange contains and this set does
    /// not; integers that are not level IDs are never added. Example with levels {0..4}: "1" plus
    /// "2-3" gives "1,2,3", which optimize can then shorten.
    /// </summary>
    public void addRange(CIntRange a_IntRange, IList<CLevelTable> a_levels) {
      SortedList<int, int> allLevels = createAllLevelsList(a_levels);

      List<string> ranges = new List<string>();
      foreach (int nLevel in allLevels.Values) {
        if (a_IntRange.isMember(nLevel)) {
          if (!isMember(nLevel)) {
            ranges.Add(nLevel.ToString());
          }
        }
      }

      string[] newStrRanges = new string[m_strRanges.Length + ranges.Count];
      this.m_strRanges.CopyTo(newStrRanges, 0);
      ranges.CopyTo(newStrRanges, this.m_strRanges.Length);
      this.m_strRanges = newStrRanges;
    }

    /// <summary>
    /// Uses the SortedList as a sorted set: key and value are both the level ID, and an ID found in
    /// several tables is kept once.
    /// </summary>
    private static SortedList<int, int> createAllLevelsList(IList<CLevelTable> a_levels) {
      SortedList<int, int> allLevels = new SortedList<int, int>();
      foreach (CLevelTable levelTable in a_levels) {
        foreach (CLevel level in levelTable.levels.Values) {
          if (!allLevels.ContainsKey(level.levelID)) {
            allLevels.Add(level.levelID, level.levelID);
          }
        }
      }
      return allLevels;
    }

    /// <summary>
    /// Returns the internal array itself, not a copy.
    /// </summary>
    public string[] getRangeStrings() { return m_strRanges; }
  }
}
