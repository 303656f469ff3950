using IXRIRIO.Common;

using System.Collections.Generic;

namespace IXRIRIO.View4.LorraVia.Model {
  /// <summary>
  /// An object that reports its errors, warnings and messages as status entries (a data record and
  /// each of its items).
  /// </summary>
  public interface INotifyStatusInfo {
    IEnumerable<StatusInfo> GetStatusInfo();
  }
}
