using System.Windows.Media;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using DashStyle = IXRIRIO.IGfAllBase.DashStyle;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// One graph of a trend viewer tab: its points and how it is drawn. A graph loaded from a log
  /// file has no tree node.
  /// </summary>
  public class CTrendViewerGraphProperties
  {
    internal CTrendViewerGraphProperties(IBaseTreeNode a_treeNode, CLoggingDataCore a_dataCore)
    {
      treeNode = a_treeNode;
      dataCore = a_dataCore;
      graph = new CPointLineGraph { dataCore = a_dataCore, legendItemType = typeof(CPointLineGraphSimpleLegendItem) };
    }

    public IBaseTreeNode treeNode { get; private set; }
    public CLoggingDataCore dataCore { get; private set; }
    public CPointLineGraph graph { get; private set; }

    public Brush foreground
    {
      get { return graph.foreground; }
      set { graph.foreground = value; }
    }

    public Color drawPointColor
    {
      get { return graph.drawPointColor; }
      set { graph.drawPointColor = value; }
    }

    public DashStyle dashStyle
    {
      get { return graph.dashStyle; }
      set { graph.dashStyle = value; }
    }

    public TDrawPointStyles drawPointStyle
    {
      get { return graph.drawPointStyle; }
      set { graph.drawPointStyle = value; }
    }
  }
}
