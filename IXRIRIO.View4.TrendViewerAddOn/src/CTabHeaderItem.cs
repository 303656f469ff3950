using System.ComponentModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// The header of a trend viewer tab: its directory, whether it is frozen (not sampled), whether
  /// the user may change that (not for a tab loaded from a log file), and whether its name is
  /// being edited.
  /// </summary>
  public class CTabHeaderItem : INotifyPropertyChanged
  {
    private bool m_bIsFrozen = false;
    private bool m_bIsFreezableChangeable = true;
    private bool m_bIsInEditMode = false;

    public CTabHeaderItem(CWPFLanguageResourceManager a_rm)
    {
      rm = a_rm;
    }

    public CWPFLanguageResourceManager rm { get; private set; }

    public ITV4DirectoryTreeNode treeNode { get; set; }

    public bool isFrozen
    {
      get { return m_bIsFrozen; }
      set { setField(ref m_bIsFrozen, value, "isFrozen"); }
    }

    public bool isFreezableChangeable
    {
      get { return m_bIsFreezableChangeable; }
      set { setField(ref m_bIsFreezableChangeable, value, "isFreezableChangeable"); }
    }

    public bool isInEditMode
    {
      get { return m_bIsInEditMode; }
      set { setField(ref m_bIsInEditMode, value, "isInEditMode"); }
    }

    /// <summary>
    /// The header shows the directory's name in the current language, so it is read again.
    /// </summary>
    public void signalChangedLanguage()
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("treeNode"));
    }

    private void setField(ref bool a_bField, bool a_bValue, string a_strName)
    {
      if (a_bField != a_bValue)
      {
        a_bField = a_bValue;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strName));
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
