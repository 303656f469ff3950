/*
 * Matches a string against a simple filter whose asterisks may stand only at the start, the end or
 * both, and compares case-insensitively by lowercasing both sides first.
 */
using System;

namespace IXRIRIO.Common.Expressions
{
    public static class CAsteriskFilterExpression
    {
        #region Methods
        public static bool isMatch(string a_inputString, string a_asteriskFilterString)
        {
            // Both sides are lowercased with invariant rules, so "Report.TXT" matches "*.txt"; a
            // null input or filter throws here.
            a_inputString = a_inputString.ToLowerInvariant();
            a_asteriskFilterString = a_asteriskFilterString.ToLowerInvariant();

            if (a_asteriskFilterString.Length > 1 && a_asteriskFilterString.StartsWith("*") && a_asteriskFilterString.EndsWith("*"))
            {
                // A filter of a single "*" is handled by the next branch, which matches
                // everything; "**" gives an empty filter, which matches everything.
                string strFilter = a_asteriskFilterString.Substring(1, a_asteriskFilterString.Length - 2);
                // Example: "*log*" on "mylog.txt" keeps "log", which the input contains, so the
                // result is true.
                return a_inputString.Contains(strFilter);
            }
            else if (a_asteriskFilterString.StartsWith("*"))
            {
                // Example: "*.txt" drops the asterisk and becomes a suffix test for ".txt".
                string strFilter = a_asteriskFilterString.Substring(1, a_asteriskFilterString.Length - 1);
                return a_inputString.EndsWith(strFilter);
            }
            else if (a_asteriskFilterString.EndsWith("*"))
            {
                string strFilter = a_asteriskFilterString.Substring(0, a_asteriskFilterString.Length - 1);
                return a_inputString.StartsWith(strFilter);
            }
            else
            {
                // An asterisk anywhere but the ends is taken literally, so "a*b" matches only the
                // text "a*b".
                return string.Equals(a_inputString, a_asteriskFilterString);
            }
        }
        #endregion
    }
}
