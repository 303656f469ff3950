namespace IXRIRIO.TrovisCommonSIF {
  using System.Windows;
  using System.Windows.Controls;
  using IXRIRIO.IGfWPF;
  using IXRIRIO.StandardTrovisCommonSIF;

  /// <summary>
  /// Base of the views of a graph SIF: the data core's title and comment over the graph control,
  /// whose legend shows as the data core tells; a derived view puts the axes and graphs into the
  /// control. The data core calls back when its data, title or language changed.
  /// </summary>
  public abstract class CIGfSIF_BaseWPFGUI<T> : CBaseSifWPFGui<T>, IIGf_GUI_SIFBase where T : CBaseSIFDataCore { // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
    TextBlock m_ctrlTitle = null;
    TextBlock m_ctrlComment = null;

    protected CIGfWPF graphPanel { get; private set; }

    protected IIGf_DataCoreBase IGfDataCore {
      get { return (IIGf_DataCoreBase)dataCore; }
    }

    /// <summary>Puts the axes, grids and graphs of the data core into the graph control.</summary>
    protected abstract void fillGraphPanel(CIGfWPF a_graphPanel);

    protected override FrameworkElement createGuiObject() {
      graphPanel = new CIGfWPF() { MinWidth = 300, MinHeight = 200 };
      graphPanel.isLegendAreaVisible = IGfDataCore.isLegendVisible;
      fillGraphPanel(graphPanel);

      m_ctrlTitle = new TextBlock() { FontSize = 14, Margin = new Thickness(5), TextAlignment = TextAlignment.Center };
      m_ctrlComment = new TextBlock() { Margin = new Thickness(5), TextWrapping = TextWrapping.Wrap };
      DockPanel panel = new DockPanel();
      DockPanel.SetDock(m_ctrlTitle, Dock.Top);
      DockPanel.SetDock(m_ctrlComment, Dock.Bottom);
      panel.Children.Add(m_ctrlTitle);
      panel.Children.Add(m_ctrlComment);
      panel.Children.Add(graphPanel);
      updateTitleAndComment();
      return panel;
    }

    public virtual void updateValueTable() {
      graphPanel?.InvalidateVisual();
    }

    public virtual void updateShadeMarks() {
    }

    public virtual void updateTitleAndComment() {
      if(m_ctrlTitle == null)
        return;
      m_ctrlTitle.Text = IGfDataCore.title;
      m_ctrlComment.Text = IGfDataCore.comment;
    }

    public virtual void onLanguageChanged() {
      graphPanel?.updateLanguage();
      updateTitleAndComment();
    }
  } // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
} // namespace
