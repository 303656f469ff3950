using System.ComponentModel;

namespace IXRIRIO.IGfAllBase
{
    public enum DashStyle
    {
        solid,
        dots,
        dashes,
        dashes_dots
    }

    /// <summary>
    /// The marks drawn at the points of a point graph.
    /// </summary>
    public enum TDrawPointStyles
    {
        None,
        DPS_circle,
        DPS_upTriangle,
        DPS_rightTriangle,
        DPS_diamond,
        DPS_downTriangle,
        DPS_rect,
        DPS_leftTriangle,
        DPS_plus,
        DPS_x,
        DPS_star,
        Point,
        Cross,
        PointAndCross,
        BrokenLine
    }

    /// <summary>
    /// What a graph shows besides its data, kept without a GUI so a module can describe its graphs
    /// and a view can bind to them.
    /// </summary>
    public interface IGraphMetaData
    {
        string graphName { get; set; }
        string graphShortName { get; set; }
        string fixedXFormatString { get; set; }
        string fixedYFormatString { get; set; }
        /// <summary>
        /// "0xAARRGGBB".
        /// </summary>
        string color { get; set; }
        bool isVisible { get; set; }
    }

    /// <summary>
    /// Base of the metadata classes: raises PropertyChanged when a setter changes a value.
    /// </summary>
    public abstract class CNotifyingMetaData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void setField<T>(ref T a_field, T a_value, string a_strName)
        {
            if (Equals(a_field, a_value))
                return;
            a_field = a_value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strName));
        }
    }

    public class CGraphMetaData : CNotifyingMetaData, IGraphMetaData
    {
        private string m_strGraphName = "";
        private string m_strGraphShortName = "";
        private string m_strFixedXFormatString = "0.0";
        private string m_strFixedYFormatString = "0.0";
        private string m_strColor = "0xFF000000";
        private bool m_bIsVisible = true;

        public string graphName { get { return m_strGraphName; } set { setField(ref m_strGraphName, value, "graphName"); } }
        public string graphShortName { get { return m_strGraphShortName; } set { setField(ref m_strGraphShortName, value, "graphShortName"); } }
        public string fixedXFormatString { get { return m_strFixedXFormatString; } set { setField(ref m_strFixedXFormatString, value, "fixedXFormatString"); } }
        public string fixedYFormatString { get { return m_strFixedYFormatString; } set { setField(ref m_strFixedYFormatString, value, "fixedYFormatString"); } }
        public string color { get { return m_strColor; } set { setField(ref m_strColor, value, "color"); } }
        public bool isVisible { get { return m_bIsVisible; } set { setField(ref m_bIsVisible, value, "isVisible"); } }
    }

    public class CLineGraphMetaData : CNotifyingMetaData
    {
        private DashStyle m_dashStyle = DashStyle.solid;

        public DashStyle dashStyle { get { return m_dashStyle; } set { setField(ref m_dashStyle, value, "dashStyle"); } }
    }

    public class CGridMetaData : CNotifyingMetaData
    {
        private bool m_bShowXGrid = true;
        private bool m_bShowYGrid = true;
        private string m_strColor = "0xFFD3D3D3";

        public bool showXGrid { get { return m_bShowXGrid; } set { setField(ref m_bShowXGrid, value, "showXGrid"); } }
        public bool showYGrid { get { return m_bShowYGrid; } set { setField(ref m_bShowYGrid, value, "showYGrid"); } }
        public string color { get { return m_strColor; } set { setField(ref m_strColor, value, "color"); } }
    }
}
