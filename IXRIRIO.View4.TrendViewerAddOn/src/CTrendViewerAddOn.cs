using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// This class implements the <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn"/> interface. It provides the
  /// trend viewer window, which records parameter values over time.
  /// </summary>
  public class CTrendViewerAddOn : ITV4AddOn
  {
    public IList<IAddOnWindow> addOnWindows
    {
      get
      {
        return new IAddOnWindow[] { m_window };
      }
    }

    public IList<IAddOnMenuItem> addOnMenuItems
    {
      get
      {
        return null;
      }
    }

    public IList<IAddOnToolBarItem> addOnToolBarItems
    {
      get
      {
        return null;
      }
    }

    public IList<IAddOnListViewColumn> addOnListViewColumns
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// The window loads its last trend viewer here, so the other settings are set before.
    /// </summary>
    public void setDatabase(IBaseDatabase a_database)
    {
      m_window.setDatabase(a_database);
    }

    public void setOtherSettings(Dictionary<string, string> a_otherSettings)
    {
      m_window.otherSettings = a_otherSettings;
    }

    public void startAddOn()
    {
    }

    public void startAddOnsCompleted()
    {
    }

    private CTrendViewerAddOnWindow m_window = new CTrendViewerAddOnWindow();
  }
}
