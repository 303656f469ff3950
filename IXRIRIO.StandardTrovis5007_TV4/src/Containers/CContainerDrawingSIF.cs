#region Using Directives

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using System.Collections.Generic;

#endregion

namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
  /// <summary>
  /// Data core for the container drawing, holding only the tree items last handed in and never
  /// reading from or writing to a file or a device.
  /// </summary>
  public class CContainerDrawingSIF : CBaseSIFDataCore
  {
    // SIF object interface with SIF update

    #region CBaseDataCore Methods
    public override void exportToDataSet(CTurboDataSet a_dataSet)
    {
      // no implementation, since all items will read and written manually.
    }

    public override int getReadItemCount()
    {
      return 0;
    }

    public override int getWriteItemCount()
    {
      return 0;
    }

    public override void readFromFile(CTroFile a_file)
    {
    }

    public override void reinitialize()
    {
    }

    public override void verifyOnlineMode()
    {
      // no implementation, since the container data is pure offline data
    }

    public override void writeToFile(CTroFile a_file)
    {
    }
    #endregion

    #region CBaseSIFDataCore Methods
    /// <summary>
    /// This is replaced both when the core is created and on every update to SIF.
    /// </summary>
    public IList<ITreeItem> currentParameters { get; private set; }

    protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
      currentParameters = a_params;
    }

    protected override void onLanguageChanged(string a_language)
    {
      // not implemented
    }

    protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
    {
      return TParameterErrorInfo.NO_ERROR;
    }

    protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
      // not needed, since everything is calculated "On the fly" on the BE currently
    }

    protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
    {
      currentParameters = a_params;
    }

    protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
    {
      // no implementation of writing to hardware, since it does not exist here
      return TParameterErrorInfo.NO_ERROR;
    }

    #endregion
  }
}
