/*
 * An export activity that also reports progress, exposes the data manager and module services it
 * uses, and carries a settable user-cancellation flag.
 */
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Services;

using System;

namespace IXRIRIO.View4.LorraVia.Model.Activities {
  public interface IExportActivity : IActivity,IProgressProvider,IProgressInfo {
    #region Properties

    IDataManagerService          DataManagerService              {get;}
    Boolean                      IsCancelledByUserInteraction    {get;set;}
    ITrovisViewModuleService     TrovisViewModuleService         {get;}

    #endregion
  }
}
