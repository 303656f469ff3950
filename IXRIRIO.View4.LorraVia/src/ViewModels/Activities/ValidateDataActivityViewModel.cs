using System;
using IXRIRIO.View4.LorraVia.Model.Activities;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{
    /// <summary>
    /// Shows the errors, warnings and messages of the loaded data record's items, refreshed
    /// whenever the record is loaded or its status changes.
    /// </summary>
    public class ValidateDataActivityViewModel : ExportActivityViewModel
    {
        public ValidateDataActivityViewModel(ValidateDataActivity a_validateDataActivity)
            : base(a_validateDataActivity)
        { }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            ExportActivity.DataManagerService.DataRecordLoaded += (sender, e) =>
            {
                ExportActivity.DataManagerService.DataRecord.StatusInfoInvalidated += (a_sender, a_e) => UpdateStatusInfoObjects();
                UpdateStatusInfoObjects();
            };
        }



        private void UpdateStatusInfoObjects()
        {
            ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(new Action(() =>
            {
                StatusInfoObjects.Clear();

                foreach (var statusInfo in ExportActivity.DataManagerService.DataRecord.GetStatusInfo())
                {
                    StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(statusInfo, ExportActivity.TrovisViewModuleService));
                }
            }));
        }
    }
}
