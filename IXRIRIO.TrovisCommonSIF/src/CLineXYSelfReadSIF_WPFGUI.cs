namespace IXRIRIO.TrovisCommonSIF {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Media;
  using IXRIRIO.IGfAllBase;
  using IXRIRIO.IGfWPF;
  using IXRIRIO.StandardTrovisCommonSIF;

  /// <summary>
  /// The view of a line/XY SIF: its title and comment over the graph control, which draws the
  /// data core's graphs against its x axis and y axes, with its grids and shade marks; the data
  /// core calls back when its data, shade marks, title or language changed, and after a read
  /// that is to show all its points.
  /// </summary>
  public class CLineXYSelfReadSIF_WPFGUI : CIGfSIF_BaseWPFGUI<CLineXYSelfReadSIF>, ILineXYSIF_GUI { // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
    readonly List<UIElement> m_shadeMarkElements = new List<UIElement>();

    protected override void fillGraphPanel(CIGfWPF a_graphPanel) {
      a_graphPanel.XAxes.Add(new CXAxe() { axeCore = CAxeCore.createFromIAxeCore(dataCore.xAxePureCore) });
      foreach(CPureAxeCore yAxeCore in dataCore.yAxesPureCores)
        a_graphPanel.YAxes.Add(new CYAxe() { axeCore = CAxeCore.createFromIAxeCore(yAxeCore) });

      foreach(CGridInfo gridInfo in dataCore.gridInfos)
        a_graphPanel.backgroundMainGraphPanel.Children.Add(new CGrid() { xAxeCore = CAxeCore.createFromIAxeCore(gridInfo.axeBound.xAxeCore), yAxeCore = CAxeCore.createFromIAxeCore(gridInfo.axeBound.yAxeCore), gridMetaData = gridInfo.gridMetaData });

      foreach(CPointLineGraphInfo graphInfo in dataCore.graphInfos) {
        CPointLineGraph graph = new CPointLineGraph() {
          xAxeCore = CAxeCore.createFromIAxeCore(graphInfo.axeBound.xAxeCore),
          yAxeCore = CAxeCore.createFromIAxeCore(graphInfo.axeBound.yAxeCore),
          legendItemType = typeof(CPointLineGraphLegendItem),
          graphMetaData = graphInfo.graphMetaData,
          lineGraphMetaData = graphInfo.lineGraphMetaData,
          drawPointStyle = graphInfo.pointLineGraphMetaData.drawPointStyle,
          dataCore = graphInfo.dataCore
        };
        a_graphPanel.foregroundMainGraphPanel.Children.Add(graph);
        // the points in the graph's colour, as the data core gives it to both
        graph.drawPointColor = ((SolidColorBrush)graph.foreground).Color;
      }
      updateShadeMarks();
    }

    /// <summary>Puts the data core's shade marks (the shaded area, its limit line and text) in place of the former ones.</summary>
    public override void updateShadeMarks() {
      if(graphPanel == null)
        return;
      foreach(UIElement element in m_shadeMarkElements)
        graphPanel.backgroundMainGraphPanel.Children.Remove(element);
      m_shadeMarkElements.Clear();
      foreach(CShadeMarkInfo shadeMark in dataCore.shadeMarkInfos) {
        CAxeCore xAxeCore = CAxeCore.createFromIAxeCore(shadeMark.axeBound.xAxeCore);
        CAxeCore yAxeCore = CAxeCore.createFromIAxeCore(shadeMark.axeBound.yAxeCore);
        m_shadeMarkElements.Add(new CShadeBlock() { xAxeCore = xAxeCore, yAxeCore = yAxeCore, shadeBlockData = createShadeBlockData(shadeMark.shadeBlockData, false) });
        m_shadeMarkElements.Add(new CShadeBlock() { xAxeCore = xAxeCore, yAxeCore = yAxeCore, shadeBlockData = createShadeBlockData(shadeMark.lineShadeBlockData, true) });
        m_shadeMarkElements.Add(new CAxeBoundText() { xAxeCore = xAxeCore, yAxeCore = yAxeCore, axeBoundTextData = shadeMark.textData });
      }
      foreach(UIElement element in m_shadeMarkElements)
        graphPanel.backgroundMainGraphPanel.Children.Add(element);
    }

    private static IGfAllBase.CShadeBlockData createShadeBlockData(StandardTrovisCommonSIF.CShadeBlockData a_data, bool a_bIsLine) {
      return new IGfAllBase.CShadeBlockData() {
        startPoint = a_data.startPoint,
        endPoint = a_data.endPoint,
        startColor = a_data.startColor,
        endColor = a_data.endColor,
        colorAngle = a_data.colorAngle,
        isLine = a_bIsLine
      };
    }

    /// <summary>Shows the x range of the visible points of all graphs, at least the axis' minimum range.</summary>
    public void zoomXAxeToContent() {
      if(graphPanel == null)
        return;
      double[] xs = dataCore.graphInfos.SelectMany(g => g.dataCore.graphPoints).Where(p => p.isVisible).Select(p => p.x).ToArray();
      if(xs.Length == 0)
        return;
      CAxeCore axeCore = graphPanel.XAxes[0].axeCore;
      axeCore.currentMin = xs.Min();
      axeCore.currentRange = Math.Max(xs.Max() - xs.Min(), axeCore.minimumRange);
    }
  } // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
} // namespace
