using IXRIRIO.StandardTrovisCommonSIF.EventLogging;
using ssGUIManager;

namespace IXRIRIO.StandardControls.GUIF
{
    /// <summary>
    /// The status bar of the event log view: the read progress, whether it failed, and a message.
    /// </summary>
    public class CEventLoggingStatusBarViewModel : CNotifyPropertyChangedBase
    {
        private int m_nProgressBarValue;
        private bool m_bProgressBarError;
        private EventLoggingStatusBarArbitraryMessages m_arbitraryEnum;

        public int progressBarValue { get { return m_nProgressBarValue; } set { setField(ref m_nProgressBarValue, value, "progressBarValue"); } }
        public bool progressBarError { get { return m_bProgressBarError; } set { setField(ref m_bProgressBarError, value, "progressBarError"); } }

        public EventLoggingStatusBarArbitraryMessages arbitraryEnum { get { return m_arbitraryEnum; } set { setField(ref m_arbitraryEnum, value, "arbitraryEnum"); } }
    }
}
