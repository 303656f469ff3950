/*
 * Supplies variable values for term evaluation and declares a data-applied event.
 */
using System;

namespace IXRIRIO.TermResolver {
    public interface ILinkResolver {
        object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue);
        event EventHandler applyDataEvent;
    }
}
