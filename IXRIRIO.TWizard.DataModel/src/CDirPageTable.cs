using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// The page that opens a directory of the tree (DirTreeID: a link to the tree node; AutoChangeDir: open it on entering).
    /// </summary>
    public class CDirPageTable : CPageTable
    {
        private static readonly CLayoutEntryType[] ENTRY_TYPES = new CLayoutEntryType[] {
            CTWizardLayoutEntryType.DirTreeID, CTWizardLayoutEntryType.AutoChangeDir
        };

        public CDirPageTable(string a_strTableName, CTWizardDataModel a_dataModel) : base(a_strTableName, a_dataModel)
        {
        }

        public CDirPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, a_dataModel)
        {
        }

        protected override IList<CLayoutEntryType> pageEntryTypes
        {
            get { return ENTRY_TYPES; }
        }
    }
}
