/*
 * Wraps a non-null export data record for list display, with a double-click command that starts an
 * SAP export for the record's serial number.
 */
using System;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.ViewModels
{
    public class RenvirexExportDataRecordViewModel : CNotifyPropertyChangedObject
    {
        public RenvirexExportDataRecord DataRecord { get; }

        public System.Windows.Input.ICommand DoubleClickCommand { get; }

        public RenvirexExportDataRecordViewModel(RenvirexExportDataRecord a_dataRecord, IExportService a_exportService)
        {
            DataRecord = a_dataRecord ?? throw new ArgumentNullException("The data record may not be null!");

            DoubleClickCommand = new CRelayCommand(() =>
            {
                // Serial numbers that do not parse as Int32 are ignored: blank, non-numeric or
                // above 2147483647. The export call's task is not awaited.
                if (Int32.TryParse(DataRecord.SerialNumber, out int serialNumber))
                {
                    a_exportService.ExportDeviceDataFromSapAsync(serialNumber);
                }
            });
        }
    }
}
