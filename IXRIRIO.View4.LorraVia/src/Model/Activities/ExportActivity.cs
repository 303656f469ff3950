using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities {
  /// <summary>
  /// Base of the steps of an export; each works on the data record that the data manager service
  /// loaded last. The name is the key of its text in the language file.
  /// </summary>
  public abstract class ExportActivity : CActivity, IExportActivity {
    protected ExportActivity(string a_name, IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService) : base(a_name) {
      DataManagerService = a_dataManagerService;
      TrovisViewModuleService = a_trovisViewModuleService;
    }

    public IDataManagerService DataManagerService { get; }

    /// <summary>
    /// Setting it cancels the activity.
    /// </summary>
    public bool IsCancelledByUserInteraction {
      get => m_isCancelledByUserInteraction;
      set {
        setProperty(ref m_isCancelledByUserInteraction, value);
        if (value) {
          isCancelled = true;
        }
      }
    }

    public ITrovisViewModuleService TrovisViewModuleService { get; }

    protected IRenvirexExportDataRecord DataRecord => DataManagerService.DataRecord;

    public override void reset() {
      IsCancelledByUserInteraction = false;
      base.reset();
    }

    private bool m_isCancelledByUserInteraction;
  }
}
