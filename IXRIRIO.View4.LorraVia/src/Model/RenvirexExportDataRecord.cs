using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.LorraVia.Model.MappingFile;

using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model {
  /// <summary>
  /// The order data of one device as the data manager read it, joined with the mapping file of its
  /// device type: one item for every Oracle parameter and for every mapping entry that no Oracle
  /// parameter matches.
  /// </summary>
  public class RenvirexExportDataRecord : IRenvirexExportDataRecord {
    #region Properties

    public string CustomerOrderPosition { get; }
    public string DeviceType { get; }
    public IEnumerable<RenvirexExportDataRecordItem> ExportItems => SourceItems.Where(a_item => (a_item.ExportState & RenvirexExportDataRecordItemStates.ReadyForExport) != 0);
    public RenvirexExportMappingFile ExportMappingFile { get; }
    public string FirmwareVersion { get; }
    public bool HasError => HasState(RenvirexExportDataRecordItemStates.Error);
    public bool HasMessage => HasState(RenvirexExportDataRecordItemStates.Message);
    public bool HasWarning => HasState(RenvirexExportDataRecordItemStates.Warning);
    public string MountingFileNameWithoutExtension => ExportMappingFile?.MountingFileNameWithoutExtension;
    public string OrderNumber { get; }
    public string SerialNumber { get; }
    public IEnumerable<RenvirexExportDataRecordItem> SourceItems { get; }
    public string TrovisViewModuleKey => ExportMappingFile?.TrovisViewModuleKey;
    public int TrovisViewModuleVersion => ExportMappingFile?.TrovisViewModuleVersion ?? 0;

    #endregion

    #region Events

    public event EventHandler StatusInfoInvalidated;

    #endregion

    /// <param name="a_oracleParameterValues">Oracle parameter IDs and their values.</param>
    /// <param name="a_exportMappingFile">Null when the device type has no mapping file: then every
    /// item lacks its mapping entry.</param>
    public RenvirexExportDataRecord(string a_serialNumber, string a_orderNumber, string a_customerOrderPosition, string a_deviceType, string a_firmwareVersion,
      IEnumerable<KeyValuePair<string, string>> a_oracleParameterValues, RenvirexExportMappingFile a_exportMappingFile) {
      SerialNumber = a_serialNumber;
      OrderNumber = a_orderNumber;
      CustomerOrderPosition = a_customerOrderPosition;
      DeviceType = a_deviceType;
      FirmwareVersion = a_firmwareVersion;
      ExportMappingFile = a_exportMappingFile;

      var items = a_oracleParameterValues.Select(a_value => new RenvirexExportDataRecordItem(a_value.Key, a_value.Value, a_exportMappingFile?.GetEntry(a_value.Key))).ToList();
      if (a_exportMappingFile != null) {
        items.AddRange(a_exportMappingFile.Entries.Where(a_entry => !items.Any(a_item => a_item.OracleParameterId == a_entry.OracleParameterId))
          .Select(a_entry => new RenvirexExportDataRecordItem(null, null, a_entry)));
      }

      SourceItems = items;
    }

    #region Methods

    public void Dispose() {
      StatusInfoInvalidated = null;
    }

    public IEnumerable<StatusInfo> GetStatusInfo() => SourceItems.SelectMany(a_item => a_item.GetStatusInfo());

    public void InvalidateStatusInfo() => StatusInfoInvalidated?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Joins every item to its parameter in the loaded TV4 module.
    /// </summary>
    public void LinkTrovisViewParameters(IBaseDatabase a_database) {
      foreach (var item in SourceItems) {
        item.LinkTrovisViewParameter(a_database);
      }

      InvalidateStatusInfo();
    }

    private bool HasState(RenvirexExportDataRecordItemStates a_category) => SourceItems.Any(a_item => (a_item.ExportState & a_category) != 0);

    #endregion
  }
}
