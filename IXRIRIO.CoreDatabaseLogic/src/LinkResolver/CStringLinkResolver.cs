/*
 * Holds a fixed string for every caller, and the numeric views parse it. The string can name a
 * struct table, whose links then supply the dependencies through the base walk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CStringLinkResolver : CBaseLinkResolver
    {
        public CStringLinkResolver(string a_strValue, CBaseDatabase a_database, bool a_bCanBeStruct)
            :base (a_database)
        {
            m_strValue = a_strValue;
            // The struct flag is decided once. It is set only when the caller allows structs and
            // the value starts with STRUCT_, so STRUCT_A passed with false, or a null value, gives
            // false.
            m_bStruct = false;
            if (a_bCanBeStruct) 
            {
                if (a_strValue != null)
                    m_bStruct = a_strValue.StartsWith("STRUCT_");
            }
        }

        private string m_strValue;

        private bool m_bStruct;

        public override string getCurrentValue(int a_nCallerParameterID)
        {
            return m_strValue;
        }

        public override IEnumerable<ITreeItem> getITreeItems(int a_nCallerParameterID)
        {
            return new ITreeItem[] { new TConstStringITreeItem(m_strValue) };
        }

        public override bool canBeStruct
        {
            get { return m_bStruct; }
        }

        public override double getCurrentDoubleValue(int a_nCallerParameterID)
        {
            double fValue;
            CMathHelper.tryParseDouble(m_strValue, out fValue);
            return fValue;
        }

        public override int getCurrentIntValue(int a_nCallerParameterID)
        {
            double fValue;
            CMathHelper.tryParseDouble(m_strValue, out fValue);
            // Truncates toward zero, so 7.9 gives 7.
            return (int)fValue;
        }
    }
}
