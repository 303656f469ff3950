/*
 * A connectable data source: connect, fetch an export data record by order or serial number, then
 * disconnect; IsConnected reports the link state.
 */
using System;

namespace IXRIRIO.View4.LorraVia.Model {
  public interface IDataManager {
    #region Properties

    Boolean            IsConnected      {get;}
    #endregion
    #region Methods

    void                Connect();
    void                Disconnect();
    IRenvirexExportDataRecord       GetDataRecordByOrderNumber(Int32 a_orderNumber);
    IRenvirexExportDataRecord       GetDataRecordBySerialNumber(Int32 a_serialNumber);

    #endregion
  }
}
