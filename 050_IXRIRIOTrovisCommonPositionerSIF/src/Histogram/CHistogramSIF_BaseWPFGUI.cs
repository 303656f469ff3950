using System.Windows;
using System.Windows.Controls;
using IXRIRIO.IGfWPF;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TrovisCommonSIF;

namespace IXRIRIO.TrovisCommonPositionerSIF.Histogram
{
    /// <summary>
    /// The view of a histogram SIF: its title and comment over the bars of the chosen set, drawn
    /// against the data core's axes with its grids; the data core calls back when its data,
    /// title or language changed.
    /// </summary>
    public class CHistogramSIF_BaseWPFGUI : CBaseSifWPFGui<CBaseSIFDataCore>, IIGf_GUI_SIFBase
    {
        private TextBlock m_ctrlTitle;
        private TextBlock m_ctrlComment;
        private CIGfWPF m_ctrlGraphPanel;

        protected IIGf_DataCoreBase IGfDataCore
        {
            get { return (IIGf_DataCoreBase)dataCore; }
        }

        private IHistogramArchivSIF_DataCore histogramDataCore
        {
            get { return (IHistogramArchivSIF_DataCore)dataCore; }
        }

        protected override FrameworkElement createGuiObject()
        {
            m_ctrlGraphPanel = new CIGfWPF() { MinWidth = 300, MinHeight = 200 };
            m_ctrlGraphPanel.isLegendAreaVisible = IGfDataCore.isLegendVisible;
            CXAxe axeX = new CXAxe() { axeCore = CAxeCore.createFromIAxeCore(histogramDataCore.axeBound.xAxeCore) };
            CYAxe axeY = new CYAxe() { axeCore = CAxeCore.createFromIAxeCore(histogramDataCore.axeBound.yAxeCore) };
            m_ctrlGraphPanel.XAxes.Add(axeX);
            m_ctrlGraphPanel.YAxes.Add(axeY);
            foreach (CGridInfo gridInfo in IGfDataCore.gridInfos)
                m_ctrlGraphPanel.backgroundMainGraphPanel.Children.Add(new CGrid() { xAxeCore = axeX.axeCore, yAxeCore = axeY.axeCore, gridMetaData = gridInfo.gridMetaData });
            m_ctrlGraphPanel.foregroundMainGraphPanel.Children.Add(new CBarGraph() { xAxeCore = axeX.axeCore, yAxeCore = axeY.axeCore, graphMetaData = histogramDataCore.graphMetaData, barGraphData = histogramDataCore.barGraphData });

            m_ctrlTitle = new TextBlock() { FontSize = 14, Margin = new Thickness(5), TextAlignment = TextAlignment.Center };
            m_ctrlComment = new TextBlock() { Margin = new Thickness(5), TextWrapping = TextWrapping.Wrap };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(m_ctrlTitle, Dock.Top);
            DockPanel.SetDock(m_ctrlComment, Dock.Bottom);
            panel.Children.Add(m_ctrlTitle);
            panel.Children.Add(m_ctrlComment);
            panel.Children.Add(m_ctrlGraphPanel);
            updateTitleAndComment();
            return panel;
        }

        public virtual void updateValueTable()
        {
            m_ctrlGraphPanel?.InvalidateVisual();
        }

        public virtual void updateShadeMarks()
        {
        }

        public virtual void updateTitleAndComment()
        {
            if (m_ctrlTitle == null)
                return;
            m_ctrlTitle.Text = IGfDataCore.title;
            m_ctrlComment.Text = IGfDataCore.comment;
        }

        public virtual void onLanguageChanged()
        {
            m_ctrlGraphPanel?.updateLanguage();
            updateTitleAndComment();
        }
    }
}
