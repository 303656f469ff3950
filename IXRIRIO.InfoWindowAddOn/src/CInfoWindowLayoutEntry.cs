using System;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.InfoWindowAddOn
{
    /// <summary>
    /// A row of an info window table; its type may also be one of CInfoWindowLayoutEntryType.
    /// </summary>
    public class CInfoWindowLayoutEntry : CLayoutTableEntry
    {
        public CInfoWindowLayoutEntry(int a_nID, string a_strType, string a_strValue, CLayoutTable a_layoutTable)
            : base(a_nID, a_strType, a_strValue, a_layoutTable)
        {
        }

        protected override Type typeOfLayoutEntryType
        {
            get { return typeof(CInfoWindowLayoutEntryType); }
        }
    }
}
