using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// The page that resets the layout of the main window.
    /// </summary>
    public class CResetLayoutPageTable : CPageTable
    {
        private static readonly CLayoutEntryType[] ENTRY_TYPES = new CLayoutEntryType[0];

        public CResetLayoutPageTable(string a_strTableName, CTWizardDataModel a_dataModel) : base(a_strTableName, a_dataModel)
        {
        }

        public CResetLayoutPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, a_dataModel)
        {
        }

        protected override IList<CLayoutEntryType> pageEntryTypes
        {
            get { return ENTRY_TYPES; }
        }
    }
}
