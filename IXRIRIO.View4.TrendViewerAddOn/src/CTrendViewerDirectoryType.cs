using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// The directory type of a trend viewer tab: its parameters are the graphs of the tab. It is not
  /// shown in the normal tree, and it is deleted only through its tab.
  /// </summary>
  public class CTrendViewerDirectoryType : IDirectoryType
  {
    static CTrendViewerDirectoryType()
    {
      singelton = new CTrendViewerDirectoryType();
    }

    private CTrendViewerDirectoryType() { }

    public static CTrendViewerDirectoryType singelton { get; private set; }

    #region IDirectoryType Members

    public bool isPrintable { get { return false; } }
    public bool isVisibleInNormalTree { get { return false; } }
    public bool isSearchable { get { return false; } }
    public object closedFolderImage { get; set; }
    public object openFolderImage { get; set; }
    public bool isInNavigation { get { return false; } }
    public bool isDragAndDropMoveAllowed { get { return true; } }
    public bool isCutable { get { return true; } }
    public bool isPasteable { get { return true; } }
    public bool isDeleteable { get { return true; } }

    #endregion
  }
}
