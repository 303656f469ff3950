using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// A page laid out by its entries as a panel is, with choices, wait animations and media players.
    /// </summary>
    public class CUserPageTable : CPageTable
    {
        private static readonly CLayoutEntryType[] ENTRY_TYPES = new CLayoutEntryType[] {
            CLayoutEntryType.Text, CLayoutEntryType.MarkdownText, CLayoutEntryType.Image, CLayoutEntryType.Border,
            CLayoutEntryType.ScrollViewer, CLayoutEntryType.StackPanel, CLayoutEntryType.DockPanel,
            CLayoutEntryType.WrapPanel, CLayoutEntryType.OverlapPanel, CLayoutEntryType.TablePanel,
            CLayoutEntryType.Rectangle, CLayoutEntryType.Ellipse, CLayoutEntryType.Needle, CLayoutEntryType.Line,
            CLayoutEntryType.Viewbox,
            CTWizardLayoutEntryType.Choice, CTWizardLayoutEntryType.WaitAnimation, CTWizardLayoutEntryType.MediaPlayer
        };

        public CUserPageTable(string a_strTableName, CTWizardDataModel a_dataModel) : base(a_strTableName, a_dataModel)
        {
        }

        public CUserPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, a_dataModel)
        {
        }

        protected override IList<CLayoutEntryType> pageEntryTypes
        {
            get { return ENTRY_TYPES; }
        }
    }
}
