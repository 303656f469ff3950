/*
 * Contract for expanding term text, detecting whether it holds terms, and listing the links it
 * references.
 */
using System.Collections.Generic;

namespace IXRIRIO.TermResolver {
    public interface IValueResolver {
        string parseText(string a_strRawText, bool a_bResolveLinks, object a_lastPropertyValue = null);
        bool isVolatile(string a_strRawText, object a_lastPropertyValue = null);
        IEnumerable<string> getAllLinks(string a_strRawText);
    }
}
