using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.Activities;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IXRIRIO.View4.LorraVia.Services {
  /// <summary>
  /// Runs an export as one group of activities: load the record, load its module, validate,
  /// reset the data set to the delivery state, apply the mapped values, write the device, save
  /// the export file. A failed or cancelled step cancels the ones after it.
  /// </summary>
  public class ExportService : IExportService {
    #region Fields

    private readonly CActivityGroup<IExportActivity> m_exportActivityGroup = new CActivityGroup<IExportActivity>(nameof(ExportService));
    private readonly LoadDataRecordActivity m_loadDataRecordActivity;
    private readonly ITrovisViewModuleService m_trovisViewModuleService;

    #endregion

    public ExportService(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService, IDeviceCommunicationService a_deviceCommunicationService, IDialogService a_dialogService) {
      m_trovisViewModuleService = a_trovisViewModuleService;
      m_loadDataRecordActivity = new LoadDataRecordActivity(a_dataManagerService, a_trovisViewModuleService);

      m_exportActivityGroup.addActivity(m_loadDataRecordActivity);
      m_exportActivityGroup.addActivity(new LoadModuleActivity(a_dataManagerService, a_trovisViewModuleService));
      m_exportActivityGroup.addActivity(new ValidateDataActivity(a_dataManagerService, a_trovisViewModuleService));
      m_exportActivityGroup.addActivity(new ResetDeviceToDeliveryStateActivity(a_dataManagerService, a_trovisViewModuleService));
      m_exportActivityGroup.addActivity(new ApplyDataActivity(a_dataManagerService, a_trovisViewModuleService));
      m_exportActivityGroup.addActivity(new WriteDeviceActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunicationService));
      m_exportActivityGroup.addActivity(new SaveDataSetActivity(a_dataManagerService, a_trovisViewModuleService, a_dialogService));
    }

    #region Properties

    public IEnumerable<IActivity> ExportActivities => m_exportActivityGroup.activities.Cast<IActivity>();

    public bool IsExportActive { get; private set; }

    #endregion
    #region Methods

    /// <summary>
    /// Does nothing while another export runs. During an export that the add-on started itself in
    /// the module it loaded, the application's message boxes answer themselves.
    /// </summary>
    public Task ExportDeviceDataFromSapAsync(int a_serialNumber) {
      if (IsExportActive) {
        return Task.FromResult(false);
      }

      IsExportActive = true;
      return Task.Run(() => {
        try {
          if (m_trovisViewModuleService.IsModuleChangeActive) {
            m_trovisViewModuleService.ActivateAutomatedMessageBoxProvider();
          }
          m_exportActivityGroup.reset();
          m_loadDataRecordActivity.SerialNumber = a_serialNumber;
          m_exportActivityGroup.execute();
        }
        finally {
          m_trovisViewModuleService.DeactivateAutomatedMessageBoxProvider();
          IsExportActive = false;
        }
      });
    }

    #endregion
  }
}
