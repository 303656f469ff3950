using System.Collections.ObjectModel;
using IXRIRIO.GARNOTEC;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// One bar: it stands on x and reaches from 0 to y.
    /// </summary>
    public class TBarGraphValue : IValueTablePoint
    {
        public double x { get; set; }
        public double y { get; set; }
    }

    public class CBarGraphData : CNotifyingMetaData
    {
        private ObservableCollection<TBarGraphValue> m_values = new ObservableCollection<TBarGraphValue>();
        private string m_strBorderColor = "0xFF000000";

        public ObservableCollection<TBarGraphValue> values { get { return m_values; } set { setField(ref m_values, value, "values"); } }
        public string borderColor { get { return m_strBorderColor; } set { setField(ref m_strBorderColor, value, "borderColor"); } }
    }

    /// <summary>
    /// A text placed at a point in axis values.
    /// </summary>
    public class CAxeBoundTextData : CNotifyingMetaData
    {
        private string m_strText = "";
        private TPoint m_point;
        private double m_fFontSize = 12.0;
        private string m_strFontFamily = "Segoe UI";
        private string m_strColor = "0xFF000000";
        private bool m_bAnchorBottom;
        private double m_fRotationAngle;
        private bool m_bAvoidClipping;
        private string m_strToolTip;

        public string text { get { return m_strText; } set { setField(ref m_strText, value, "text"); } }
        public TPoint point { get { return m_point; } set { setField(ref m_point, value, "point"); } }
        public double fontSize { get { return m_fFontSize; } set { setField(ref m_fFontSize, value, "fontSize"); } }
        public string fontFamily { get { return m_strFontFamily; } set { setField(ref m_strFontFamily, value, "fontFamily"); } }
        public string color { get { return m_strColor; } set { setField(ref m_strColor, value, "color"); } }
        public bool anchorBottom { get { return m_bAnchorBottom; } set { setField(ref m_bAnchorBottom, value, "anchorBottom"); } }
        public double rotationAngle { get { return m_fRotationAngle; } set { setField(ref m_fRotationAngle, value, "rotationAngle"); } }
        public bool avoidClipping { get { return m_bAvoidClipping; } set { setField(ref m_bAvoidClipping, value, "avoidClipping"); } }
        public string toolTip { get { return m_strToolTip; } set { setField(ref m_strToolTip, value, "toolTip"); } }
    }

    /// <summary>
    /// A rectangle between two points in axis values, filled with a gradient from startColor to
    /// endColor running at colorAngle degrees (0: left to right, 90: top to bottom); with isLine
    /// only the line from startPoint to endPoint is drawn, in startColor.
    /// </summary>
    public class CShadeBlockData : CNotifyingMetaData
    {
        private TPoint m_startPoint;
        private TPoint m_endPoint;
        private string m_strStartColor = "0xFF000000";
        private string m_strEndColor = "0xFF000000";
        private double m_fColorAngle;
        private bool m_bIsLine;

        public TPoint startPoint { get { return m_startPoint; } set { setField(ref m_startPoint, value, "startPoint"); } }
        public TPoint endPoint { get { return m_endPoint; } set { setField(ref m_endPoint, value, "endPoint"); } }
        public string startColor { get { return m_strStartColor; } set { setField(ref m_strStartColor, value, "startColor"); } }
        public string endColor { get { return m_strEndColor; } set { setField(ref m_strEndColor, value, "endColor"); } }
        public double colorAngle { get { return m_fColorAngle; } set { setField(ref m_fColorAngle, value, "colorAngle"); } }
        public bool isLine { get { return m_bIsLine; } set { setField(ref m_bIsLine, value, "isLine"); } }
    }
}
