using System.ComponentModel;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// The zoom of all texts and controls, 1 being normal size. The constructor is private, so
    /// globalZoomFactor is the only instance.
    /// </summary>
    public class CZoomFactor : INotifyPropertyChanged
    {
        CZoomFactor()
        {
        }

        double m_fZoomFactor = 1.0;

        public double zoomFactor
        {
            get
            {
                return m_fZoomFactor;
            }
            set
            {
                if (m_fZoomFactor != value)
                {
                    m_fZoomFactor = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("zoomFactor"));
                }
            }
        }

        /// <summary>
        /// True when the process scales by itself per monitor; the zoom is then not to be changed.
        /// </summary>
        public bool isPerMonitorDPIAware { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public readonly static CZoomFactor globalZoomFactor = new CZoomFactor();
    }
}
