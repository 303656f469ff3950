using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.StandardTrovisCommonSIF;

namespace IXRIRIO.TrovisCommonPositionerSIF.Histogram
{
    /// <summary>
    /// A histogram data core as its view uses it: the bars of the chosen set, their axes, and the
    /// choice of archive and set.
    /// </summary>
    public interface IHistogramArchivSIF_DataCore : IIGf_DataCoreBase
    {
        CBarGraphData barGraphData { get; }
        IGraphMetaData graphMetaData { get; }
        CAxeBound axeBound { get; }
        int archivCount { get; }
        string getArchivName(int a_nIndex);
        void setArchivIndex(int a_nIndex);
        int archivSetCount { get; }
        void setArchivSetIndex(int a_nIndex);
        string getArchivSetName(int a_nIndex);
    }

    /// <summary>
    /// The export interface of a histogram SIF (getExportInterface): every histogram it holds.
    /// </summary>
    public interface IMultiHistogramExportData
    {
        IList<IExportSingleHistogramData> histograms { get; }
    }

    /// <summary>
    /// One exported histogram: its name, its axis names and a parameter per interval, named after
    /// the interval.
    /// </summary>
    public interface IExportSingleHistogramData
    {
        string histogramName { get; }
        string xAxeName { get; }
        string yAxeName { get; }
        KeyValuePair<string, IBaseValueParameter>[] values { get; }
    }
}
