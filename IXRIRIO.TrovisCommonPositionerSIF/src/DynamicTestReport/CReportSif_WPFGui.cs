using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using IXRIRIO.TermResolver;
using IXRIRIO.TrovisCommonSIF;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    class CReportSif_WPFGUI : CBaseSifWPFGui<CReportSif>, IReportSIF_GUI
    {

        //reference to reportDynamicTest dataview with programmatically hidden widgets
        IXRIRIO.TrovisCommonSIF.CMultiGraphManagerControl m_ctrlReportView;

        //reference to the reportOverview for callback and indications to update the view
        private CReportOverview m_ReportOverview;

        //reference to the diagramview for callback and indications to update the view
        private CReportDiagramView m_ReportDiagramView;

        //hold the current list with all possible report test diagram parameter
        private CBaseValueResolver m_valueResolver;

        #region print methods

        /// <summary>
        /// dynamic sizing of resulting print
        /// </summary>
        /// <returns></returns>
        public override object getMinPrintSize()
        {
            // Builds the same layout as print only to find its minimum size; the panel is
            // measured without limit and its desired size is returned.
            DockPanel printDockPanel = new DockPanel();

            //------------------------------------------------
            //overview control
            //------------------------------------------------
            //create border
            Border overviewControlBorder = new Border
            {
                Margin = new Thickness(5.0),
                Padding = new Thickness(5.0),
                BorderThickness = new Thickness(1.0),
                BorderBrush = Brushes.Black,
                Background = Brushes.White,
                MinWidth = 600.0,
                MinHeight = 30.0,
            };
            DockPanel.SetDock(overviewControlBorder, Dock.Top);

            //create overview control
            CReportOverview ReportOverview = new CReportOverview(dataCore, dataCore.ModuleDirectory);
            overviewControlBorder.Child = ReportOverview.createView();
            //update the data
            ReportOverview.updateOverview(dataCore.reports);

            printDockPanel.Children.Add(overviewControlBorder);

            //------------------------------------------------
            //generic report detail control
            //------------------------------------------------

            //create the report data control
            CMultiGraphManagerControl ctrlReportView = new CMultiGraphManagerControl();

            //create border
            Border ctrlReportViewBorder = new Border
            {
                Margin = new Thickness(5.0),
                Padding = new Thickness(5.0),
                BorderThickness = new Thickness(1.0),
                BorderBrush = Brushes.Black,
                Background = Brushes.White,
                MinWidth = 600.0,
                MinHeight = 100.0,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };

            //add ctrlReportView
            ctrlReportViewBorder.Child = ctrlReportView;
            DockPanel.SetDock(ctrlReportViewBorder, Dock.Top);

            ctrlReportView.loadFromDataModel(dataCore.ReportViewDataModel.mainTable
                , new CBaseValueResolver(dataCore.ReportViewDataModel.rm, dataCore.ReportViewLinkResolver)
                , dataCore.ReportViewLinkResolver
                , dataCore.ModuleDirectory);

            printDockPanel.Children.Add(ctrlReportViewBorder);

            //------------------------------------------------
            //diagram
            //------------------------------------------------
            Border newBorder = new Border
            {
                Margin = new Thickness(5.0),
                BorderThickness = new Thickness(1.0),
                BorderBrush = Brushes.Black,
            };

            CReportDiagramView ReportDiagramView = new CReportDiagramView();
            // The diagram is rebuilt from dataCore here; print instead copies the on-screen
            // diagram.
            newBorder.Child = ReportDiagramView.createDiagram(dataCore);

            //turn off the toolbar to make more space and want the accessability for the client
            (ReportDiagramView.DiagramViewCtrl.toolbar).Visibility = Visibility.Collapsed;

            printDockPanel.Children.Add(newBorder);

            //------------------------------------------------

            printDockPanel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return printDockPanel.DesiredSize;
        }

        /// <summary>
        /// This method creates the principle report layout for printing
        /// </summary>
        /// <param name="a_graphics"></param>
        /// <param name="a_Rect"></param>
        public override void print(object a_graphics, object a_Rect)
        {
            DrawingContext drawArea = (DrawingContext)a_graphics;
            DockPanel printDockPanel = new DockPanel();

            //------------------------------------------------
            //overview control
            //------------------------------------------------
            //create border
            Border overviewControlBorder = new Border
            {
                Margin = new Thickness(5.0),
                Padding = new Thickness(5.0),
                BorderThickness = new Thickness(1.0),
                BorderBrush = Brushes.Black,
                Background = Brushes.White,
                MinWidth = 600.0,
                MinHeight = 30.0,
            };
            DockPanel.SetDock(overviewControlBorder, Dock.Top);

            //create overview control
            CReportOverview ReportOverview = new CReportOverview(dataCore, dataCore.ModuleDirectory);
            overviewControlBorder.Child = ReportOverview.createView();
            //update the data
            ReportOverview.updateOverview(dataCore.reports);

            printDockPanel.Children.Add(overviewControlBorder);

            //------------------------------------------------
            //generic report detail control
            //------------------------------------------------

            //create the report data control
            CMultiGraphManagerControl ctrlReportView = new CMultiGraphManagerControl();

            //create border
            Border ctrlReportViewBorder = new Border
            {
                Margin = new Thickness(5.0),
                Padding = new Thickness(5.0),
                BorderThickness = new Thickness(1.0),
                BorderBrush = Brushes.Black,
                Background = Brushes.White,
                MinWidth = 600.0,
                MinHeight = 100.0,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };

            //add ctrlReportView
            ctrlReportViewBorder.Child = ctrlReportView;
            DockPanel.SetDock(ctrlReportViewBorder, Dock.Top);

            ctrlReportView.loadFromDataModel(dataCore.ReportViewDataModel.mainTable
                , new CBaseValueResolver(dataCore.ReportViewDataModel.rm, dataCore.ReportViewLinkResolver)
                , dataCore.ReportViewLinkResolver
                , dataCore.ModuleDirectory);

            printDockPanel.Children.Add(ctrlReportViewBorder);

            //------------------------------------------------
            //diagram
            //------------------------------------------------
            Border newBorder = new Border
            {
                Margin = new Thickness(5.0),
                BorderThickness = new Thickness(1.0),
                BorderBrush = Brushes.Black,
            };

            CReportDiagramView printDiagramCtrl = new CReportDiagramView();

            //-----
            CIGfWPF printGraphControl = new CIGfWPF();

            printGraphControl.toolbar.Visibility = Visibility.Collapsed;
            //we must generate a new titleElement, because a framework element can only have one parent!
            printGraphControl.titleElement = new TextBlock() { Text = ((TextBlock)m_ReportDiagramView.DiagramViewCtrl.titleElement).Text, FontSize = ((TextBlock)m_ReportDiagramView.DiagramViewCtrl.titleElement).FontSize, Margin = ((TextBlock)m_ReportDiagramView.DiagramViewCtrl.titleElement).Margin, TextAlignment = ((TextBlock)m_ReportDiagramView.DiagramViewCtrl.titleElement).TextAlignment };

            //add legendElement

            printGraphControl.legendAreaStackPanel.Children.Add(new Border() { Height = 50.0 });

            //copy x axes
            CXAxe tempAxe;

            tempAxe = new CXAxe();
            tempAxe.keepScalesSmall = false;
            // Only the first X axis is copied, and every printed graph is bound to it.
            tempAxe.axeCore = CAxeCore.createFromIAxeCore(m_ReportDiagramView.DiagramViewCtrl.XAxes[0].axeCore);
            tempAxe.axeScrollMode = TAxeScrollMode.__none;
            printGraphControl.XAxes.Add(tempAxe);

            //copy y axes
            CYAxe tempYAxe;
            foreach (CYAxe currentYAxe in m_ReportDiagramView.DiagramViewCtrl.YAxes)
            {
                tempYAxe = new CYAxe();
                tempYAxe.axeCore = CAxeCore.createFromIAxeCore(currentYAxe.axeCore);
                // Scrolling is turned off so the printed axes keep their copied range.
                tempYAxe.axeScrollMode = TAxeScrollMode.__none;
                tempYAxe.yAxePlacement = currentYAxe.yAxePlacement;
                tempYAxe.keepScalesSmall = true;
                printGraphControl.YAxes.Add(tempYAxe);
            }

            //add foreground graphs

            int i;
            //--
            i = 0;
            // The graphs on screen are expected in the order parameter by active report, so
            // Children[i] lines up with this loop; a different count or order shows the wrong
            // graph or fails.
            foreach (CDiagramParameter diagramParameterTestStatus in dataCore.DiagramViewListAxisParameter[0].Values)
            {
                for (int k = 0; k < dataCore.ActiveReportsCount; k++)
                {

                    CPointLineGraph pointLineGraph = (CPointLineGraph)(m_ReportDiagramView.DiagramViewCtrl.foregroundMainGraphPanel.Children[i]);
                    //create pointLineGraph
                    CPointLineGraph newGraph = new CPointLineGraph();

                    //assign graph parameter
                    newGraph.legendItemType = typeof(CPointLineGraphSimpleLegendItem);
                    newGraph.foreground = pointLineGraph.foreground;
                    newGraph.drawPointColor = pointLineGraph.drawPointColor;
                    newGraph.drawPointStyle = pointLineGraph.drawPointStyle;
                    newGraph.dashStyle = pointLineGraph.dashStyle;
                    newGraph.graphName = pointLineGraph.graphName;
                    newGraph.graphShortName = pointLineGraph.graphShortName;
                    // The graph data is shared with the on-screen graph and not copied.
                    newGraph.dataCore = pointLineGraph.dataCore;

                    //bind x and y axe
                    newGraph.xAxeCore = printGraphControl.XAxes[0].axeCore;
                    // Each printed graph keeps the Y axis index of its on-screen graph, which
                    // works because the Y axes were copied in the same order.
                    newGraph.yAxeCore = printGraphControl.YAxes[m_ReportDiagramView.getYAxeIndex(pointLineGraph)].axeCore;

                    //add graph to current graph control
                    printGraphControl.foregroundMainGraphPanel.Children.Add(newGraph);
                    i++;
                }

            }


            //-----
            newBorder.Child = printGraphControl;
            printDockPanel.Children.Add(newBorder);

            //------------------------------------------------

            //reduce the size of printDockPanel so the print will be correct if the print size given from outside is differnt from the diagram min size
            printDockPanel.Width = ((Rect)a_Rect).Width;
            printDockPanel.Height = ((Rect)a_Rect).Height;

            // Measure and Arrange run by hand because this panel is never shown, so WPF would not
            // lay it out by itself.
            printDockPanel.Measure(((Rect)a_Rect).Size);
            printDockPanel.Arrange(new Rect(((Rect)a_Rect).Size));
            printDockPanel.InvalidateVisual();
            printDockPanel.UpdateLayout();

            //pack the panel in a visual brush
            VisualBrush printBrush = new VisualBrush(new Viewbox()
            {
                Width = ((Rect)a_Rect).Width,
                Height = ((Rect)a_Rect).Height,
                Child = printDockPanel
            })
            {
                // No stretching keeps the laid-out panel at its size, anchored top left in the
                // target rectangle.
                Stretch = Stretch.None,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top
            };

            //modify the sizing behaviour
            printBrush.ViewboxUnits = BrushMappingMode.Absolute;
            // An absolute viewbox equal to the print rectangle maps the panel one to one onto the
            // page.
            printBrush.Viewbox = (Rect)a_Rect;

            //render the visual brush to the drawing context
            drawArea.DrawRectangle(printBrush, null, (Rect)a_Rect);

        }



        #endregion

        /// <summary>
        /// updating the language for int wpf controls
        /// </summary>
        /// <param name="a_strLanguage"></param>
        public void updateLanguage(String a_strLanguage)
        {
            //update the report details view control
            if (m_ctrlReportView != null)
            {
                // Both views are null until createGuiObject has run.
                m_ctrlReportView.rebuildContent();
            }

            //update the diagram via given data model
            if (m_ReportDiagramView != null)
            {
                // Raising the update event after setting the language redraws the diagram with the
                // new labels.
                m_ReportDiagramView.DiagramViewCtrl.language =
                    a_strLanguage;
                dataCore.WM_UpdateEvent.Invoke(EventArgs.Empty, dataCore);
            }
        }

        /// <summary>
        /// Optimizes the Overview interface for new report count or other single changes
        /// </summary>
        /// <param name="a_reports"></param>
        public void updateOverview(System.Collections.ObjectModel.ObservableCollection<CReportData> a_reports)
        {
            m_ReportOverview.updateOverview(a_reports);
        }

        /// <summary>
        /// Optimizes the report view gui after report load done
        /// </summary>
        public void updateReportView()
        {
            // The data model is loaded once on the first report load; later loads only refresh the
            // content.
            if (m_valueResolver == null)
            {
                m_valueResolver = new CBaseValueResolver(dataCore.ReportViewDataModel.rm, dataCore.ReportViewLinkResolver);
                m_ctrlReportView.loadFromDataModel(dataCore.ReportViewDataModel.mainTable
                ,
                 m_valueResolver
                ,
                 dataCore.ReportViewLinkResolver
                , dataCore.ModuleDirectory);
            }
            else
            {
                m_ctrlReportView.updateContent();
            }
        }

        /// <summary>
        /// Change the ordinate axis of every graph for the common parameter set
        /// </summary>
        /// <param name="a_tableOfCurrentReportIndex"></param>
        public void updateDiagramView(int[] a_tableOfCurrentReportIndex)
        {
            m_ReportDiagramView.updateDiagramView(a_tableOfCurrentReportIndex);
        }

        /// <summary>
        /// Hides every Y axis except the first, which needs at least one Y axis.
        /// </summary>
        public void resetDiagramView()
        {
            foreach (CYAxe currentYAxe in m_ReportDiagramView.DiagramViewCtrl.YAxes)
            {
                currentYAxe.Visibility = Visibility.Collapsed;
            }
            m_ReportDiagramView.DiagramViewCtrl.YAxes[0].Visibility = Visibility.Visible;
        }



        /// <summary>
        /// Creates the view with overview, report details and diagram inside a scroll viewer
        /// </summary>
        /// <returns></returns>
        protected override System.Windows.FrameworkElement createGuiObject()
        {
            DockPanel wpfDockPanel = new DockPanel();

            m_ReportOverview = new CReportOverview(dataCore, dataCore.ModuleDirectory);
            //create the border for the report overview
            Border overviewControlBorder = new Border
            {
                Margin = new Thickness(5.0),
                Padding = new Thickness(5.0),
                BorderThickness = new Thickness(1.0),
                BorderBrush = Brushes.Black,
                Background = Brushes.LightGray,
                MinWidth = 600.0,
                MinHeight = 30.0
            };
            overviewControlBorder.Child = m_ReportOverview.createView();

            DockPanel.SetDock(overviewControlBorder, Dock.Top);

            wpfDockPanel.Children.Add(overviewControlBorder);

            //add the common report detail control
            m_ctrlReportView = new CMultiGraphManagerControl()
            {
                appRemoteControl = dataCore.applicationRemoteControl,
            };

            Border ctrlReportViewBorder = new Border
            {
                Margin = new Thickness(5.0),
                Padding = new Thickness(5.0),
                BorderThickness = new Thickness(1.0),
                BorderBrush = Brushes.Black,
                Background = Brushes.LightGray,
                MinWidth = 600.0,
                MinHeight = 100.0,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            ctrlReportViewBorder.Child = m_ctrlReportView;

            DockPanel.SetDock(ctrlReportViewBorder, Dock.Top);

            wpfDockPanel.Children.Add(ctrlReportViewBorder);
            var diagramBorder = new Border
                                {
                                    Margin = new Thickness(5.0),
                                    BorderThickness = new Thickness(1.0),
                                    BorderBrush = Brushes.Black
                                };

            //add the common report diagram control
            m_ReportDiagramView = new CReportDiagramView();
            diagramBorder.Child = m_ReportDiagramView.createDiagram(dataCore);

            wpfDockPanel.Children.Add(diagramBorder);

            //create the outer parent to handle overflow with an scrollviewer
            var scroll = new ScrollViewer()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = wpfDockPanel
            };

            return scroll;
        }


    }
}
