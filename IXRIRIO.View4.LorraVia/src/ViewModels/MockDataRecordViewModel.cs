/*
 * Adds the mock record's Description to the base record view model by casting the base DataRecord
 * back to MockDataRecord.
 */
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.ViewModels
{
    public class MockDataRecordViewModel : RenvirexExportDataRecordViewModel
    {
        public string Description => ((MockDataRecord)DataRecord).Description;



        public MockDataRecordViewModel(MockDataRecord a_mockDataRecord, IExportService a_exportService)
            : base(a_mockDataRecord, a_exportService)
        { }
    }
}
