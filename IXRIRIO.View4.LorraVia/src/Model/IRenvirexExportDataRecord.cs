/*
 * Describes one export data record: device identity, firmware, order and serial numbers, its
 * mapping file, source and export items, and summary Has flags. It also declares two flag enums,
 * for where an item came from and for its export state. InvalidateStatusInfo and the
 * StatusInfoInvalidated event give callers a way to mark status information as stale.
 */
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.MappingFile;

using System;
using System.Collections.Generic;

namespace IXRIRIO.View4.LorraVia.Model {
  /// <summary>
  /// MappingFile is 1 and Database is 2, so Both is 3.
  /// </summary>
  [Flags]
  public enum RenvirexExportDataRecordItemOrigin {
    MappingFile = 1,
    Database    = 2,
    Both        = MappingFile|Database,
  }
  [Flags]
  public enum RenvirexExportDataRecordItemStates {
    /// <summary>
    /// Zero, so HasFlag(Unknown) is true for every value.
    /// </summary>
    Unknown                                 = 0,
    ReadyForExport                          = 1,
    /// <summary>
    /// 1 | 2 = 3, so a manipulated item still tests true for ReadyForExport.
    /// </summary>
    Manipulated                             = ReadyForExport | ReadyForExport << 1,
    /// <summary>
    /// Each category has one bit, and each detail adds that bit plus its own higher bit. For
    /// example NotExportable is 4 and NotExportableDueToComparison is 4 | 8 = 12, so
    /// HasFlag(NotExportable) matches all of its details.
    /// </summary>
    NotExportable                           = ReadyForExport << 2,
    NotExportableDueToComparison            = NotExportable | NotExportable << 1,
    NotExportableDueToMissingOracleParamValue    = NotExportable | NotExportable << 2,
    NotExportableDueToMissingTV4Param    = NotExportable | NotExportable << 3,
    /// <summary>
    /// Warning is 64 and Error is 256. MissingMappingEntry is 256 | 512 = 768, so it still tests
    /// true for Error.
    /// </summary>
    Warning                                 = NotExportable << 4,
    ComparisonFailed                        = Warning | Warning << 1,
    Error                                   = Warning << 2,
    MissingMappingEntry                     = Error | Error << 1,
    MissingRequiredOracleParameterValue     = Error | Error << 2,
    MissingRequiredTV4ParameterValue        = Error | Error << 3,
    TrovisViewParameterError                = Error | Error << 4,
    Message                                 = Error << 5,
    /// <summary>
    /// 1 | 8192 | 16384 = 24577. Message states keep the ReadyForExport bit.
    /// </summary>
    RecommendationFailed                    = ReadyForExport | Message | Message << 1,
    TagManipulated                          = ReadyForExport | Message | Message << 2,
  }
  public interface IRenvirexExportDataRecord : IDisposable,INotifyStatusInfo {
    #region Properties

    String                         DeviceType                   {get;}
    IEnumerable<RenvirexExportDataRecordItem> ExportItems         {get;}
    RenvirexExportMappingFile          ExportMappingFile          {get;}
    String                         FirmwareVersion              {get;}
    Boolean                        HasError                     {get;}
    Boolean                        HasMessage                   {get;}
    Boolean                        HasWarning                   {get;}
    String                         MountingFileNameWithoutExtension{get;}
    String                         OrderNumber                  {get;}
    String                         CustomerOrderPosition        {get;}
    String                         SerialNumber                 {get;}
    IEnumerable<RenvirexExportDataRecordItem> SourceItems          {get;}
    String                         TrovisViewModuleKey          {get;}
    Int32                          TrovisViewModuleVersion      {get;}

    #endregion

    #region Events
    event EventHandler             StatusInfoInvalidated;

    #endregion

    #region Methods
    void                           InvalidateStatusInfo();

    #endregion
  }
}
