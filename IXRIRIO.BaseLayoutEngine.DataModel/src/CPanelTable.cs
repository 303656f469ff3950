/*
 * Defines the layout table for a panel. It stores its entries in columns named ElementType and
 * ElementValue and limits them to a fixed set of entry types. It adds its columns to the target
 * table before handing serialization to the base class.
 */
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.BaseLayoutEngine.DataModel{
    public class CPanelTable:CLayoutTable {
        

        /// <summary>
        /// Creates a new table under the given name. Both constructors pass the same two column
        /// names to the base, and saveToTable adds columns with those names.
        /// </summary>
        public CPanelTable(string a_strTableName, CBaseLayoutEngineDataModel a_dataModel) : base(a_strTableName, "ElementType", "ElementValue", a_dataModel) {
        }

        /// <summary>
        /// Wraps an existing data table instead of creating one by name.
        /// </summary>
        public CPanelTable(CTurboDataTable a_table, CBaseLayoutEngineDataModel a_dataModel) : base(a_table, "ElementType", "ElementValue", a_dataModel) {
        }

        /// <summary>
        /// Allowed types on a panel are text, image, shape and container elements
        /// </summary>
        /// <returns>Possible types of the entries that may be placed in this list</returns>
        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes() {
            // Returns one shared static array, so every panel table reports the same 15 types.
            return ALLOWED_PAGE_ENTRY_TYPES;
        }
        /// <summary>
        /// Adds the ID, ElementType and ElementValue columns to the target table before the base
        /// class writes into it.
        /// </summary>
        public override void saveToTable(CTurboDataTable a_table) {
            a_table.addColumn("ID");
            a_table.addColumn("ElementType");
            a_table.addColumn("ElementValue");
            base.saveToTable(a_table);
        }
       

        private static readonly CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES = new CLayoutEntryType[] {
            CLayoutEntryType.Text, CLayoutEntryType.MarkdownText,CLayoutEntryType.Image, CLayoutEntryType.Border,
            CLayoutEntryType.ScrollViewer, CLayoutEntryType.StackPanel, CLayoutEntryType.DockPanel,
            CLayoutEntryType.WrapPanel, CLayoutEntryType.OverlapPanel, CLayoutEntryType.TablePanel,
            CLayoutEntryType.Rectangle, CLayoutEntryType.Ellipse, CLayoutEntryType.Needle, CLayoutEntryType.Line,
            CLayoutEntryType.Viewbox
        };

    }
}
