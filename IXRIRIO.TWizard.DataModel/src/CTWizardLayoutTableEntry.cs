using System;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// A row of a page or choice table: its type names a layout kind or a wizard kind.
    /// </summary>
    public class CTWizardLayoutTableEntry : CLayoutTableEntry
    {
        public CTWizardLayoutTableEntry(int a_nID, string a_strType, string a_strValue, CLayoutTable a_layoutTable)
            : base(a_nID, a_strType, a_strValue, a_layoutTable)
        {
        }

        protected override Type typeOfLayoutEntryType
        {
            get { return typeof(CTWizardLayoutEntryType); }
        }
    }
}
