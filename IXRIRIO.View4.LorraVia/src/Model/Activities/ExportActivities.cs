using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Model.MappingFile;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace IXRIRIO.View4.LorraVia.Model.Activities {
  /// <summary>
  /// Loads the data record of a serial number from the database.
  /// </summary>
  public class LoadDataRecordActivity : ExportActivity {
    public LoadDataRecordActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
      : base(nameof(LoadDataRecordActivity), a_dataManagerService, a_trovisViewModuleService) { }

    public int SerialNumber { get; set; }

    protected override void doWork() {
      DataManagerService.OpenDatabaseConnection();
      try {
        if (DataManagerService.GetDataRecord(SerialNumber) == null) {
          throw new InvalidOperationException(LorraViaResources.Texts.getString("DataRecordNotFound").Replace("$SERIAL_NUMBER$", SerialNumber.ToString()));
        }
      }
      finally {
        DataManagerService.CloseDatabaseConnection();
      }
    }
  }

  /// <summary>
  /// Makes sure that the module and version of the record's mapping file are loaded. Another
  /// module is loaded with the LorraVia arguments, and the export goes on there; this one ends
  /// cancelled. The record is then joined to the parameters of the module.
  /// </summary>
  public class LoadModuleActivity : ExportActivity {
    public LoadModuleActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
      : base(nameof(LoadModuleActivity), a_dataManagerService, a_trovisViewModuleService) { }

    protected override void doWork() {
      var dataRecord = DataRecord;
      if (dataRecord.ExportMappingFile == null) {
        throw new InvalidOperationException(LorraViaResources.Texts.getString("MissingMappingFile").Replace("$DEVICE_TYPE$", dataRecord.DeviceType));
      }

      if (!TrovisViewModuleService.IsCorrectModuleActive(dataRecord.TrovisViewModuleKey, dataRecord.TrovisViewModuleVersion)) {
        // A module loaded for this export that still does not fit would be loaded again and again.
        if (TrovisViewModuleService.IsModuleChangeActive) {
          throw new InvalidOperationException(LorraViaResources.Texts.getString("ModuleChangeFailed"));
        }

        var commandLineArguments = new LorraViaCommandLineArguments(dataRecord.SerialNumber, true);
        TrovisViewModuleService.InvokeInDispatcherThread(() => TrovisViewModuleService.LoadModule(dataRecord.TrovisViewModuleKey, dataRecord.TrovisViewModuleVersion, commandLineArguments.ToString()));

        if (!TrovisViewModuleService.IsCorrectModuleActive(dataRecord.TrovisViewModuleKey, dataRecord.TrovisViewModuleVersion)) {
          isCancelled = true;
          return;
        }
      }

      ((RenvirexExportDataRecord)dataRecord).LinkTrovisViewParameters(TrovisViewModuleService.Database);
    }
  }

  /// <summary>
  /// Fails when an item of the record has an error.
  /// </summary>
  public class ValidateDataActivity : ExportActivity {
    public ValidateDataActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
      : base(nameof(ValidateDataActivity), a_dataManagerService, a_trovisViewModuleService) { }

    protected override void doWork() {
      DataRecord.InvalidateStatusInfo();
      if (DataRecord.HasError) {
        throw new InvalidOperationException(LorraViaResources.Texts.getString("DataRecordHasErrors"));
      }
    }
  }

  /// <summary>
  /// Sets the data set to its defaults, the state in which the device is delivered.
  /// </summary>
  public class ResetDeviceToDeliveryStateActivity : ExportActivity {
    public ResetDeviceToDeliveryStateActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
      : base(nameof(ResetDeviceToDeliveryStateActivity), a_dataManagerService, a_trovisViewModuleService) { }

    protected override void doWork() => TrovisViewModuleService.InvokeInDispatcherThread(TrovisViewModuleService.LoadDefaultDataSet);
  }

  /// <summary>
  /// Gives every TV4 parameter that an Apply entry maps its export value; a value the parameter
  /// refuses marks the item and fails the activity.
  /// </summary>
  public class ApplyDataActivity : ExportActivity {
    public ApplyDataActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
      : base(nameof(ApplyDataActivity), a_dataManagerService, a_trovisViewModuleService) { }

    protected override void doWork() {
      var failed = false;
      TrovisViewModuleService.InvokeInDispatcherThread(() => {
        foreach (var item in DataRecord.ExportItems.Where(a_item => a_item.MappingFlags.HasFlag(ParameterMappingEntryFlags.Apply) && a_item.TrovisViewParameterTreeNode != null).ToList()) {
          var parameter = item.TrovisViewParameterTreeNode.treeItemParameter;
          try {
            parameter.Value = item.ExportValue;
            if (parameter.invalidFlag) {
              item.SetExportState(RenvirexExportDataRecordItemStates.TrovisViewParameterError, null);
              failed = true;
            }
          }
          catch (Exception e) {
            item.SetExportState(RenvirexExportDataRecordItemStates.TrovisViewParameterError, e.Message);
            failed = true;
          }
        }
      });

      DataRecord.InvalidateStatusInfo();
      if (failed) {
        throw new InvalidOperationException(LorraViaResources.Texts.getString("ApplyDataFailed"));
      }
    }
  }

  /// <summary>
  /// Connects to the device, compares the Compare entries with the device's values, writes the
  /// data set and disconnects.
  /// </summary>
  public class WriteDeviceActivity : ExportActivity {
    private readonly IDeviceCommunicationService m_deviceCommunicationService;

    public WriteDeviceActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService, IDeviceCommunicationService a_deviceCommunicationService)
      : base(nameof(WriteDeviceActivity), a_dataManagerService, a_trovisViewModuleService) {
      m_deviceCommunicationService = a_deviceCommunicationService;
    }

    protected override void doWork() {
      Wait(m_deviceCommunicationService.BeginConnectToDevice);
      try {
        foreach (var item in DataRecord.SourceItems.Where(a_item => a_item.MappingFlags.HasFlag(ParameterMappingEntryFlags.Compare) && a_item.ExportValue != null && a_item.TrovisViewParameterTreeNode != null).ToList()) {
          string deviceValue = null;
          Wait(a_callback => m_deviceCommunicationService.BeginRead(item.TrovisViewParameterId, (a_success, a_message, a_value) => {
            deviceValue = a_value;
            a_callback(a_success, a_message);
          }));

          if (deviceValue != item.ExportValue) {
            item.SetExportState(RenvirexExportDataRecordItemStates.ComparisonFailed, $"{LorraViaResources.Texts.getString(nameof(RenvirexExportDataRecordItemStates.ComparisonFailed))} ({deviceValue})");
          }
        }
        DataRecord.InvalidateStatusInfo();

        IList<IBaseTreeNode> treeNodes = TrovisViewModuleService.Database.currentTreeTable.nodeDictionary.Values.Where(a_treeNode => a_treeNode.treeItemType == TTreeItemTypes.Parameter).ToList();
        Wait(a_callback => m_deviceCommunicationService.BeginWriteTreeNodes(treeNodes, a_callback));
      }
      finally {
        Wait(m_deviceCommunicationService.BeginDisconnectFromDevice, false);
      }
    }

    /// <summary>
    /// Starts a device call and waits for its callback; a failure throws with its message.
    /// </summary>
    private static void Wait(Action<Action<bool, string>> a_beginCall, bool a_throwOnFailure = true) {
      using (var done = new ManualResetEventSlim()) {
        var success = false;
        string message = null;
        a_beginCall((a_success, a_message) => {
          success = a_success;
          message = a_message;
          done.Set();
        });
        done.Wait();

        if (!success && a_throwOnFailure) {
          throw new InvalidOperationException(message);
        }
      }
    }
  }

  /// <summary>
  /// Saves the data set under the path the user chooses (starting in the directory chosen last);
  /// the file gets the family's extension. Cancelling the dialog cancels the export. An export
  /// that the add-on started itself in the module it loaded asks nobody: the file goes to the
  /// local files under the name of the record's mounting file.
  /// </summary>
  public class SaveDataSetActivity : ExportActivity {
    private readonly IDialogService m_dialogService;
    private string m_lastDirectoryPath;

    public SaveDataSetActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService, IDialogService a_dialogService)
      : base(nameof(SaveDataSetActivity), a_dataManagerService, a_trovisViewModuleService) {
      m_dialogService = a_dialogService;
    }

    protected override void doWork() {
      string filePath = null;
      if (TrovisViewModuleService.IsModuleChangeActive) {
        filePath = Path.Combine(TrovisViewModuleService.LocalFilesPath, DataRecord.MountingFileNameWithoutExtension);
      }
      else {
        TrovisViewModuleService.InvokeInDispatcherThread(() => filePath = m_dialogService.GetFilePathViaSaveFileDialog(m_lastDirectoryPath ?? TrovisViewModuleService.LocalFilesPath));
        if (string.IsNullOrEmpty(filePath)) {
          IsCancelledByUserInteraction = true;
          return;
        }

        m_lastDirectoryPath = Path.GetDirectoryName(filePath);
      }

      TrovisViewModuleService.InvokeInDispatcherThread(() => {
        // The data set is saved under the current file name, which becomes the chosen one.
        ((IApplicationRemoteControl)TrovisViewModuleService.Database.getAdditionalValue("ApplicationRemoteControl")).fileName = filePath;
        TrovisViewModuleService.SaveDataSet(Path.GetDirectoryName(filePath));
      });
    }
  }
}
