using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.LorraVia.Model.MappingFile;
using IXRIRIO.View4.LorraVia.Resources;

using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model {
  /// <summary>
  /// One parameter of a data record: the Oracle value, the mapping entry that applies to it and the
  /// TV4 parameter it goes to. The export state follows from the three.
  /// </summary>
  public class RenvirexExportDataRecordItem : CNotifyPropertyChangedObject, INotifyStatusInfo {
    #region Properties

    public ParameterMappingEntryFlags MappingFlags => m_mappingEntry?.Flags ?? ParameterMappingEntryFlags.None;
    /// <summary>
    /// The value that goes to the TV4 parameter: the mapping file's own value, else the Oracle value.
    /// </summary>
    public string ExportValue => m_mappingEntry?.Value ?? OracleParameterValue;
    public RenvirexExportDataRecordItemStates ExportState {
      get => m_exportState;
      private set => setProperty(ref m_exportState, value, nameof(ExportState));
    }
    public string OracleParameterId { get; }
    public string OracleParameterValue { get; }
    public RenvirexExportDataRecordItemOrigin Origin { get; }
    public string TrovisViewParameterId => m_mappingEntry?.TrovisViewParameterId;
    public string TrovisViewParameterName => TrovisViewParameterTreeNode?.treeItemParameter?.name;
    public IBaseTreeNode TrovisViewParameterTreeNode { get; private set; }

    #endregion

    public RenvirexExportDataRecordItem(string a_oracleParameterId, string a_oracleParameterValue, ParameterMappingEntry a_mappingEntry) {
      OracleParameterId = a_oracleParameterId;
      OracleParameterValue = a_oracleParameterValue;
      m_mappingEntry = a_mappingEntry;

      Origin = (a_oracleParameterId != null ? RenvirexExportDataRecordItemOrigin.Database : 0) | (a_mappingEntry != null ? RenvirexExportDataRecordItemOrigin.MappingFile : 0);

      UpdateExportState();
    }

    #region Methods

    public IEnumerable<StatusInfo> GetStatusInfo() {
      StatusSeverity severity;
      if ((ExportState & RenvirexExportDataRecordItemStates.Error) != 0) {
        severity = StatusSeverity.Error;
      }
      else if ((ExportState & RenvirexExportDataRecordItemStates.Warning) != 0) {
        severity = StatusSeverity.Warning;
      }
      else if ((ExportState & RenvirexExportDataRecordItemStates.Message) != 0) {
        severity = StatusSeverity.Information;
      }
      else {
        yield break;
      }

      yield return new StatusInfo(m_statusText ?? LorraViaResources.Texts.getString(ExportState.ToString()), severity, m_statusGuid, this);
    }

    /// <summary>
    /// Finds the tree node of the TV4 parameter (by its numeric ID) in the loaded module and
    /// updates the export state.
    /// </summary>
    public void LinkTrovisViewParameter(IBaseDatabase a_database) {
      TrovisViewParameterTreeNode = null;
      if (int.TryParse(TrovisViewParameterId, out var parameterId) && a_database?.currentParameterTable != null &&
          a_database.currentParameterTable.parameters.TryGetValue(parameterId, out var parameter)) {
        TrovisViewParameterTreeNode = a_database.currentTreeTable.getParameterTreeNodes(parameter).FirstOrDefault();
      }

      UpdateExportState();
    }

    /// <summary>
    /// Sets a state found while exporting (a failed comparison, a value the TV4 parameter refused),
    /// with the text that tells of it.
    /// </summary>
    public void SetExportState(RenvirexExportDataRecordItemStates a_exportState, string a_statusText) {
      m_statusText = a_statusText;
      ExportState = a_exportState;
    }

    private void UpdateExportState() {
      m_statusText = null;

      var hasValue = !string.IsNullOrWhiteSpace(ExportValue);
      if (m_mappingEntry == null) {
        ExportState = RenvirexExportDataRecordItemStates.MissingMappingEntry;
      }
      else if (!hasValue && MappingFlags.HasFlag(ParameterMappingEntryFlags.Required)) {
        ExportState = RenvirexExportDataRecordItemStates.MissingRequiredOracleParameterValue;
      }
      else if (!hasValue && MappingFlags.HasFlag(ParameterMappingEntryFlags.Recommended)) {
        ExportState = RenvirexExportDataRecordItemStates.RecommendationFailed;
      }
      else if (!hasValue) {
        ExportState = RenvirexExportDataRecordItemStates.NotExportableDueToMissingOracleParamValue;
      }
      else if (MappingFlags.HasFlag(ParameterMappingEntryFlags.Compare) && !MappingFlags.HasFlag(ParameterMappingEntryFlags.Apply)) {
        ExportState = RenvirexExportDataRecordItemStates.NotExportableDueToComparison;
      }
      else if (TrovisViewParameterTreeNode == null && MappingFlags.HasFlag(ParameterMappingEntryFlags.Required)) {
        ExportState = RenvirexExportDataRecordItemStates.MissingRequiredTV4ParameterValue;
      }
      else if (TrovisViewParameterTreeNode == null) {
        ExportState = RenvirexExportDataRecordItemStates.NotExportableDueToMissingTV4Param;
      }
      else {
        ExportState = RenvirexExportDataRecordItemStates.ReadyForExport;
      }
    }

    #endregion

    #region Fields

    private RenvirexExportDataRecordItemStates m_exportState;
    private readonly ParameterMappingEntry m_mappingEntry;
    private readonly Guid m_statusGuid = Guid.NewGuid();
    private string m_statusText;

    #endregion
  }
}
