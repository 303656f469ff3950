/*
 * Keeps an export activity's status list in step with the activity's error message. After base
 * initialization it subscribes to the data manager's record-loaded event and to the activity's
 * Executed event, and each of these events rebuilds the list on the dispatcher thread.
 */
using System;
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.Activities;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{
    public class DefaultExportActivityViewModel : ExportActivityViewModel
    {
        public DefaultExportActivityViewModel(IExportActivity a_exportActivity)
            : base(a_exportActivity)
        { }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Call error message update method on every new data record load
            ExportActivity.DataManagerService.DataRecordLoaded += (sender, e) =>
            {
                // Every loaded record triggers a rebuild, so an error left over from an earlier
                // record is dropped once the activity's message is empty.
                UpdateStatusInfoObjects();
            };

            // Call error message update method on activity executed
            ExportActivity.Executed += (sender, e) =>
            {
                UpdateStatusInfoObjects();
            };
        }



        private void UpdateStatusInfoObjects()
        {
            // The rebuild runs through the dispatcher because StatusInfoObjects is a UI-bound
            // collection and these events need not arrive on the UI thread.
            ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(new Action(() =>
            {
                // Clear all previously set error messages
                StatusInfoObjects.Clear();

                // The list is cleared before this check, so a cancelled activity shows no entries,
                // even if an error message is still set.
                if (ExportActivity.isCancelled)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(ExportActivity.errorMessage))
                {
                    // At most one entry is added per rebuild. Its source is this view model, and
                    // it gets a fresh Guid each time.
                    var statusInfoObject = new StatusInfo(ExportActivity.errorMessage, StatusSeverity.Error, Guid.NewGuid(), this);
                    StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(statusInfoObject, ExportActivity.TrovisViewModuleService));
                }
            }));
        }
    }
}
