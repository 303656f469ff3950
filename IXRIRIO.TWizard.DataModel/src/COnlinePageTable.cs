using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// The page that switches the online mode (Online: the mode to reach; AutoOnlineModeChange: switch on entering).
    /// </summary>
    public class COnlinePageTable : CPageTable
    {
        private static readonly CLayoutEntryType[] ENTRY_TYPES = new CLayoutEntryType[] {
            CTWizardLayoutEntryType.Online, CTWizardLayoutEntryType.AutoOnlineModeChange
        };

        public COnlinePageTable(string a_strTableName, CTWizardDataModel a_dataModel) : base(a_strTableName, a_dataModel)
        {
        }

        public COnlinePageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, a_dataModel)
        {
        }

        protected override IList<CLayoutEntryType> pageEntryTypes
        {
            get { return ENTRY_TYPES; }
        }
    }
}
