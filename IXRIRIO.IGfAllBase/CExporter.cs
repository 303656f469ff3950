using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.IGfAllBase
{
    public enum TExportDecimalSeparator { POINT, COMMA }
    public enum TExportInvisiblePoints { REMOVE, SKIP }
    public enum TExportXColumns { ONE_COLUMN, APPEND_ALWAYS }

    public class CExportOptions
    {
        public TExportDecimalSeparator decimalSeparator { get; set; }
        public bool hasInvisiblePoints { get; set; }
        public bool hasMoreThanOneGraph { get; set; }
        public bool hasTimeXAxe { get; set; }
        public TExportInvisiblePoints invisiblePoints { get; set; }
        public TExportXColumns XColumns { get; set; }
    }

    /// <summary>One row of a value table: the x value, then the y value of every graph (NaN where a graph has no point at x).</summary>
    public class CDoubleArray
    {
        public CDoubleArray(int a_nCount)
        {
            values = new double[a_nCount];
        }

        public double[] values { get; private set; }
        public double this[int a_nIndex] { get { return values[a_nIndex]; } set { values[a_nIndex] = value; } }
    }

    public static class CValueTableHelper
    {
        /// <summary>
        /// One row per x value found in any of the graphs, in the order the x values first appear;
        /// a_bIsEmptyArray is true when no graph has a point.
        /// </summary>
        public static IList<CDoubleArray> generateRows(IList<IValueTableGraph> a_graphs, out bool a_bIsEmptyArray)
        {
            List<CDoubleArray> rows = new List<CDoubleArray>();
            Dictionary<double, CDoubleArray> rowByX = new Dictionary<double, CDoubleArray>();
            for (int g = 0; g < a_graphs.Count; g++)
            {
                for (int i = 0; i < a_graphs[g].pointCount; i++)
                {
                    IValueTablePoint point = a_graphs[g].getPoint(i);
                    CDoubleArray row;
                    if (!rowByX.TryGetValue(point.x, out row))
                    {
                        row = new CDoubleArray(a_graphs.Count + 1);
                        for (int j = 1; j < row.values.Length; j++)
                            row[j] = double.NaN;
                        row[0] = point.x;
                        rowByX.Add(point.x, row);
                        rows.Add(row);
                    }
                    row[g + 1] = point.y;
                }
            }
            a_bIsEmptyArray = rows.Count == 0;
            return rows;
        }
    }

    /// <summary>Writes value tables into TurboDataSet tables.</summary>
    public class CExporter
    {
        /// <summary>
        /// One table: the x column (named after the x axis), then a column per graph (named after the
        /// graph), a row per entry of a_rows; a missing value is an empty cell.
        /// </summary>
        public void exportXMLOneTableOneXColumn(CTurboDataTable a_table, IList<IValueTableGraph> a_graphs, CExportOptions a_options, IList<CDoubleArray> a_rows)
        {
            NumberFormatInfo format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            if (a_options.decimalSeparator == TExportDecimalSeparator.COMMA)
                format.NumberDecimalSeparator = ",";
            string strXName = a_graphs.Count > 0 && a_graphs[0].xAxeCore != null ? a_graphs[0].xAxeCore.axeName : "X";
            a_table.addColumn(strXName);
            foreach (IValueTableGraph graph in a_graphs)
                a_table.addColumn(graph is CExportGraph ? ((CExportGraph)graph).graphMetaData.graphName : "");
            foreach (CDoubleArray row in a_rows)
            {
                string[] items = row.values.Select(v => double.IsNaN(v) ? "" : v.ToString(format)).ToArray();
                a_table.addRow(items);
            }
        }
    }

    /// <summary>A graph handed to the exporter: its points, its names and its axes.</summary>
    public abstract class CExportGraph : IValueTableGraph
    {
        protected CExportGraph(IGraphMetaData a_graphMetaData, IAxeBound a_axeBound)
        {
            graphMetaData = a_graphMetaData;
            xAxeCore = a_axeBound.xAxeCore;
            yAxeCore = a_axeBound.yAxeCore;
        }

        public IGraphMetaData graphMetaData { get; private set; }
        public IAxeCore xAxeCore { get; set; }
        public IAxeCore yAxeCore { get; set; }
        public abstract int pointCount { get; }
        public abstract IValueTablePoint getPoint(int a_nIndex);
    }

    /// <summary>The visible points of a point/line graph.</summary>
    public class CExportPointLineGraph : CExportGraph
    {
        private readonly List<TGraphPoint> m_points;

        public CExportPointLineGraph(IGfDataCore a_dataCore, IGraphMetaData a_graphMetaData, IAxeBound a_axeBound)
            : base(a_graphMetaData, a_axeBound)
        {
            m_points = a_dataCore.graphPoints.Where(p => p.isVisible).ToList();
        }

        public override int pointCount => m_points.Count;
        public override IValueTablePoint getPoint(int a_nIndex) => m_points[a_nIndex];
    }

    /// <summary>The bars of a bar graph.</summary>
    public class CExportBarGraph : CExportGraph
    {
        private readonly CBarGraphData m_data;

        public CExportBarGraph(CBarGraphData a_data, IGraphMetaData a_graphMetaData, IAxeBound a_axeBound)
            : base(a_graphMetaData, a_axeBound)
        {
            m_data = a_data;
        }

        public override int pointCount => m_data.values.Count;
        public override IValueTablePoint getPoint(int a_nIndex) => m_data.values[a_nIndex];
    }
}
