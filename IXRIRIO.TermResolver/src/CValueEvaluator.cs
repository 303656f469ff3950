/*
 * Evaluates one term. It parses the term with CEvaluator and collects every variable it uses,
 * including those inside function arguments. Each variable is resolved through the link resolver
 * with the last property value, and the term is evaluated against that variable table. Callers
 * construct it, call updateResult, then read currentValue and links.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using IXRIRIO.Evaluator;

namespace IXRIRIO.TermResolver {
    class CValueEvaluator{
        string m_strTerm;
        ILinkResolver m_linkResolver;
        object m_lastPropertyValue;

        object m_currentValue;
        public object currentValue { get { return m_currentValue; } private set { m_currentValue = value; } }

        Hashtable m_variables = new Hashtable();

        public CValueEvaluator(string a_strTerm, ILinkResolver a_linkResolver, object a_lastPropertyValue) {
            m_linkResolver = a_linkResolver;
            m_strTerm = a_strTerm;
            m_lastPropertyValue = a_lastPropertyValue;
        }

        public void updateResult() {
            // Clearing first lets updateResult run repeatedly without Hashtable.Add failing on
            // keys left from an earlier run.
            m_variables.Clear();
            updateVariables(m_strTerm);
            CVariant res = CEvaluator.evaluateTerm(m_strTerm, m_variables);
            currentValue = res.oValue;
        }

        void updateVariables(string a_strTerm) {
            // First parse the term
            Queue<CExecutionItem> exec = CEvaluator.parseTerm(a_strTerm);

            // Check through queue, if any variables needed..
            foreach (CExecutionItem item in exec) {
                switch (item.itemType) {
                    case TItemType.TIT_VARIABLE:
                        string varname = item.itemString;
                        // Skipping names already present keeps each variable resolved once and
                        // avoids a duplicate-key exception.
                        if (m_variables.Contains(varname)) continue;
                        addVariable(varname);
                        break;
                    case TItemType.TIT_FUNCTION:
                        foreach (string str in item.itemParams) {
                            // Function arguments are parsed as terms of their own, recursively.
                            updateVariables(str);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        void addVariable(string a_strVarName) {
            m_variables.Add(a_strVarName, m_linkResolver.getCurrentValueAsObject(a_strVarName, m_lastPropertyValue));
        }

        public IEnumerable<string> links {
            // Drops each variable name's first character and anything from its first '.', so a
            // name like '@pump.speed' yields 'pump'.
            get { return m_variables.Keys.Cast<string>().Select(s => s.Contains(".") ? (s.Substring(1, s.IndexOf(".") - 1)) : s.Substring(1)); }
        }

    }
}
