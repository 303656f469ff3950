using System;
using System.Collections;
using IXRIRIO.View4.LorraVia.Model;

namespace IXRIRIO.View4.LorraVia.ViewModels
{
    /// <summary>
    /// Sort order of the record's items in the list: errors, warnings and messages first, then the
    /// items that are exported, then the rest; within each by Oracle parameter ID.
    /// </summary>
    public class RenvirexExportDataRecordItemsComparer : IComparer
    {
        public int Compare(object a_x, object a_y)
        {
            var x = (RenvirexExportDataRecordItem)a_x;
            var y = (RenvirexExportDataRecordItem)a_y;

            var result = GetRank(x).CompareTo(GetRank(y));
            return result != 0 ? result : string.Compare(x.OracleParameterId, y.OracleParameterId, StringComparison.Ordinal);
        }

        private static int GetRank(RenvirexExportDataRecordItem a_item)
        {
            if ((a_item.ExportState & RenvirexExportDataRecordItemStates.Error) != 0) return 0;
            if ((a_item.ExportState & RenvirexExportDataRecordItemStates.Warning) != 0) return 1;
            if ((a_item.ExportState & RenvirexExportDataRecordItemStates.Message) != 0) return 2;
            if ((a_item.ExportState & RenvirexExportDataRecordItemStates.ReadyForExport) != 0) return 3;
            return 4;
        }
    }
}
