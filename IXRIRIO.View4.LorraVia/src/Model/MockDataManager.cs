using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.LorraVia.Model.MappingFile;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace IXRIRIO.View4.LorraVia.Model {
  /// <summary>
  /// Data manager without a database: its records come from the TurboDataSet file
  /// LorraVia\MockDataRecords.xml next to the add-on (table "DataRecords", one row per parameter,
  /// the columns of the Oracle table plus a description). SimulateDisruptedConnection makes every
  /// connect fail as a broken connection would.
  /// </summary>
  public class MockDataManager : IDataManager {
    public IDictionary<int, RenvirexExportDataRecord> DataRecordsBySerialNumber { get; } = new Dictionary<int, RenvirexExportDataRecord>();

    public bool IsConnected { get; private set; }

    public bool SimulateDisruptedConnection { get; set; }

    public MockDataManager() {
      var filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), nameof(LorraVia), "MockDataRecords.xml");
      if (!File.Exists(filePath)) {
        return;
      }

      var dataSet = new CTurboDataSet();
      dataSet.readXml(filePath);
      foreach (var group in dataSet.getTable("DataRecords").rows.GroupBy(a_row => a_row["SERIAL_NO"])) {
        var first = group.First();
        DataRecordsBySerialNumber[int.Parse(group.Key)] = new MockDataRecord(first["Description"], group.Key, first["ORDER_NO"], first["CUSTOMER_ORDER_POS"], first["DEVICE_TYPE"], first["FIRMWARE_VERSION"],
          group.Where(a_row => !string.IsNullOrEmpty(a_row["PARAMETER_ID"])).Select(a_row => new KeyValuePair<string, string>(a_row["PARAMETER_ID"], a_row["PARAMETER_VALUE"])),
          RenvirexExportMappingFile.Load(first["DEVICE_TYPE"]));
      }
    }

    public void Connect() {
      if (SimulateDisruptedConnection) {
        throw new InvalidOperationException("The connection to the database is disrupted!");
      }

      IsConnected = true;
    }

    public void Disconnect() => IsConnected = false;

    public IRenvirexExportDataRecord GetDataRecordByOrderNumber(int a_orderNumber) {
      CheckConnected();
      return DataRecordsBySerialNumber.Values.FirstOrDefault(a_dataRecord => a_dataRecord.OrderNumber == a_orderNumber.ToString());
    }

    public IRenvirexExportDataRecord GetDataRecordBySerialNumber(int a_serialNumber) {
      CheckConnected();
      return DataRecordsBySerialNumber.TryGetValue(a_serialNumber, out var dataRecord) ? dataRecord : null;
    }

    private void CheckConnected() {
      if (!IsConnected) {
        throw new InvalidOperationException("The database is not connected!");
      }
    }
  }
}
