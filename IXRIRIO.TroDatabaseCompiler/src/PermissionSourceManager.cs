/*
 * Collects helpers for a compiler that writes C# source text. CDependencySource gathers source
 * column names under integer ids, with -1 for no id, and prints them as a SortedList<int,string[]>
 * initializer. CTreeNodePermissionMethodManager gives each distinct permission a unique generated
 * method name and builds up that permission's CDependencySource. CMathHelper parses hex, integer
 * and decimal text. A permission must be registered with addPermissionIfNew before its name or
 * source is read, since those getters index dictionaries directly and throw on unknown keys.
 */
using IXRIRIO.TroDatabase;
using System;
using System.Collections.Generic;
using System.Text;

namespace IXRIRIO.TroDatabaseCompiler
{
    class CDependencySource
    {
        internal CDependencySource(int a_nID, string a_strSourceColumn)
        {
            // Only the pair of an empty column and id -1 leaves the source empty; an empty column
            // with a real id is still stored.
            if (string.IsNullOrEmpty(a_strSourceColumn) && a_nID == -1)
                return;

            m_sourceLocationsList.Add(a_nID, new List<string>(1) { a_strSourceColumn });
        }
        internal CDependencySource(string a_strSourceColumn)
        {
            if (string.IsNullOrEmpty(a_strSourceColumn))
                return;

            m_sourceLocationsList.Add(-1, new List<string>(1) { a_strSourceColumn });
        }

        /// <summary>
        /// Merges every id and column of another source into this one, one column at a time.
        /// </summary>
        internal void addIfNew(CDependencySource a_source)
        {
            foreach (KeyValuePair<int, List<string>> pair in a_source.m_sourceLocationsList)
                foreach (string s in pair.Value)
                    addIfNew(pair.Key, s);
        }

        internal void addIfNew(int a_nTID, string a_sourceCol)
        {
            // An existing id gets the column appended to its list; the list is not searched for an
            // equal column first.
            if (m_sourceLocationsList.ContainsKey(a_nTID))
            {
                m_sourceLocationsList[a_nTID].Add(a_sourceCol);
                return;
            }
            m_sourceLocationsList.Add(a_nTID, new List<string>(1) { a_sourceCol });
        }

        /// <summary>
        /// Example: ids -1 with "A" and 5 with "B","C" produce {linkSource=new
        /// SortedList&lt;int,string[]&gt;(2){{-1,new string[1]{"A"}},{5,new string[2]{"B","C"}}}}.
        /// An empty source appends nothing.
        /// </summary>
        internal void addInitSourceCode(StringBuilder a_sb)
        {
            if (m_sourceLocationsList.Count == 0)
                return;

            a_sb.Append("{linkSource=new SortedList<int,string[]>(" + m_sourceLocationsList.Count + "){");
            foreach (KeyValuePair<int, List<string>> pair in m_sourceLocationsList)
            {
                a_sb.Append("{");
                a_sb.Append(pair.Key);
                a_sb.Append(",");
                a_sb.Append("new string[" + pair.Value.Count + "]{");
                foreach (string s in pair.Value)
                    a_sb.Append("\"" + CCompiler.toCSString(s)+ "\",");
                // Removes the comma after the last string; every list holds at least one entry, so
                // a comma is always there.
                --a_sb.Length;
                a_sb.Append("}");
                a_sb.Append("},");
            }
            // Removes the comma after the last pair, which exists because Count is above zero
            // here.
            --a_sb.Length;
            a_sb.Append("}}");
        }

        /// <summary>
        /// Lets a plain column name stand where a source is expected; it is stored under id -1.
        /// </summary>
        static public implicit operator CDependencySource(string a_strSourceColumn)
        {
            return new CDependencySource(a_strSourceColumn);
        }

        private CDependencySource()
        { }

        /// <summary>
        /// Copying through addIfNew builds new lists, so later additions to the clone do not touch
        /// this instance's lists.
        /// </summary>
        internal CDependencySource clone()
        {
            CDependencySource source = new CDependencySource();
            source.addIfNew(this);
            return source;
        }

        private SortedList<int, List<string>> m_sourceLocationsList = new SortedList<int, List<string>>();
    }

    class CMathHelper
    {
        public static bool tryParseHex(string a_strValue, out long a_nHex)
        {
            if (a_strValue == null || a_strValue == "")
            {
                a_nHex = 0;
                return false;
            }
            // After trimming, only ASCII-style digits and uppercase A-F pass; lowercase letters, a
            // 0x prefix or inner spaces return false.
            a_strValue = a_strValue.Trim();
            foreach(char ch in a_strValue)
                if (!char.IsDigit(ch) && ch != 'A' && ch != 'B' && ch != 'C' && ch != 'D' && ch != 'E' && ch != 'F')
                {
                    a_nHex = 0;
                    return false;
                }

            try
            {
                // Overflow past 16 hex digits or other Unicode digits that IsDigit accepted throw
                // here and end in false. "FFFFFFFFFFFFFFFF" gives -1, since the value fills all 64
                // bits.
                a_nHex = Convert.ToInt64(a_strValue, 16);
                return true;
            }
            catch (Exception)
            {
                a_nHex = 0;
                return false;
            }
        }

        /// <summary>
        /// Parses with the current culture, unlike tryParseDouble.
        /// </summary>
        public static bool tryParseInt(string a_strValue, out int a_nInt)
        {
            return Int32.TryParse(a_strValue, out a_nInt);
        }

