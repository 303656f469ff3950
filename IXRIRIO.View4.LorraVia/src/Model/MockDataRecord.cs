using IXRIRIO.View4.LorraVia.Model.MappingFile;

using System.Collections.Generic;

namespace IXRIRIO.View4.LorraVia.Model {
  /// <summary>
  /// A data record of the mock data manager, with a description of the case it shows.
  /// </summary>
  public class MockDataRecord : RenvirexExportDataRecord {
    public string Description { get; }

    public MockDataRecord(string a_description, string a_serialNumber, string a_orderNumber, string a_customerOrderPosition, string a_deviceType, string a_firmwareVersion,
      IEnumerable<KeyValuePair<string, string>> a_oracleParameterValues, RenvirexExportMappingFile a_exportMappingFile)
      : base(a_serialNumber, a_orderNumber, a_customerOrderPosition, a_deviceType, a_firmwareVersion, a_oracleParameterValues, a_exportMappingFile) {
      Description = a_description;
    }
  }
}
