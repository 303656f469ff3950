/*
 * Computes its value by dispatching a function from the database's current function table, passing
 * the argument resolvers and the caller ID. The numeric and tree-item views all derive from that
 * string result. Dependencies are the union of the arguments' dependencies.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CFunctionLinkResolver : CBaseLinkResolver
    {
        private int m_nFunctionID;

        private CBaseLinkResolver[] m_parameters;

        public CFunctionLinkResolver(int a_nFunctionID, CBaseLinkResolver[] a_parameters, CBaseDatabase a_database)
            :base(a_database)
        {
            m_nFunctionID = a_nFunctionID;
            m_parameters = a_parameters; 
        }

        public override bool canBeStruct
        {
            get { return false; }
        }

        public override string getCurrentValue(int a_nCallerParameterID)
        {
            // Not cached: each call dispatches again, so the result follows the arguments' current
            // state.
            return m_database.currentFunctionTable.dispatchReturnOneCall(m_nFunctionID, m_parameters, a_nCallerParameterID, null);
        }

        public override double getCurrentDoubleValue(int a_nCallerParameterID)
        {
            double fValue;
            CMathHelper.tryParseDouble(getCurrentValue(a_nCallerParameterID), out fValue);
            return fValue;
        }

        public override int getCurrentIntValue(int a_nCallerParameterID)
        {
            // Truncates the parsed double toward zero, so 3.7 becomes 3.
            return (int)getCurrentDoubleValue(a_nCallerParameterID);
        }

        public override IEnumerable<ITreeItem> getITreeItems(int a_nCallerParameterID)
        {
            // The result is always wrapped as a string item, even when it holds a number.
            return new ITreeItem[] { new TConstStringITreeItem(this.getCurrentValue(a_nCallerParameterID)) };
        }

        internal override void addDependentParametersToDict(SortedDictionary<int, IBaseParameter> a_Dict, int a_nCallerParameterID, TDependencyResolveFlags a_resolveFlags)
        {
            // Each argument applies its own dependency rules into the shared dictionary.
            foreach (CBaseLinkResolver linkResolver in m_parameters)
            {
                linkResolver.addDependentParametersToDict(a_Dict, a_nCallerParameterID, a_resolveFlags);
            }
        }
    }
}
