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
    public class CHistogramSIF_BaseWPFGUI : CIGfSIF_BaseWPFGUI<CBaseSIFDataCore>
    {
        private IHistogramArchivSIF_DataCore histogramDataCore
        {
            get { return (IHistogramArchivSIF_DataCore)dataCore; }
        }

        protected override void fillGraphPanel(CIGfWPF a_graphPanel)
        {
            CXAxe axeX = new CXAxe() { axeCore = CAxeCore.createFromIAxeCore(histogramDataCore.axeBound.xAxeCore) };
            CYAxe axeY = new CYAxe() { axeCore = CAxeCore.createFromIAxeCore(histogramDataCore.axeBound.yAxeCore) };
            a_graphPanel.XAxes.Add(axeX);
            a_graphPanel.YAxes.Add(axeY);
            foreach (CGridInfo gridInfo in IGfDataCore.gridInfos)
                a_graphPanel.backgroundMainGraphPanel.Children.Add(new CGrid() { xAxeCore = axeX.axeCore, yAxeCore = axeY.axeCore, gridMetaData = gridInfo.gridMetaData });
            a_graphPanel.foregroundMainGraphPanel.Children.Add(new CBarGraph() { xAxeCore = axeX.axeCore, yAxeCore = axeY.axeCore, graphMetaData = histogramDataCore.graphMetaData, barGraphData = histogramDataCore.barGraphData });
        }
    }
}
