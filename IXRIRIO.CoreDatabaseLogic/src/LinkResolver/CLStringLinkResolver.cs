/*
 * Returns the database's translation of a string ID, looked up afresh on every call. The value
 * therefore follows whatever translateString returns at that moment, and the numeric views parse
 * that translation.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CLStringLinkResolver : CBaseLinkResolver
    {
        public CLStringLinkResolver(int a_nID, CBaseDatabase a_database)
            : base(a_database)
        {
            m_nID = a_nID;
        }

        private int m_nID;

        public override string getCurrentValue(int a_nCallerParameterID)
        {
            return m_database.translateString(m_nID);
        }

        public override IEnumerable<ITreeItem> getITreeItems(int a_nCallerParameterID)
        {
            // The tree item holds the translated text, not the ID.
            return new ITreeItem[] { new TConstStringITreeItem(m_database.translateString(m_nID)) };
        }

        public override double getCurrentDoubleValue(int a_nCallerParameterID)
        {
            double fValue;
            CMathHelper.tryParseDouble( m_database.translateString(m_nID), out fValue);
            return fValue;
        }

        public override int getCurrentIntValue(int a_nCallerParameterID)
        {
            double fValue;
            CMathHelper.tryParseDouble(m_database.translateString(m_nID), out fValue);
            // Truncates toward zero, so a translation reading 4.8 gives 4.
            return (int)fValue;
        }

        public override bool canBeStruct
        {
            // Never a struct, so the base dependency walk adds nothing.
            get { return false; }
        }
    }
}
