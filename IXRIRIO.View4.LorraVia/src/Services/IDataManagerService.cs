/*
 * Service around the data store: opens and closes the database connection, fetches a record by
 * serial number, and exposes the current DataRecord with a DataRecordLoaded event. It is
 * disposable.
 */
using IXRIRIO.View4.LorraVia.Model;

using System;

namespace IXRIRIO.View4.LorraVia.Services {
  public interface IDataManagerService : IDisposable {
    #region Properties

    IRenvirexExportDataRecord DataRecord {get;}
    Boolean                       IsDatabaseConnectionAvailable {get;}
    #endregion
    #region Events

    event EventHandler DataRecordLoaded;
    #endregion
    #region Methods

    void                        CloseDatabaseConnection();
    IRenvirexExportDataRecord GetDataRecord(Int32 a_serialNumber);
    void                        OpenDatabaseConnection();

    #endregion
  }
}
