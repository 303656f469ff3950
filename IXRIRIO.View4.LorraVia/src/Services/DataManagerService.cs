using IXRIRIO.View4.LorraVia.Model;

using System;

namespace IXRIRIO.View4.LorraVia.Services {
  /// <summary>
  /// Holds the data manager in use (Oracle, or a mock in the developer window) and the record it
  /// loaded last.
  /// </summary>
  public class DataManagerService : IDataManagerService {
    #region Properties

    public IDataManager DataManager { get; set; }
    public IRenvirexExportDataRecord DataRecord { get; private set; }
    public bool IsDatabaseConnectionAvailable => DataManager?.IsConnected ?? false;

    #endregion
    #region Events

    public event EventHandler DataRecordLoaded;

    #endregion
    #region Methods

    public void CloseDatabaseConnection() {
      if (IsDatabaseConnectionAvailable) {
        DataManager.Disconnect();
      }
    }

    public void Dispose() {
      CloseDatabaseConnection();
      DataRecord?.Dispose();
    }

    /// <summary>
    /// Null when the data manager holds no record for the serial number; DataRecordLoaded is raised
    /// only for a record found.
    /// </summary>
    public IRenvirexExportDataRecord GetDataRecord(int a_serialNumber) {
      var dataRecord = DataManager.GetDataRecordBySerialNumber(a_serialNumber);
      if (dataRecord != null) {
        DataRecord = dataRecord;
        DataRecordLoaded?.Invoke(this, EventArgs.Empty);
      }

      return dataRecord;
    }

    public void OpenDatabaseConnection() {
      if (!IsDatabaseConnectionAvailable) {
        DataManager.Connect();
      }
    }

    #endregion
  }
}
