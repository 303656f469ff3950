using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using DashStyle = IXRIRIO.IGfAllBase.DashStyle;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// The content of a trend viewer tab: one graph for each parameter of the tab's directory, and
  /// the graphs loaded from a log file. While online, every value that the application reads
  /// for a parameter is recorded as a point at the seconds since sampling started.
  /// </summary>
  public class CTrendViewerControl : UserControl
  {
    private static readonly Color[] GRAPH_COLORS = { Colors.Blue, Colors.Red, Colors.Green, Colors.DarkOrange, Colors.Purple, Colors.Brown, Colors.DarkCyan, Colors.Black };
    private const double MIN_TIME_RANGE = 60.0;

    private CIGfWPF m_ctrlGraph = new CIGfWPF();
    private CXAxe m_xAxe = new CXAxe();
    private CYAxe m_yAxe = new CYAxe();
    private TextBlock m_ctrlCommentTextBlock = new TextBlock();
    private Dictionary<IBaseTreeNode, CTrendViewerGraphProperties> m_graphs = new Dictionary<IBaseTreeNode, CTrendViewerGraphProperties>();
    private List<CTrendViewerGraphProperties> m_dummyGraphs = new List<CTrendViewerGraphProperties>();
    private DateTime m_startTime = DateTime.MinValue;
    private bool m_bIsOnline = false;

    public CTrendViewerControl()
    {
      m_xAxe.absoluteMin = 0;
      m_xAxe.absoluteRange = MIN_TIME_RANGE;
      m_xAxe.currentMin = 0;
      m_xAxe.currentRange = MIN_TIME_RANGE;
      m_xAxe.axeUnit = "s";
      m_ctrlGraph.XAxes.Add(m_xAxe);
      m_ctrlGraph.YAxes.Add(m_yAxe);
      m_ctrlGraph.backgroundMainGraphPanel.Children.Add(new CGrid() { xAxeCore = m_xAxe.axeCore, yAxeCore = m_yAxe.axeCore });

      DockPanel panel = new DockPanel();
      DockPanel.SetDock(m_ctrlCommentTextBlock, Dock.Top);
      panel.Children.Add(m_ctrlCommentTextBlock);
      panel.Children.Add(m_ctrlGraph);
      Content = panel;
    }

    internal CTrendViewerAddOnWindow trendViewerAddOnWindow { get; set; }
    internal CTabHeaderItem tabHeaderItem { get; set; }
    public bool isLockedAndOnline { get; set; }

    public string comment
    {
      get { return m_ctrlCommentTextBlock.Text; }
      set { m_ctrlCommentTextBlock.Text = value; }
    }

    internal CTrendViewerGraphProperties getGraphSettings(IBaseTreeNode a_treeNode)
    {
      rebuildList();
      return m_graphs[a_treeNode];
    }

    /// <summary>
    /// Brings the graphs in line with the parameters of the tab's directory: a new parameter gets
    /// a graph in the next colour, the graph of a removed one goes.
    /// </summary>
    internal void rebuildList()
    {
      if (tabHeaderItem == null || tabHeaderItem.treeNode == null)
      {
        return;
      }
      IList<IBaseTreeNode> childNodes = tabHeaderItem.treeNode.childNodes;
      foreach (IBaseTreeNode node in m_graphs.Keys.Where(node => !childNodes.Contains(node)).ToList())
      {
        unhookParameter(node);
        m_ctrlGraph.foregroundMainGraphPanel.Children.Remove(m_graphs[node].graph);
        m_graphs.Remove(node);
      }
      foreach (IBaseTreeNode node in childNodes)
      {
        if (node.treeItemParameter != null && !m_graphs.ContainsKey(node))
        {
          CTrendViewerGraphProperties graphProp = new CTrendViewerGraphProperties(node, new CLoggingDataCore());
          Color color = GRAPH_COLORS[(m_graphs.Count + m_dummyGraphs.Count) % GRAPH_COLORS.Length];
          graphProp.foreground = new SolidColorBrush(color);
          graphProp.drawPointColor = color;
          graphProp.drawPointStyle = trendViewerAddOnWindow != null ? trendViewerAddOnWindow.defaultDrawPointStyle : TDrawPointStyles.Cross;
          graphProp.graph.graphName = node.treeItemParameter.name;
          graphProp.dataCore.isOptimizationEnabled = trendViewerAddOnWindow != null && trendViewerAddOnWindow.isOptimizationEnabled;
          m_graphs.Add(node, graphProp);
          addGraph(graphProp);
          if (m_bIsOnline)
          {
            hookParameter(node);
          }
        }
      }
      fitYAxe();
    }

    internal void updateOptimizationSetting()
    {
      foreach (CTrendViewerGraphProperties graphProp in m_graphs.Values)
      {
        graphProp.dataCore.isOptimizationEnabled = trendViewerAddOnWindow.isOptimizationEnabled;
      }
    }

    /// <summary>
    /// Sampling goes on from the time of the first start until clearData.
    /// </summary>
    internal void startOnline()
    {
      rebuildList();
      if (m_bIsOnline)
      {
        return;
      }
      if (m_startTime == DateTime.MinValue)
      {
        m_startTime = DateTime.Now;
      }
      m_bIsOnline = true;
      foreach (IBaseTreeNode node in m_graphs.Keys)
      {
        hookParameter(node);
      }
    }

    internal void stopOnline()
    {
      if (!m_bIsOnline)
      {
        return;
      }
      m_bIsOnline = false;
      foreach (IBaseTreeNode node in m_graphs.Keys)
      {
        unhookParameter(node);
      }
    }

    internal void clearData()
    {
      foreach (CTrendViewerGraphProperties graphProp in m_graphs.Values)
      {
        graphProp.dataCore.clear();
      }
      m_startTime = m_bIsOnline ? DateTime.Now : DateTime.MinValue;
    }

    internal void signalChangedLanguage()
    {
      m_ctrlGraph.updateLanguage();
    }

    /// <summary>
    /// Adds a graph loaded from a log file, with its points, styles and axis ranges; a NaN range
    /// keeps the axis as it is.
    /// </summary>
    internal void addDummyParameter(string a_strName, string a_strUnit, string a_strUnitColumn, Color a_color, Color a_pointColor,
      TDrawPointStyles a_drawPointStyle, DashStyle a_dashStyle, CLoggingDataCore a_loggingData, string[] a_comboboxTable, string a_strFixedFormatString,
      double a_fAbsoluteMin, double a_fAbsoluteRange, double a_fCurrentMin, double a_fCurrentRange,
      double a_fYAxisAbsMin, double a_fYAxisAbsRange, double a_fYAxisCurrentMin, double a_fYAxisCurrentRange)
    {
      CTrendViewerGraphProperties graphProp = new CTrendViewerGraphProperties(null, a_loggingData);
      graphProp.foreground = new SolidColorBrush(a_color);
      graphProp.drawPointColor = a_pointColor;
      graphProp.drawPointStyle = a_drawPointStyle;
      graphProp.dashStyle = a_dashStyle;
      graphProp.graph.graphName = a_strName;
      if (!string.IsNullOrEmpty(a_strFixedFormatString))
      {
        graphProp.graph.fixedYFormatString = a_strFixedFormatString;
      }
      m_dummyGraphs.Add(graphProp);
      addGraph(graphProp);
      if (m_yAxe.axeUnit == null || m_yAxe.axeUnit == "")
      {
        m_yAxe.axeUnit = a_strUnit;
      }
      setAxe(m_xAxe, a_fAbsoluteMin, a_fAbsoluteRange, a_fCurrentMin, a_fCurrentRange);
      setAxe(m_yAxe, a_fYAxisAbsMin, a_fYAxisAbsRange, a_fYAxisCurrentMin, a_fYAxisCurrentRange);
      if (double.IsNaN(a_fAbsoluteMin) && a_loggingData.graphPoints.Count > 0)
      {
        setAxe(m_xAxe, a_loggingData.graphPoints.Min(p => p.x), Math.Max(a_loggingData.graphPoints.Max(p => p.x) - a_loggingData.graphPoints.Min(p => p.x), 1.0), double.NaN, double.NaN);
      }
      if (double.IsNaN(a_fYAxisAbsMin))
      {
        fitYAxe();
      }
    }

    private static void setAxe(CAxeBase a_axe, double a_fAbsoluteMin, double a_fAbsoluteRange, double a_fCurrentMin, double a_fCurrentRange)
    {
      if (double.IsNaN(a_fAbsoluteMin) || double.IsNaN(a_fAbsoluteRange))
      {
        return;
      }
      a_axe.absoluteMin = a_fAbsoluteMin;
      a_axe.absoluteRange = a_fAbsoluteRange;
      a_axe.currentMin = double.IsNaN(a_fCurrentMin) ? a_fAbsoluteMin : a_fCurrentMin;
      a_axe.currentRange = double.IsNaN(a_fCurrentRange) ? a_fAbsoluteRange : a_fCurrentRange;
    }

    private void addGraph(CTrendViewerGraphProperties a_graphProp)
    {
      a_graphProp.graph.xAxeCore = m_xAxe.axeCore;
      a_graphProp.graph.yAxeCore = m_yAxe.axeCore;
      m_ctrlGraph.foregroundMainGraphPanel.Children.Add(a_graphProp.graph);
    }

    /// <summary>
    /// The y axis spans the ranges of all parameters and the values of all points.
    /// </summary>
    private void fitYAxe()
    {
      List<double> values = new List<double>();
      foreach (IBaseTreeNode node in m_graphs.Keys)
      {
        ITreeItem parameter = node.treeItemParameter;
        if (parameter.maxValue > parameter.minValue)
        {
          values.Add(parameter.minValue);
          values.Add(parameter.maxValue);
        }
      }
      foreach (CTrendViewerGraphProperties graphProp in m_graphs.Values.Concat(m_dummyGraphs))
      {
        values.AddRange(graphProp.dataCore.graphPoints.Where(p => p.isVisible).Select(p => p.y));
      }
      if (values.Count == 0)
      {
        return;
      }
      double fMin = values.Min();
      double fRange = Math.Max(values.Max() - fMin, 1.0);
      setAxe(m_yAxe, fMin, fRange, double.NaN, double.NaN);
    }

    private void hookParameter(IBaseTreeNode a_node)
    {
      a_node.treeItemParameter.parameterValueChangedEvent += parameter_valueRead;
      a_node.treeItemParameter.parameterValueNotChangedEvent += parameter_valueRead;
    }

    private void unhookParameter(IBaseTreeNode a_node)
    {
      a_node.treeItemParameter.parameterValueChangedEvent -= parameter_valueRead;
      a_node.treeItemParameter.parameterValueNotChangedEvent -= parameter_valueRead;
    }

    /// <summary>
    /// Called on the thread that set the value (the communication thread), so the point is added
    /// on the UI thread with the time of the read.
    /// </summary>
    private void parameter_valueRead(IBaseParameter a_sender, EventArgs a_args)
    {
      double fTime = (DateTime.Now - m_startTime).TotalSeconds;
      Action addSample = () =>
      {
        if (!m_bIsOnline)
        {
          return;
        }
        foreach (CTrendViewerGraphProperties graphProp in m_graphs.Values.Where(graph => graph.treeNode.treeItemParameter == a_sender))
        {
          graphProp.dataCore.addSample(fTime, a_sender);
        }
        if (fTime > m_xAxe.absoluteMin + m_xAxe.absoluteRange)
        {
          setAxe(m_xAxe, 0, Math.Max(fTime * 1.2, MIN_TIME_RANGE), double.NaN, double.NaN);
        }
      };
      if (CheckAccess())
      {
        addSample();
      }
      else
      {
        Dispatcher.BeginInvoke(addSample);
      }
    }
  }
}