        public static bool tryParseDouble(string a_strValue, out double a_fDouble)
        {
            if (a_strValue == null || a_strValue.Length == 0)
            {
                a_fDouble = 0;
                return false;
            }
            a_strValue = a_strValue.Trim();
            if (a_strValue.Length == 0)
            {
                a_fDouble = 0;
                return false;
            }
            // Commas become dots and the invariant culture is used, so "3,5" and "3.5" both give
            // 3.5, but "1,000.5" fails.
            return double.TryParse(a_strValue.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out a_fDouble);
        }
    }

    class CTreeNodePermissionMethodManager
    {
        /// <summary>
        /// Every generated name, used to detect collisions.
        /// </summary>
        private HashSet<string> m_methodNamesHashSet = new HashSet<string>();
        private Dictionary<CTreeNodePermission, string> m_treeNodePermissionToMethodNameDict = new Dictionary<CTreeNodePermission, string>();
        private Dictionary<CTreeNodePermission, CDependencySource> m_treeNodePermissionToSourceDict = new Dictionary<CTreeNodePermission, CDependencySource>();

        internal CTreeNodePermissionMethodManager()
        { }

        internal void addPermissionIfNew(CTreeNodePermission a_TreeNodePermission, int a_nTID, string a_sourceCol)
        {
            if (!m_treeNodePermissionToMethodNameDict.ContainsKey(a_TreeNodePermission))
            {
                string strNewMethodName = getNewPermissionMethodName(a_TreeNodePermission);
                m_methodNamesHashSet.Add(strNewMethodName);
                m_treeNodePermissionToMethodNameDict.Add(a_TreeNodePermission, strNewMethodName);
                // With an empty column and id -1 this starts as an empty source.
                m_treeNodePermissionToSourceDict.Add(a_TreeNodePermission, new CDependencySource(a_nTID, a_sourceCol));
            }
            else
                m_treeNodePermissionToSourceDict[a_TreeNodePermission].addIfNew(a_nTID, a_sourceCol);
        }

        internal string getMethodNameOfPermission(CTreeNodePermission a_TreeNodePermission)
        {
            return m_treeNodePermissionToMethodNameDict[a_TreeNodePermission];
        }

        internal CDependencySource getSourceOfPermission(CTreeNodePermission a_TreeNodePermission)
        {
            return m_treeNodePermissionToSourceDict[a_TreeNodePermission];
        }

        internal IEnumerable<CTreeNodePermission> getTreeNodePermissions()
        {
            return m_treeNodePermissionToMethodNameDict.Keys;
        }

        /// <summary>
        /// Example: a boolean text "&amp;T5&gt;=3" becomes "TID_5_GreaterOrEqual_3", giving
        /// getPermissionTID_5_GreaterOrEqual_3. Longer tokens are replaced first, so "&amp;&amp;"
        /// and "&amp;T" are handled before the bare "&amp;", and "&gt;=" before "&gt;".
        /// </summary>
        private string getNewPermissionMethodName(CTreeNodePermission a_TreeNodePermission)
        {
            string methodName = "getPermission";
            string perm = a_TreeNodePermission.ToString();
            if (a_TreeNodePermission.permissionKind == CTreeNodePermission.PermissionKind.BOOLEAN_EXPRESSION)
            {
                perm = perm.Replace("&&", "_AND_");
                perm = perm.Replace("&T", "TID_");
                perm = perm.Replace("&VER", "VER_");
                perm = perm.Replace("&UserLevel", "UserLevel");
                perm = perm.Replace("&", "PID_");
                perm = perm.Replace("||", "_Or_");
                perm = perm.Replace(">=", "_GreaterOrEqual_");
                perm = perm.Replace("<=", "_LessOrEqual_");
                perm = perm.Replace("==", "_Equals_");
                perm = perm.Replace("<", "_Less_");
                perm = perm.Replace(">", "_Greater_");
                perm = perm.Replace("!", "_Not_");
                perm = perm.Replace("(", "");
                perm = perm.Replace(")", "");

                // Truncated names share more prefixes, so they more often need the suffix loop
                // below.
                if (perm.Length > 128)
                    perm = perm.Substring(0, 128) + "___";
            }
            else
            {
                // Drops the first character and keeps the text before the first '('; text without
                // '(' makes Substring throw.
                perm = perm.Substring(1);
                perm = perm.Substring(0, perm.IndexOf('('));
                methodName += "_Function_";
            }
            // Any character that is not a letter or digit becomes an underscore.
            foreach (char c in perm)
                if (char.IsLetterOrDigit(c))
                    methodName += c;
                else
                    methodName += "_";

            // Taken name X becomes X_V1; if that is also taken, "_V1" is stripped and X_V2 is
            // tried, and so on.
            int nSufix = 1;
            while (m_methodNamesHashSet.Contains(methodName))
            {
                if (methodName.EndsWith("_V" + (nSufix - 1)))
                    methodName = methodName.Substring(0, methodName.LastIndexOf("_V"));
                methodName = methodName + "_V" + nSufix;
                ++nSufix;
            }

            return methodName;
        }
    }

    public enum TFunctionType
    {
        Edit,
        Action,
        Bool,
        ConvertIn,
        ConvertOut,
        ReturnOne,
        Draw
    }
}
