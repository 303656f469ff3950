/*
 * Dialog for choosing a device connection: either a serial port picked from a combo box of display
 * names or, when IP settings are given, a host and port combined with an IP prefix. One
 * constructor takes a known connection list. The other starts with the controls disabled, fetches
 * the list on a thread-pool worker and fills the combo box on the UI thread. Both run init before
 * initConnections, because initConnections reads the IP prefix that init stores. The detect button
 * starts a thread that tries each connection through the shared client connection, restores the
 * previous one and reports back through the dispatcher; the window refuses to close while that
 * thread runs.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;

using System.Threading;

namespace IXRIRIO.SdcBaseGUI
{
    /// <summary>
    /// Interaction logic for CComConnectionDlg.xaml
    /// </summary>
    public partial class CCOMConnectionDlg : Window
    {
        /// <summary>
        /// Translates the window's controls and supplies the error, check, found and not-found
        /// texts.
        /// </summary>
        private CWPFLanguageResourceManager m_rm;

        /// <summary>
        /// Shared with the caller: the OK handler writes the chosen connection string into it, and
        /// detection changes it temporarily before restoring it.
        /// </summary>
        private IClientConnection m_ClientConnection;

        /// <summary>
        /// Non-null from the detect click until the worker's last step; Window_Closing uses this to
        /// refuse closing.
        /// </summary>
        private Thread m_detectThread = null;
        /// <summary>
        /// Written by the detect cancel button on the UI thread and polled by the detect thread
        /// before each port; volatile so the worker sees the change.
        /// </summary>
        private volatile bool m_bTerminated = false;

        /// <summary>
        /// Parallel arrays: index i of m_strConnections is the connection string whose label is
        /// index i of m_strConnectionsDisplayName.
        /// </summary>
        String[] m_strConnections = null;
        String[] m_strConnectionsDisplayName = null;
        /// <summary>
        /// Prefix that marks an IP connection string; it stays null when no IP settings were
        /// passed, which makes the dialog serial-only.
        /// </summary>
        String m_strIPHeader = null;

        public CCOMConnectionDlg(IClientConnection a_ClientConnection, CWPFLanguageResourceManager a_rm,
            String[] a_strConnections, string[] a_strConnectionDisplayNames, int a_nShowCount, 
            bool a_bDetectAvailable, String[] a_strBaudRates, int a_nBaudRateIndex, CIPSettings a_ipSettings = null)
        {
            InitializeComponent();
            init(a_ClientConnection, a_rm, a_bDetectAvailable, a_strBaudRates, a_nBaudRateIndex, a_ipSettings);
            // Must come after init so that m_strIPHeader is already set when the current
            // connection is parsed.
            initConnections(a_strConnections, a_strConnectionDisplayNames, a_nShowCount);
        }

        /// <summary>
        /// Stores the connection arrays, lists the first a_nShowCount display names and preselects
        /// the current connection. Entries beyond a_nShowCount are not listed but still serve name
        /// lookups and detection, which walks the whole array.
        /// </summary>
        private void initConnections(String[] a_strConnections, string[] a_strConnectionDisplayNames, int a_nShowCount)
        {
            m_strConnectionsDisplayName = a_strConnectionDisplayNames;
            m_strConnections = a_strConnections;

            m_ctrlOKButton.IsEnabled = true;
            m_ctrlDetectButton.IsEnabled = true;

            // For example, with five connections and a count of 3, the last two are not offered in
            // the combo box but are still tried by detection.
            for (int nIndex = 0; nIndex < a_nShowCount; nIndex++)
            {
                m_ctrlCOMComboBox.Items.Add(m_strConnectionsDisplayName[nIndex]);
            }

            // Lookups pair the two arrays by index, so their lengths must match.
            if (a_strConnectionDisplayNames.Length != a_strConnections.Length)
            {
                throw new ArgumentException("Die Anzahl von a_strConnectionDisplayNames und a_strConnections muss gleich sein.");
            }

            // The count may range from 0 up to the number of display names.
            if (a_nShowCount < 0 || a_nShowCount > a_strConnectionDisplayNames.Length)
            {
                throw new ArgumentException("a_nShowCount darf nicht < 0 sein und nicht > a_strConnections");
            }


            // Without an IP prefix, the current connection string is shown through its display
            // label, or as-is if it is not in the list.
            if (m_strIPHeader == null)
            {
                m_ctrlCOMComboBox.Text = getDisplayName(m_ClientConnection.connection);
            }
            else
            {
                if (m_ClientConnection.connection.StartsWith(m_strIPHeader))
                {
                    m_ctrlIPRadioButton.IsChecked = true;
                    String ipData = m_ClientConnection.connection.Substring(m_strIPHeader.Length);
                    int nColonPos = ipData.LastIndexOf(':');
                    int nPort = int.Parse(ipData.Substring(nColonPos + 1));

                    m_ctrlIPTextBlock.Text = ipData.Substring(0, nColonPos);
                    m_ctrlIPPortSlider.Value = nPort;
                }
                else m_ctrlCOMComboBox.Text = getDisplayName(m_ClientConnection.connection);
            }
        }

        /// <summary>
        /// Used when the connection list is not known yet: the combo box, OK and detect buttons
        /// stay disabled, and a wait animation shows until the client connection has reported its
        /// possible connections.
        /// </summary>
        public CCOMConnectionDlg(IClientConnection a_ClientConnection, CWPFLanguageResourceManager a_rm, 
            bool a_bDetectAvailable, String[] a_strBaudRates, int a_nBaudRateIndex, CIPSettings a_ipSettings = null)
        {
            InitializeComponent();
            init(a_ClientConnection, a_rm, a_bDetectAvailable, a_strBaudRates, a_nBaudRateIndex, a_ipSettings);

            m_ctrlCOMComboBox.IsEnabled = false;
            m_ctrlWaitAnimation.Visibility = Visibility.Visible;
 
            m_ctrlOKButton.IsEnabled = false;
            m_ctrlDetectButton.IsEnabled = false;
        
            // getPossibleConnections runs on a pool thread so the window stays responsive; the
            // controls are touched only inside Dispatcher.Invoke, because WPF controls belong to
            // the UI thread.
            ThreadPool.QueueUserWorkItem((o) =>
                {
                    var connectionsList = m_ClientConnection.getPossibleConnections();
                    this.Dispatcher.Invoke(() =>
                    {
                        m_ctrlCOMComboBox.IsEnabled = true;
                        m_ctrlWaitAnimation.Visibility = Visibility.Hidden;
                        // The full list count is passed, so every reported connection is shown;
                        // initConnections also re-enables OK and detect.
                        initConnections(connectionsList.Select(ci => ci.connectionString).ToArray(),
                            connectionsList.Select(ci => ci.connectionDisplayName).ToArray(),
                            connectionsList.Count);
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                }, null);
        }

        /// <summary>
        /// Setup shared by both constructors. It stores the connection and resource manager and
        /// translates the window. It hides the detect box, the baud rate controls or the IP group
        /// when their inputs are absent.
        /// </summary>
        private void init(IClientConnection a_ClientConnection, CWPFLanguageResourceManager a_rm,
            bool a_bDetectAvailable, String[] a_strBaudRates, int a_nBaudRateIndex, CIPSettings a_ipSettings)
        {
            m_ClientConnection = a_ClientConnection;
            m_rm = a_rm;

            m_rm.translateControl(this);

            if (a_bDetectAvailable == false)
            {
                m_ctrlWPFDetectGroupBox.Visibility = Visibility.Collapsed;
            }

            // With a null baud rate list, both baud rate controls are hidden and baudRate returns
            // the combo box's empty text.
            if (a_strBaudRates != null)
            {
                foreach (String str in a_strBaudRates)
                {
                    m_ctrlBaudRateComboBox.Items.Add(str);
                }
                m_ctrlBaudRateComboBox.SelectedIndex = a_nBaudRateIndex;
            }
            else
            {
                m_ctrlBaudRateComboBox.Visibility = Visibility.Collapsed;
                m_ctrlBaudRateLabel.Visibility = Visibility.Collapsed;
            }                   

            // Without IP settings, the COM radio button, the IP group and the COM frame are
            // removed, leaving a plain port chooser.
            if (a_ipSettings == null)
            {
                // Collapsed bedeutet: nicht einmal der Platz bleibt reserviert!
                m_ctrlIPGroupBox.Visibility = Visibility.Collapsed;
                m_ctrlCOMRadioButton.Visibility = Visibility.Collapsed;
                m_ctrlCOMGroupBox.BorderBrush = System.Windows.Media.Brushes.Transparent;
                m_ctrlCOMGroupBox.Margin = new Thickness(0);

            }
            else
            {
                m_ctrlIPRadioButton.Content = a_ipSettings.name;
                m_ctrlIPPortSlider.Value = a_ipSettings.defaultPort;
                // Setting the prefix is what lets initConnections recognize and parse an existing
                // IP connection.
                m_strIPHeader = a_ipSettings.ipHeader;
            }

        }

        /// <summary>
        /// Maps a connection string to its label by linear search. An unknown string is returned
        /// unchanged, so a connection missing from the list still appears as text.
        /// </summary>
        private String getDisplayName(String a_strConnection)
        {
            int nIndex = 0;
            foreach (string strCon in m_strConnections)
            {
                if (strCon == a_strConnection)
                {
                    return m_strConnectionsDisplayName[nIndex];
                }
                nIndex++;
            }
            return a_strConnection;
        }

        /// <summary>
        /// Reverse of getDisplayName: it turns the combo box text back into a connection string.
        /// Text that matches no label is used as the connection string itself.
        /// </summary>
        private String getName(String a_strConnectionDisplayName)
        {
            int nIndex = 0;
            foreach (string strCon in m_strConnectionsDisplayName)
            {
                if (strCon == a_strConnectionDisplayName)
                {
                    return m_strConnections[nIndex];
                }
                nIndex++;
            }
            return a_strConnectionDisplayName;
        }

        /// <summary>
        /// Read by the caller after the dialog returns true.
        /// </summary>
        public String baudRate
        {
            get
            {
                return m_ctrlBaudRateComboBox.Text;
            }
        }

        delegate void MethodInvoker();

        private void COKButton_Click(object sender, RoutedEventArgs e)
        {
            String strSelected;


            if (m_ctrlIPRadioButton.IsChecked == true)
            {
                strSelected = m_strIPHeader + m_ctrlIPTextBlock.Text + ":" + m_ctrlIPPortSlider.Value.ToString();
            }
            else
            {
                strSelected = getName(m_ctrlCOMComboBox.Text);
            }

            // If the connection setter rejects the string, its message is shown in an error box.
            try
            {
                m_ClientConnection.connection = strSelected;
            }
            catch (Exception ex)
            {
                CMessageBox.ShowErrorText(ex.Message, m_rm.getString("strError"));
            }
        }

        /// <summary>
        /// Disables every control that could change the connection or close the dialog, then starts
        /// the detect thread. Only the detect cancel button stays usable.
        /// </summary>
        private void m_ctrlDetectButton_Click(object sender, RoutedEventArgs e)
        {
            m_ctrlDetectButton.IsEnabled = false;
            m_ctrlCancelButton.IsEnabled = false;
            m_ctrlOKButton.IsEnabled = false;
            m_ctrlCOMComboBox.IsEnabled = false;

            // Reset for each run, so a cancel from an earlier run does not stop this one
            // immediately.
            m_bTerminated = false;
            m_detectThread = new Thread(new ThreadStart(detectThread));
            m_detectThread.Start();

            m_ctrlDetectCancelButton.IsEnabled = true;
            m_ctrlDetectProgressBar.Visibility = Visibility.Visible;
        }

        
        /// <summary>
        /// Runs on the UI thread when detection ends and restores what the detect click disabled.
        /// </summary>
        private void endThread()
        {
            m_ctrlDetectButton.IsEnabled = true;
            m_ctrlCancelButton.IsEnabled = true;
            m_ctrlDetectCancelButton.IsEnabled = false;
            m_ctrlOKButton.IsEnabled = true;
            m_ctrlCOMComboBox.IsEnabled = true;
            m_ctrlDetectProgressBar.Visibility = Visibility.Hidden;
        }

        delegate void setTextDelegate(String a_strText);
        private void setDectectLabelText(String a_strText)
        {
            m_ctrlDetectLabel.Text = a_strText;
        }

        private void setCOMComboboxText(String a_strText)
        {
            m_ctrlCOMComboBox.Text = a_strText;
        }

        /// <summary>
        /// Worker thread body. It disconnects any open device. Then, in list order, it sets each
        /// connection, tries to connect and stops at the first one whose isDeviceConnected is true.
        /// Afterwards the old connection string is restored and, if the first disconnect succeeded,
        /// reconnected. Results reach the UI only through Dispatcher.Invoke.
        /// </summary>
        private void detectThread()
        {
            String strOldConnection = m_ClientConnection.connection;
            // A disconnect that throws counts as having had no link, so no reconnect is attempted
            // afterwards.
            bool bStillConnected = true;

            // Stays -1 when no port answers or the run is cancelled, which selects the not-found
            // message.
            int nFoundIndex = -1;

            try
            {
                // Verbindung schließen, falls noch eine in diesem Programm aufgebaut wurde.
                try
                {
                    m_ClientConnection.disconnectFromDevice();
                }
                catch
                {
                    bStillConnected = false;
                }

                // Nun alle COM-Ports durchprobieren
                for (int nPort = 0; nPort < m_strConnections.Length; nPort++)
                {
                    // Cancellation is checked only between ports, so a connect attempt already
                    // under way finishes first.
                    if (m_bTerminated) break;
                    // The $Port$ placeholder in the text is replaced with the label of the port
                    // being tried.
                    Dispatcher.Invoke(new setTextDelegate(setDectectLabelText), m_rm.getString("strCheckCOMPort").Replace("$Port$", m_strConnectionsDisplayName[nPort]));
                    m_ClientConnection.connection = m_strConnections[nPort];
                    try
                    {
                        m_ClientConnection.connectToDevice();
                    }
                    catch
                    {
                        // A port whose connect throws is skipped without a disconnect.
                        continue;
                    }
                    if (m_ClientConnection.isDeviceConnected)
                    {
                        m_ClientConnection.disconnectFromDevice();
                        nFoundIndex = nPort;
                        break;
                    }
                    m_ClientConnection.disconnectFromDevice();
                }

                // The user's connection is restored in every outcome; a found port is only
                // proposed in the combo box, and OK must still be pressed to apply it.
                m_ClientConnection.connection = strOldConnection;
                if (bStillConnected)
                {
                    m_ClientConnection.connectToDevice();
                }
            }
            catch (Exception)
            {
                // On any error during the sweep, only the old connection string is restored,
                // without a reconnect, and a further error is swallowed so the UI is still updated
                // and re-enabled.
                try
                {
                    m_ClientConnection.connection = strOldConnection;
                }
                catch
                {
                }
            }

            if (nFoundIndex < 0)
            {
                Dispatcher.Invoke(new setTextDelegate(setDectectLabelText), m_rm.getString("strDetectNotFoundCOM"));
            }
            else
            {
                // The combo box shows the found label, which OK maps back to its connection string
                // through getName.
                Dispatcher.Invoke(new setTextDelegate(setCOMComboboxText), m_strConnectionsDisplayName[nFoundIndex]);
                Dispatcher.Invoke(new setTextDelegate(setDectectLabelText), m_rm.getString("strDetectFoundCOM").Replace("$Port$", m_strConnectionsDisplayName[nFoundIndex]));
            }
            // endThread runs before the field is cleared, so closing stays refused until the
            // worker reaches its last step.
            Dispatcher.Invoke(new MethodInvoker(endThread), null);
            m_detectThread = null;
        }

        private void m_ctrlDetectCancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Only requests a stop; the thread finishes its current port and then calls endThread
            // itself.
            m_bTerminated = true;
            m_ctrlDetectCancelButton.IsEnabled = false;       
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_detectThread != null)
            {
                // Wenn der Detect-Thread noch läuft, darf das Fenster nicht geschlossen werden.
                e.Cancel = true;
                return;
            }
        }

    }
}
