using IXRIRIO.GARNOTEC;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// One graph of a value table SIF: its look, its axes, its points and where in the device its
    /// x and y values are read (communication IDs, data types, byte order and read chunk sizes).
    /// </summary>
    public class CValueTableGraphInfo
    {
        public enum DataType { BYTE, WORD, INT16, DWORD, INT32, FLOAT32 }
        /// <summary>CONST: x is offset + index * increment; else x values are read like y values.</summary>
        public enum XValuesType { CONST, READ }
        public enum ByteOrder { Intel, Motorola }

        public CGraphMetaData graphMetaData { get; set; } = new CGraphMetaData();
        public CAxeBound axeBound { get; set; } = new CAxeBound();
        public CSimpleDataCore dataCore { get; set; }

        public int parameterCount { get; set; }
        public XValuesType xValuesType { get; set; }
        public double xValuesOffset { get; set; }
        public double xValuesInc { get; set; }

        public int[] XParameterIDs { get; set; }
        public string[] XCommIDs { get; set; }
        public DataType dataTypeX { get; set; }
        public double convertFactorX { get; set; } = 1.0;
        public ByteOrder byteOrderX { get; set; }
        public int maxParametersPerReadX { get; set; }
        /// <summary>Index of the first parameter that takes the x values, or -1.</summary>
        public int arrayParameterX { get; set; } = -1;

        public int[] YParameterIDs { get; set; }
        public string[] YCommIDs { get; set; }
        public DataType dataTypeY { get; set; }
        public double convertFactorY { get; set; } = 1.0;
        public ByteOrder byteOrderY { get; set; }
        public int maxParametersPerReadY { get; set; }
        public int arrayParameterY { get; set; } = -1;
    }

    public enum TLineConnectStyle { Direct, Steps }

    public class CPointLineGraphMetaData : CNotifyingMetaData
    {
        private string m_strDrawPointColor = "";
        private TLineConnectStyle m_lineConnectStyle;
        private TDrawPointStyles m_drawPointStyle;

        public string drawPointColor { get { return m_strDrawPointColor; } set { setField(ref m_strDrawPointColor, value, "drawPointColor"); } }
        public TLineConnectStyle lineConnectStyle { get { return m_lineConnectStyle; } set { setField(ref m_lineConnectStyle, value, "lineConnectStyle"); } }
        public TDrawPointStyles drawPointStyle { get { return m_drawPointStyle; } set { setField(ref m_drawPointStyle, value, "drawPointStyle"); } }
    }

    /// <summary>A value table graph drawn as points and lines.</summary>
    public class CPointLineGraphInfo : CValueTableGraphInfo
    {
        public CLineGraphMetaData lineGraphMetaData { get; set; } = new CLineGraphMetaData();
        public CPointLineGraphMetaData pointLineGraphMetaData { get; set; } = new CPointLineGraphMetaData();
    }

    /// <summary>A block between two points, filled with a gradient from startColor to endColor.</summary>
    public class CShadeBlockData
    {
        public string startColor { get; set; }
        public string endColor { get; set; }
        public TPoint startPoint { get; set; }
        public TPoint endPoint { get; set; }
        /// <summary>Angle of the gradient in degrees (0: left to right, 90: top to bottom).</summary>
        public double colorAngle { get; set; }
    }

    /// <summary>
    /// A shaded area of a graph beyond a limit, with the limit's line and its text.
    /// </summary>
    public class CShadeMarkInfo
    {
        public CAxeBound axeBound { get; set; } = new CAxeBound();
        public CShadeBlockData shadeBlockData { get; set; } = new CShadeBlockData();
        public CShadeBlockData lineShadeBlockData { get; set; } = new CShadeBlockData();
        public CAxeBoundTextData textData { get; set; } = new CAxeBoundTextData();
    }
}
