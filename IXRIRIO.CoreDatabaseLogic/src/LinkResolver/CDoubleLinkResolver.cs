/*
 * Holds a fixed double and returns it for every caller, with no dependencies because canBeStruct
 * is false.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CDoubleLinkResolver : CBaseLinkResolver
    {
        public CDoubleLinkResolver(double a_fValue, CBaseDatabase a_database)
            :base(a_database)
        {
            // Formatted once with the round-trip format and invariant culture, so the text parses
            // back to the same double and 1.5 yields 1.5 whatever the locale.
            m_strValue = a_fValue.ToString("r", NumberFormatInfo.InvariantInfo);
            m_fValue = a_fValue;
        }

        private double m_fValue;

        private string m_strValue;

        public override string getCurrentValue(int a_nCallerParameterID)
        {
            return m_strValue;
        }

        public override double getCurrentDoubleValue(int a_nCallerParameterID)
        {
            return m_fValue;
        }

        public override int getCurrentIntValue(int a_nCallerParameterID)
        {
            // Truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
            return (int)m_fValue;
        }

        public override IEnumerable<ITreeItem> getITreeItems(int a_nCallerParameterID)
        {
            return new ITreeItem[]{ new TConstDoubleITreeItem(m_fValue) };
        }

        public override bool canBeStruct
        {
            get { return false; }
        }
    }
}
