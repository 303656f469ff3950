/*
 * Export service exposing its activities, an active flag, and an asynchronous export of device
 * data by serial number.
 */
using IXRIRIO.Common;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXRIRIO.View4.LorraVia.Services {
  public interface IExportService {
    #region Properties

    IEnumerable<IActivity> ExportActivities { get; }
    Task ExportDeviceDataFromSapAsync(int a_serialNumber);
    Boolean IsExportActive {get;}
    #endregion
    #region Methods

    #endregion
  }
}
