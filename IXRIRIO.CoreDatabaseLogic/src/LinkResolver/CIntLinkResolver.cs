/*
 * Holds a fixed int and returns it unchanged from every value view, with no dependencies because
 * canBeStruct is false.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CIntLinkResolver : CBaseLinkResolver
    {
        public CIntLinkResolver(int a_nValue, CBaseDatabase a_database)
            : base(a_database)
        {
            // The string form is built once with ToString, which uses the current culture's number
            // format.
            m_strValue = a_nValue.ToString();
            m_nValue = a_nValue;
        }

        private int m_nValue;

        private string m_strValue;

        public override string getCurrentValue(int a_nCallerParameterID)
        {
            return m_strValue;
        }

        public override IEnumerable<ITreeItem> getITreeItems(int a_nCallerParameterID)
        {
            // The tree item carries the int itself, not its text.
            return new ITreeItem[] { new TConstIntITreeItem(this.m_nValue) };
        }

        public override double getCurrentDoubleValue(int a_nCallerParameterID)
        {
            // Every int converts to double exactly, so no rounding happens here.
            return m_nValue;
        }

        public override int getCurrentIntValue(int a_nCallerParameterID)
        {
            return m_nValue;
        }

        public override bool canBeStruct
        {
            get { return false; }
        }
    }
}
