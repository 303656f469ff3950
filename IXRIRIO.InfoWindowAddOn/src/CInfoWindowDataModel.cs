using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.InfoWindowAddOn
{
    /// <summary>
    /// The layout of an info window: window tables (columns Type and Value) and the panels they
    /// place (columns ElementType and ElementValue), besides the _LANGUAGE table.
    /// </summary>
    public class CInfoWindowDataModel : CBaseLayoutEngineDataModel
    {
        protected override bool loadTable(CTurboDataTable a_table)
        {
            if (a_table.containsColumn("ElementType"))
            {
                layoutTables.Add(new CPanelTable(a_table, this));
                return true;
            }
            if (a_table.containsColumn("Type"))
            {
                layoutTables.Add(new CInfoWindowWindowTable(a_table, this));
                return true;
            }
            return false;
        }
    }
}
