/*
 * Builds and refreshes a WPF chart that plots the recorded courses of one or more reports against
 * time. createDiagram must run first. It stores the report data core and creates the chart
 * control, one X axis and one Y axis per axis parameter entry. For every active report slot it
 * also creates a set of line graphs, kept in m_listOfGraphs. updateDiagramView then takes the
 * report indexes to show, widens the X axis if a report lasts longer, and has updateGraph refill
 * each slot's graphs with converted sample values.
 */
using Microsoft.Win32;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using IXRIRIO.StandardBaseResourceManager;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.TrovisCommonPositionerSIF.DynamicTestLogic;
using IXRIRIO.TrovisCommonSIF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using IXRIRIO.TrovisCommonPositionerSIF.Wizard;
using System.Windows.Media;
using IXRIRIO.TrovisCommonPositionerSIF.DynamicTestLogic.Descriptors;
using IXRIRIO.TrovisCommonPositionerSIF.DynamicTest.Test;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    public class CReportDiagramView
    {
        /// <summary>
        /// Null until createDiagram has run.
        /// </summary>
        internal IXRIRIO.IGfWPF.CIGfWPF DiagramViewCtrl
        {
            get { return this.m_ctrlIGfWPF;}
        }

        private const double GRAPH_MIN_ABSOLUTE_RANGE = 1.0;

        /// <summary>
        /// Set by createDiagram and read by every later call, so the other methods need
        /// createDiagram to have run first.
        /// </summary>
        private CReportSif m_dataCore = null;

        private IXRIRIO.IGfWPF.CIGfWPF m_ctrlIGfWPF = null;
        /// <summary>
        /// One list per active report slot, indexed by slot position as passed to
        /// updateDiagramView; each list holds its graphs in the order they were created from the
        /// axis parameter dictionaries.
        /// </summary>
        private List<CPointLineGraph>[] m_listOfGraphs;

        public CReportDiagramView()
        {
        }

        internal UIElement createDiagram(CReportSif a_dataCore)
        {
            this.m_dataCore = a_dataCore;

            this.m_ctrlIGfWPF = new IXRIRIO.IGfWPF.CIGfWPF();
            m_ctrlIGfWPF.foregroundMainGraphPanel = new IXRIRIO.IGfWPF.CXMarkMainGraphPanel();
            m_ctrlIGfWPF.language = CStaticLanguage.rm.currentLanguage;
            m_ctrlIGfWPF.MinWidth = 300;
            m_ctrlIGfWPF.HorizontalAlignment = HorizontalAlignment.Stretch;
            m_ctrlIGfWPF.VerticalAlignment = VerticalAlignment.Stretch;

            m_ctrlIGfWPF.toolbar.Visibility = Visibility.Visible;
            m_ctrlIGfWPF.toolbar.isXLockVisible = false;
            // The legend column starts collapsed and only sizes to its content when the LegendBox
            // flag is set below.
            m_ctrlIGfWPF.legendAreaWidth= new GridLength(0);
            m_ctrlIGfWPF.isLegendAreaResizeable = true;
            m_ctrlIGfWPF.isLegendAreaVisible = true;

            TGraphViewFlags flags = m_dataCore.DiagramViewGraphViewFlags;
            // A fixed aspect ratio implies isotropic scaling, so Isotrope is added to this local
            // copy of the flags before isIsotrope is read from it; the data core's flags are not
            // changed.
            if((flags & TGraphViewFlags.FixedAspectRatio) == TGraphViewFlags.FixedAspectRatio)
            {
                m_ctrlIGfWPF.graphAspectRatio = 1.0;
                flags |= TGraphViewFlags.Isotrope;
            }
            if ((flags & TGraphViewFlags.LegendBox) == TGraphViewFlags.LegendBox)
            {
                m_ctrlIGfWPF.legendAreaWidth= new GridLength(0, GridUnitType.Auto);
            }
            m_ctrlIGfWPF.isIsotrope = (flags & TGraphViewFlags.Isotrope) == TGraphViewFlags.Isotrope;

            if ((flags & TGraphViewFlags.Header) == TGraphViewFlags.Header)
            {
                m_ctrlIGfWPF.titleElement = new TextBlock()
                {
                    Text = m_dataCore.DiagramViewTitle,
                    FontSize = 14,
                    Margin = new Thickness(5),
                    TextAlignment = TextAlignment.Center,
                };
            }

            TGraphPresentationFlags presentationFlags = m_dataCore.DiagramViewGraphPresentationFlags;
            // All three X ranges start as the full span of the parameter data, e.g. min 0 and max
            // 30 give range 30; updateDiagramView may widen it later.
            CXAxe xAxe = new IXRIRIO.IGfWPF.CXAxe()
            {
                axeName = m_dataCore.DiagramViewXAxisParameterData.Name,
                axeUnit = m_dataCore.DiagramViewXAxisParameterData.Unit,
                absoluteMin = m_dataCore.DiagramViewXAxisParameterData.AbsoluteMin,
                absoluteRange = m_dataCore.DiagramViewXAxisParameterData.AbsoluteMax - m_dataCore.DiagramViewXAxisParameterData.AbsoluteMin,
                defaultMin = m_dataCore.DiagramViewXAxisParameterData.AbsoluteMin,
                defaultRange = m_dataCore.DiagramViewXAxisParameterData.AbsoluteMax - m_dataCore.DiagramViewXAxisParameterData.AbsoluteMin,
                currentMin = m_dataCore.DiagramViewXAxisParameterData.AbsoluteMin,
                currentRange = m_dataCore.DiagramViewXAxisParameterData.AbsoluteMax - m_dataCore.DiagramViewXAxisParameterData.AbsoluteMin,
                isArrowVisible = ((flags & TGraphViewFlags.AxeArrowsAlwaysVisible) == TGraphViewFlags.AxeArrowsAlwaysVisible),
                axeCore = { absoluteScaleValues = ((flags & TGraphViewFlags.UseAbsoluteScaleValue) == TGraphViewFlags.UseAbsoluteScaleValue) },
                keepScalesSmall = true,
                minimumRange = 1e-3,
            };
            if ((presentationFlags & TGraphPresentationFlags.ShowXAxis) != TGraphPresentationFlags.ShowXAxis)
            {
                xAxe.Visibility = Visibility.Hidden;
            }

            xAxe.axeScrollMode = TAxeScrollMode.Fixed;
            m_ctrlIGfWPF.XAxes.Add(xAxe);

            TYAxePlacement nextPlacement = TYAxePlacement.Left;
            foreach (CAxisParameterData item in m_dataCore.DiagramViewYAxisParameterDataList)
            {
                CYAxe yAxe = new IXRIRIO.IGfWPF.CYAxe()
                {
                    axeName = item.Name,
                    axeUnit = item.Unit,
                    absoluteMin = item.AbsoluteMin,
                    absoluteRange = item.AbsoluteMax - item.AbsoluteMin,
                    defaultMin = item.AbsoluteMin,
                    defaultRange = item.AbsoluteMax - item.AbsoluteMin,
                    currentMin = item.AbsoluteMin,
                    currentRange = item.AbsoluteMax - item.AbsoluteMin,
                    Foreground = new SolidColorBrush(Color.FromArgb(255,0,0,0)),
                    isArrowVisible = ((flags & TGraphViewFlags.AxeArrowsAlwaysVisible) == TGraphViewFlags.AxeArrowsAlwaysVisible),
                    axeCore ={ absoluteScaleValues = ((flags & TGraphViewFlags.UseAbsoluteScaleValueY) == TGraphViewFlags.UseAbsoluteScaleValueY) },
                    keepScalesSmall = true,
                };
                // Only the first Y axis is shown at creation; the others stay hidden until
                // updateGraph binds a course to them. Placement alternates, so axes in odd
                // positions sit left and those in even positions right.
                if (m_ctrlIGfWPF.YAxes.Count == 0)
                {
                    yAxe.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    yAxe.Visibility = System.Windows.Visibility.Hidden;
                }
                yAxe.yAxePlacement = nextPlacement;
                nextPlacement = (nextPlacement == TYAxePlacement.Left) ? TYAxePlacement.Right : TYAxePlacement.Left;
                m_ctrlIGfWPF.YAxes.Add(yAxe);
            }

            // The grid follows the first Y axis, so at least one Y axis entry must exist or
            // YAxes[0] fails.
            CGrid grid = new IXRIRIO.IGfWPF.CGrid()
            {
                xAxeCore = xAxe.axeCore,
                yAxeCore = m_ctrlIGfWPF.YAxes[0].axeCore,
                showXGrid = (presentationFlags & TGraphPresentationFlags.ShowGridVerticalLines)  == TGraphPresentationFlags.ShowGridVerticalLines,
                showYGrid = (presentationFlags & TGraphPresentationFlags.ShowGridHorizontalLines)  == TGraphPresentationFlags.ShowGridHorizontalLines,
            };
            // Presentations asking to ignore intersection marks are rejected with
            // NotSupportedException before any graph is built.
            if ((presentationFlags & TGraphPresentationFlags.IgnoreIntersectionMarks) == TGraphPresentationFlags.IgnoreIntersectionMarks)
            {
                throw new NotSupportedException();
            }

            this.m_ctrlIGfWPF.backgroundMainGraphPanel.Children.Add(grid);
            
            this.m_listOfGraphs = new List<CPointLineGraph>[m_dataCore.ActiveReportsCount];
            for (int activeReport = 0; activeReport < m_dataCore.ActiveReportsCount; activeReport++)
            {
                m_listOfGraphs[activeReport] = new List<CPointLineGraph>();
            }

            // Dictionary position i selects the Y axis at the same position, so the dictionary
            // list and the Y axis list are expected to line up. Each parameter assigned to a Y
            // axis by default gets one graph per active slot, and this creation order fixes which
            // course each graph reads later.
            for (int i = 0; i < m_dataCore.DiagramViewListAxisParameter.Count; i++ )
            { 
                foreach (CDiagramParameter param in m_dataCore.DiagramViewListAxisParameter[i].Values)
                {
                    for (int activeReport = 0; activeReport < m_dataCore.ActiveReportsCount; activeReport++)
                    {
                        if (param.defaultAssignement == CDiagramParameter.ParameterDefaultAssignement.YAxis)
                        {
                            CPointLineGraph pGraph
                                = new IXRIRIO.IGfWPF.CPointLineGraph()
                                {
                                    xAxeCore = xAxe.axeCore,
                                    yAxeCore = m_ctrlIGfWPF.YAxes[i].axeCore,
                        legendItemType = typeof(CPointLineGraphLegendItem),
                        drawPointStyle = TDrawPointStyles.None,
                                    graphShortName = "---"
                                };
                            // Line colour comes from the parameter, while dash and point style
                            // come from the slot, so the same parameter in different reports
                            // differs only by line style.
                            this.m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Add(pGraph);
                            pGraph.foreground = createFrozenBrush(param.color);
                            pGraph.drawPointColor = ((SolidColorBrush)pGraph.foreground).Color;
                            pGraph.dashStyle = m_dataCore.ActiveReportsDashStyle[activeReport];
                            pGraph.drawPointStyle = m_dataCore.ActiveReportsDrawPointStyle[activeReport];
                            pGraph.Visibility = param.isDefaultVisible ? Visibility.Visible : Visibility.Hidden;

                            m_listOfGraphs[activeReport].Add(pGraph);
                        }
                    }
                }
            }

            return this.m_ctrlIGfWPF;
        }

        internal void updateDiagramView(int[] a_tableOfCurrentReportIndex)
        {
            CXAxe xAxe = this.m_ctrlIGfWPF.XAxes[0];
            // Largest sampling duration among the selected reports, counting 10.0 for a report
            // without diagram, and never below the current X range because that range joins the
            // set. E.g. range 10 with durations 8 and 25 gives 25, so the X axis only grows.
            double maxDuration = m_dataCore.reports.Where((r, i) => a_tableOfCurrentReportIndex.Contains(i)).Select(r => r.diagram != null ? r.diagram.samplingDuration : 10.0).Concat(new double[] {xAxe.absoluteRange}).Max();
            // When the range grows, the view is reset to show the whole span from 0.
            if (maxDuration != xAxe.absoluteRange)
            {
                xAxe.absoluteRange = maxDuration;
                xAxe.currentMin = 0.0;
                xAxe.currentRange = maxDuration;
            }

            // The loop position is the slot index into m_listOfGraphs, so the table must not be
            // longer than ActiveReportsCount. dataUpdated runs after the points are rebuilt so
            // that each graph redraws.
            for (int activeReport = 0; activeReport < a_tableOfCurrentReportIndex.Length; activeReport++)
            {
                this.updateGraph(m_dataCore.getReportData(a_tableOfCurrentReportIndex[activeReport]), activeReport);
                foreach (var graph in m_listOfGraphs[activeReport])
                {
                    graph.dataUpdated();
                }
            }
            // The title is set from DiagramViewTitle on every update, also when the Header flag
            // was not set at creation.
            this.m_ctrlIGfWPF.titleElement = new TextBlock()
            {
                Text = this.m_dataCore.DiagramViewTitle,
                FontSize = 14,
                Margin = new Thickness(5),
                TextAlignment = TextAlignment.Center,
            };
        }

        /// <summary>
        /// Each graph's points are cleared and its name gets the two-digit report index, e.g. index
        /// 3 gives "(03) ". A report without diagram leaves all graphs empty and named "---".
        /// Otherwise the report must hold at least as many courses as the slot has graphs.
        /// </summary>
        private void updateGraph(CReportData a_report, int a_nActiveReportIndex)
        {
            // i counts the courses read: it is not advanced only when the report has no diagram,
            // so each graph takes its own course.
            int i = 0;
            foreach (CPointLineGraph graph in m_listOfGraphs[a_nActiveReportIndex])
            {
                graph.dataCore.graphPoints.Clear();
                graph.graphName = "(" + m_dataCore.getCurrentReportIndex(a_nActiveReportIndex).ToString("00") + ") ";
                if (a_report.diagram == null)
                {
                    graph.graphName += "---";
                    continue;
                }
                CDiagramParameter diagramParameter = null;
                // A course whose reference ID matches no diagram parameter leaves its graph empty
                // and named "---", and the course is still counted as read.
                int axeIndex = getDiagramParameter(a_report.diagram.courses[i].getReferenceParameterID(), out diagramParameter);

                if(diagramParameter == null)
                {
                    graph.graphName += "---";
                    ++i;
                    continue;
                }

                // The axis owning the matched parameter is made visible and the graph is rebound
                // to it, so a graph may move to a different axis than the one chosen in
                // createDiagram.
                this.m_ctrlIGfWPF.YAxes[axeIndex].Visibility = Visibility.Visible;

                graph.yAxeCore = this.m_ctrlIGfWPF.YAxes[axeIndex].axeCore;
                graph.graphShortName = this.getParameter(diagramParameter.descriptor.parameterStartID).shortName;
                graph.graphName += this.getParameter(diagramParameter.descriptor.parameterStartID).name + " [" + this.getParameter(diagramParameter.descriptor.parameterStartID).unit + "]";
                graph.foreground = createFrozenBrush(diagramParameter.color);
                graph.drawPointColor = ((SolidColorBrush)graph.foreground).Color;
                graph.dashStyle = m_dataCore.ActiveReportsDashStyle[a_nActiveReportIndex];
                graph.drawPointStyle = m_dataCore.ActiveReportsDrawPointStyle[a_nActiveReportIndex];

                // X is the sample index times the sampling rate divided by 1000, e.g. rate 50 and
                // sample 4 give 0.2. Each raw value is converted through the parameter's
                // processing from its string form. Samples failing isDiagramViewValueValid are
                // still added but hidden, so point positions stay aligned.
                int samplingRate = a_report.diagram.getSamplingRate();
                for (int sampleIndex = 0; sampleIndex < a_report.diagram.courseSize; sampleIndex++)
                {
                    double value = getParameter(diagramParameter.descriptor.parameterStartID).getProcessedFromRaw(a_report.diagram.courses[i].getRawData(sampleIndex).ToString()).convertedValue;
                    graph.dataCore.graphPoints.Add(new TGraphPoint() { x = (sampleIndex * samplingRate) / 1000.0, y = value, isVisible = m_dataCore.isDiagramViewValueValid(a_report.diagram.courses[i].getRawData(sampleIndex)) });
                    
                }
                ++i;
            }
        }
        /// <summary>
        /// Looks the ID up in the application database's current parameter table on every call.
        /// </summary>
        private IBaseParameter getParameter(int a_nParameterID)
        {
            return m_dataCore.applicationInfo.getDatabase().currentParameterTable.parameters[a_nParameterID];
        }

        /// <summary>
        /// Unpacks a 32-bit ARGB value: bits 24 to 31 are alpha, 16 to 23 red, 8 to 15 green and 0
        /// to 7 blue, so 0xFF0000FF gives opaque blue. The brush is frozen and so read-only;
        /// callers cast graph.foreground back to SolidColorBrush to reuse its colour.
        /// </summary>
        private static SolidColorBrush createFrozenBrush(int a_nColor)
        {
            Color color = Color.FromArgb((byte)((a_nColor >> 24) & 0xFF), (byte)((a_nColor >> 16) & 0xFF), (byte)((a_nColor >> 8) & 0xFF), (byte)((a_nColor) & 0xFF));
            SolidColorBrush brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Returns the position of the first axis dictionary holding the ID, along with its
        /// parameter, so a matching ID in a later dictionary is never reached. When none holds it,
        /// the parameter is null and 0 is returned, so callers must test the parameter rather than
        /// the index.
        /// </summary>
        private int getDiagramParameter(int a_nID, out CDiagramParameter a_diagramParameter)
        {
            int i = 0;
            foreach (var dictionary in m_dataCore.DiagramViewListAxisParameter)
            {
                if (dictionary.TryGetValue(a_nID, out a_diagramParameter))
                {
                    return i;
                }
                ++i;
            }
            a_diagramParameter = null;
            return 0;
        }

        /// <summary>
        /// Maps a graph back to the position of the Y axis whose core equals the graph's yAxeCore
        /// under ==; returns -1 when none matches.
        /// </summary>
        internal int getYAxeIndex(CAxeBoundGraphPanelContent a_axeBoundContent)
        {
            int i = 0;
            foreach (var yAxe in m_ctrlIGfWPF.YAxes)
            {
                if (yAxe.axeCore == a_axeBoundContent.yAxeCore)
                {
                    return i;
                }
                ++i;
            }
            return -1;
        }

    }
}
