/*
 * Expands text that may hold embedded terms in braces. A leading '$' first swaps the text for a
 * resource string. Then each '{term#format}' is evaluated by CValueEvaluator against values from
 * the link resolver and spliced back in. All three public methods run the same internal pass,
 * parseTextInternal, and keep only the part they need: the expanded string, whether any term was
 * replaced, or the link names the evaluated terms referenced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.TermResolver {
    public class CBaseValueResolver : IValueResolver {
        CBaseLanguageResourceManager m_rm;
        ILinkResolver m_linkResolver;
        public CBaseValueResolver(CBaseLanguageResourceManager a_rm, ILinkResolver a_linkResolver) {
            m_rm = a_rm;
            m_linkResolver = a_linkResolver;
        }

        /// <summary>
        /// Resource lookup happens even when term resolution is off. a_bVolatile becomes true as
        /// soon as one term is replaced, and a_links gathers links from every term in order.
        /// </summary>
        string parseTextInternal(string a_strText, bool a_bResolveLinksAndTerms, out bool a_bVolatile, object a_lastPropertyValue, out IEnumerable<string> a_links) {
            List<string> links = new List<string>();
            a_links = links;
            a_bVolatile = false;
            
            string strRes = a_strText;
            if (a_strText.StartsWith("$"))
                strRes = m_rm.getString(a_strText.Substring(1));

            // Find terms...
            if (a_bResolveLinksAndTerms) {
                int iBegin = 0;
                // Stops when no '{' remains or when the last character is a lone '{', which is
                // then left as plain text.
                while ((iBegin = strRes.IndexOf("{", iBegin)) >= 0 && iBegin + 1 < strRes.Length) {
                    // '{{' becomes a literal '{': one brace is removed and the scan skips past the
                    // other.
                    if (strRes[iBegin + 1] == '{') { // Escaped '{{"
                        strRes = strRes.Remove(iBegin, 1);
                        iBegin ++;
                        continue;
                    }
                    // Now find the closing version "}"
                    int iEnd = iBegin + 1;
                    // Depth counting lets a term contain braces, so '{a{b}c}' yields the single
                    // term 'a{b}c'. An unclosed term throws.
                    int iNested = 1;
                    while (true) {
                        if (iEnd >= strRes.Length) throw new Exception("Missing closing '}'");
                        if (strRes[iEnd] == '{') iNested ++;
                        if (strRes[iEnd] == '}') {
                            iNested --;
                            if (iNested == 0) break;
                        }
                        iEnd ++;
                    }
                    // Now we have beginning and end
                    string strTerm = strRes.Substring(iBegin + 1, iEnd - iBegin - 1);
                    string strFormat = "";
                    // Text after the first '#' is the number format, e.g. '{x#0.00}' gives term
                    // 'x' and format '0.00'.
                    if (strTerm.Contains("#")) {
                        strFormat = strTerm.Substring(strTerm.IndexOf("#") + 1);
                        strTerm = strTerm.Substring(0, strTerm.IndexOf("#"));
                    }
                    CValueEvaluator evaluator = new CValueEvaluator(strTerm, m_linkResolver, a_lastPropertyValue);
                    evaluator.updateResult();
                    links.AddRange(evaluator.links);

                    string strNewValue = evaluator.currentValue.ToString();
                    // Special handling of doubles.
                    if (evaluator.currentValue is double) {
                        // For example, 1.5 with format '0.00' becomes '1.50'. An empty format uses
                        // the default formatting.
                        strNewValue = ((double)(evaluator.currentValue)).ToString(strFormat);
                        // Some cultures use ',' as decimal separator; always output '.'.
                        strNewValue = strNewValue.Replace(',', '.');

                    }
                    // The evaluated value is expanded again, so a result that is a '$' key or
                    // holds further terms is resolved too.
                    strNewValue = parseText(strNewValue, true, a_lastPropertyValue);

                    // Scanning resumes at iBegin, so the inserted text is searched again for
                    // braces.
                    strRes = strRes.Remove(iBegin, iEnd - iBegin + 1);
                    strRes = strRes.Insert(iBegin, strNewValue);

                    a_bVolatile = true;
                }
            }

            return strRes;
        }

        bool isValidLinkChar(char a_char){
            if (Char.IsDigit(a_char)) return true;
            if (Char.IsLetter(a_char)) return true;
            if (a_char == '_') return true;
            if (a_char == '.') return true;
            return false;
        }

        public string parseText(string a_strRawText, bool a_bResolveLinks, object a_lastPropertyValue = null) {
            bool bVolatile;
            IEnumerable<string> links;
            return parseTextInternal(a_strRawText, a_bResolveLinks, out bVolatile, a_lastPropertyValue, out links);
        }
        public bool isVolatile(string a_strRawText, object a_lastPropertyValue = null) {
            bool bVolatile;
            IEnumerable<string> links;
            parseTextInternal(a_strRawText, true, out bVolatile, null, out links);
            return bVolatile;
        }
        public IEnumerable<string> getAllLinks(string a_strRawText) {
            bool bVolatile;
            IEnumerable<string> links;
            parseTextInternal(a_strRawText, true, out bVolatile, null, out links);
            return links;
        }
    }
}
