using IXRIRIO.View4.LorraVia.Model.MappingFile;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net;

namespace IXRIRIO.View4.LorraVia.Model {
  /// <summary>
  /// Reads the order data from the Oracle table named in the credentials (one row per device
  /// parameter) through the Oracle ADO.NET provider registered on the machine.
  /// </summary>
  public class OracleDataManager : IDataManager {
    private const string PROVIDER_INVARIANT_NAME = "Oracle.ManagedDataAccess.Client";
    private const string COLUMNS = "SERIAL_NO, ORDER_NO, CUSTOMER_ORDER_POS, DEVICE_TYPE, FIRMWARE_VERSION, PARAMETER_ID, PARAMETER_VALUE";

    private DbConnection m_connection;
    private readonly OracleDataManagerCredentials m_credentials;

    public bool IsConnected => m_connection?.State == ConnectionState.Open;

    public OracleDataManager(OracleDataManagerCredentials a_credentials) {
      m_credentials = a_credentials ?? throw new ArgumentNullException("The credentials may not be null!");
    }

    public OracleDataManager(IPAddress a_address, int a_port, string a_serviceName, string a_userId, string a_password, string a_tableName)
      : this(new OracleDataManagerCredentials { Host = a_address.ToString(), Port = a_port, ServiceName = a_serviceName, UserId = a_userId, Password = a_password, TableName = a_tableName }) {
    }

    public void Connect() {
      Disconnect();

      // Throws when no Oracle provider is registered on this machine.
      m_connection = DbProviderFactories.GetFactory(PROVIDER_INVARIANT_NAME).CreateConnection();
      m_connection.ConnectionString = $"Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={m_credentials.Host})(PORT={m_credentials.Port}))(CONNECT_DATA=(SERVICE_NAME={m_credentials.ServiceName})));User Id={m_credentials.UserId};Password={m_credentials.Password};";
      m_connection.Open();
    }

    public void Disconnect() {
      m_connection?.Dispose();
      m_connection = null;
    }

    public IRenvirexExportDataRecord GetDataRecordByOrderNumber(int a_orderNumber) => Query("ORDER_NO", a_orderNumber).FirstOrDefault();

    public IRenvirexExportDataRecord GetDataRecordBySerialNumber(int a_serialNumber) => Query("SERIAL_NO", a_serialNumber).FirstOrDefault();

    /// <summary>
    /// Every data record of the table.
    /// </summary>
    public IEnumerable<RenvirexExportDataRecord> GetDataRecords() => Query(null, 0);

    private IEnumerable<RenvirexExportDataRecord> Query(string a_keyColumn, int a_key) {
      if (!IsConnected) {
        throw new InvalidOperationException("The Oracle database is not connected!");
      }

      var rows = new List<string[]>();
      using (var command = m_connection.CreateCommand()) {
        command.CommandText = $"SELECT {COLUMNS} FROM {m_credentials.TableName}";
        if (a_keyColumn != null) {
          command.CommandText += $" WHERE {a_keyColumn} = :keyValue";
          var parameter = command.CreateParameter();
          parameter.ParameterName = "keyValue";
          parameter.Value = a_key;
          command.Parameters.Add(parameter);
        }

        using (var reader = command.ExecuteReader()) {
          while (reader.Read()) {
            rows.Add(Enumerable.Range(0, 7).Select(a_column => reader.IsDBNull(a_column) ? null : Convert.ToString(reader.GetValue(a_column))).ToArray());
          }
        }
      }

      return rows.GroupBy(a_row => a_row[0]).Select(a_group => {
        var first = a_group.First();
        return new RenvirexExportDataRecord(first[0], first[1], first[2], first[3], first[4],
          a_group.Where(a_row => a_row[5] != null).Select(a_row => new KeyValuePair<string, string>(a_row[5], a_row[6])),
          RenvirexExportMappingFile.Load(first[3]));
      }).ToList();
    }
  }
}
