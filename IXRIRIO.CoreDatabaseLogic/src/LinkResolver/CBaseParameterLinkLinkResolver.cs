/*
 * Base for resolvers whose value lives in a column of a parameter. Each subclass decides which
 * parameter getParameter returns for a caller ID, and this class reads m_strColumn from it for
 * every value, tree-item and dependency query.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    public abstract class CBaseParameterLinkLinkResolver : CBaseLinkResolver
    {
        public CBaseParameterLinkLinkResolver(int a_nCallerParameterID, string a_strColumn, CBaseDatabase a_database)
            : base(a_database)
        {
            m_nParameterID = a_nCallerParameterID;
            m_strColumn = a_strColumn;
        }
        /// <summary>
        /// Parameter ID given at construction; how getParameter uses it differs per subclass.
        /// </summary>
        protected int m_nParameterID;

        protected string m_strColumn;

        public abstract IBaseParameter getParameter(int a_nCallerParameterID);

        public override string getCurrentValue(int a_nCallerParameterID)
        {
            IBaseParameter parameter = this.getParameter(a_nCallerParameterID);
            return parameter.getValue(m_strColumn);
        }

        public override IEnumerable<ITreeItem> getITreeItems(int a_nCallerParameterID)
        {
            IBaseParameter parameter = this.getParameter(a_nCallerParameterID);
            // An empty column means the link points at the parameter as a whole, so the parameter
            // itself is the single tree item.
            if (m_strColumn == "")
                return new ITreeItem[] { parameter };
            return parameter.getITreeItems(m_strColumn);

        }

        public override double getCurrentDoubleValue(int a_nCallerParameterID)
        {
            double fValue;
            CMathHelper.tryParseDouble(this.getParameter(a_nCallerParameterID).getValue(m_strColumn), out fValue);
            return fValue;
        }

        public override int getCurrentIntValue(int a_nCallerParameterID)
        {
            double fValue;
            CMathHelper.tryParseDouble(this.getParameter(a_nCallerParameterID).getValue(m_strColumn), out fValue);
            // Rounds half away from zero: 2.5 gives 3, -2.5 gives -3 and 2.4 gives 2.
            return fValue >= 0.0 ? (int)(fValue + 0.5) : (int)(fValue - 0.5);
        }

        public override bool canBeStruct
        {
            // True for any column other than the empty string, null included.
            get { return m_strColumn != ""; }
        }

        internal override void addDependentParametersToDict(
            SortedDictionary<int, IBaseParameter> a_Dict, int a_nCallerParameterID, TDependencyResolveFlags a_resolveFLags)
        {
            // Replaces the base struct walk: the resolved parameter and column go straight to the
            // column-based dependency rules.
            this.addDependenParametersToDictInternal(a_Dict, this.getParameter(a_nCallerParameterID), m_strColumn, a_resolveFLags);
        }

        internal string getColumn()
        {
            return m_strColumn;
        }
    }
}
