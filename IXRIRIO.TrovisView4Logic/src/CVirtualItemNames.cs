using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// The name of a virtual directory or separator, kept per language key (for example "ger").
    /// </summary>
    internal static class CVirtualItemNames
    {
        /// <summary>
        /// The text of the language; without one, a_strFallback, or else the first text of
        /// another language.
        /// </summary>
        public static string getName(Dictionary<string, string> a_languageDict, string a_strLanguage, string a_strFallback)
        {
            string strName;
            if (a_languageDict.TryGetValue(a_strLanguage, out strName) && !string.IsNullOrEmpty(strName))
            {
                return strName;
            }
            return a_strFallback ?? a_languageDict.Values.FirstOrDefault(str => !string.IsNullOrEmpty(str)) ?? "";
        }
    }
}
