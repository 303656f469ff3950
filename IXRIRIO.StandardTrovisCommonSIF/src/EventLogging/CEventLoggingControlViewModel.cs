using IXRIRIO.StandardControls.GUIF;
using ssGUIManager;

namespace IXRIRIO.StandardTrovisCommonSIF.EventLogging
{
    /// <summary>
    /// The state of the event log view: online mode, a running read and its status bar.
    /// </summary>
    public class CEventLoggingControlViewModel : CNotifyPropertyChangedBase
    {
        private bool m_bIsOnlineModeActive;
        private bool m_bIsReading;

        public bool isOnlineModeActive { get { return m_bIsOnlineModeActive; } set { setField(ref m_bIsOnlineModeActive, value, "isOnlineModeActive"); } }
        public bool isReading { get { return m_bIsReading; } set { setField(ref m_bIsReading, value, "isReading"); } }
        public CEventLoggingStatusBarViewModel statusBarViewModel { get; } = new CEventLoggingStatusBarViewModel();

        /// <summary>Tells the bound view that its texts are to be read again.</summary>
        public void updateLanguage()
        {
            raisePropertyChanged(null);
        }
    }
}
