/*
 * Lets the user pick a HART device address from a bus scan run over the remote connection. The
 * constructor loads a table of device type names from an XML file beside the assembly and reads
 * the locked target type. It then either leaves the list empty or rebuilds entries from the
 * current address. Starting a scan writes "1" to a scan command, after which a one-second timer
 * polls the result XML, refills the device list and re-selects a fitting row until the result
 * reports the scan is no longer running. Selecting a row sets address, which the caller reads when
 * ShowDialog returns true.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TurboDataSet;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace IXRIRIO.SdcHARTGUI
{
    public partial class CHARTAddressingDlg : Window
    {
        /// <summary>
        /// Bindable flag for the window; it is set true once the start command succeeds, and after
        /// that it is copied from each polled result so the UI follows the remote scan state.
        /// </summary>
        public bool isBusScanRunning
        {
            get
            {
                return (bool)GetValue(isBusScanRunningProperty);
            }
            set
            {
                SetValue(isBusScanRunningProperty, value);
            }
        }
        public static readonly DependencyProperty isBusScanRunningProperty = DependencyProperty.Register("isBusScanRunning", typeof(bool), typeof(CHARTAddressingDlg), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Scan progress taken from the result's Progress column, and reset to 0 when a scan is
        /// stopped.
        /// </summary>
        public int busScanProgress
        {
            get
            {
                return (int)GetValue(busScanProgressProperty);
            }
            set
            {
                SetValue(busScanProgressProperty, value);
            }
        }
        public static readonly DependencyProperty busScanProgressProperty = DependencyProperty.Register("busScanProgress", typeof(int), typeof(CHARTAddressingDlg), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Observable so the bound list view follows every Clear and Add; the list is always
        /// rebuilt from scratch and never updated in place.
        /// </summary>
        ObservableCollection<CBusScanDeviceInfo> m_busScanDevices = new ObservableCollection<CBusScanDeviceInfo>();
        public IList<CBusScanDeviceInfo> busScanDevices
        {
            get
            {
                return m_busScanDevices;
            }
        }

        private CSdcHARTGUI m_SdcHARTGUI;
        /// <summary>
        /// Every read and write uses this one group, and each exchange clears the group once its
        /// parameter has a timestamp.
        /// </summary>
        private static readonly string GROUP_NAME = "$$BusScanGroup";
        private static readonly string BUSSCAN_WRITE_COMMAND = "$$BUSSCAN";
        private static readonly string BUSSCAN_READ_COMMAND = "$$BUSSCAN_RESULT";
        /// <summary>
        /// Maps an expanded device type value to its display name from ExpandedDeviceCodes.xml; it
        /// is filled once in the constructor, and Add throws if the file lists an ID twice.
        /// </summary>
        private Dictionary<UInt16, string> m_expandedDeviceCodesDict = new Dictionary<UInt16, string>();
        private IRemoteClientConnection m_remoteClientConnection;
        private DispatcherTimer m_timer;
        /// <summary>
        /// Set while the device list is cleared and refilled, so that the selection handler ignores
        /// the interim selection changes and does not overwrite address.
        /// </summary>
        private bool m_bInListModify;
        /// <summary>
        /// Type the connection is locked to; only devices of this type are marked selectable or
        /// picked automatically when there is no address.
        /// </summary>
        private UInt16 m_nTargetDeviceType;

        public CHARTAddressingDlg(CSdcHARTGUI a_SdcHARTGUI, string a_strCurrentAddress, IRemoteClientConnection a_remoteClientConnection)
        {
            InitializeComponent();
            m_SdcHARTGUI = a_SdcHARTGUI;
            DataContext = this;

            address = a_strCurrentAddress;

            Icon = Application.Current.MainWindow.Icon;
            CSdcHARTGUI.rm.translateControl(this);

            m_remoteClientConnection = a_remoteClientConnection;
            // The timer is only created here; startBusScan starts it, and it is stopped when the
            // scan ends or a poll fails.
            m_timer = new DispatcherTimer();
            m_timer.Interval = TimeSpan.FromSeconds(1);
            m_timer.Tick += m_timer_Tick;

            CTurboDataSet deviceCodesDS = new CTurboDataSet();
            string expandedDeviceCodesXMLFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase.Substring(8)), "ExpandedDeviceCodes.xml");
            deviceCodesDS.readXml(expandedDeviceCodesXMLFile);
            var deviceCodesTable = deviceCodesDS.getTable("ExpandedDeviceCodes");
            for (int i = 0; i < deviceCodesTable.rowCount; i++)
            {
                // IDs are hex text after a two-character prefix, so an entry like "0x1A2B" becomes
                // 0x1A2B, which is 6699.
                UInt16 deviceID = UInt16.Parse(deviceCodesTable.getItem("ID", i).Substring(2), System.Globalization.NumberStyles.HexNumber);
                string device = deviceCodesTable.getItem("Device", i);
                m_expandedDeviceCodesDict.Add(deviceID, device);
            }

            // The target type, the device type the HART link is locked to, is read the same way,
            // with a two-character prefix before the hex digits.
            UInt16 deviceType = UInt16.Parse(m_remoteClientConnection.getCommunicationParameter("LockedExpandedDeviceType").Substring(2), System.Globalization.NumberStyles.HexNumber);
            m_nTargetDeviceType = deviceType;

            // An empty incoming address selects the no-addressing option; otherwise the list is
            // rebuilt from the address, so the dialog opens showing and selecting the current
            // device.
            if (string.IsNullOrEmpty(address))
            {
                m_ctrlNoAddressingRadioButton.IsChecked = true;
            }
            else
            {
                m_ctrlAddressingRadioButton.IsChecked = true;
                populateBusScanListViewFromAddress();
            }
        }

        /// <summary>
        /// Rebuilds the list from address without scanning. The address has a 12-character device
        /// part, in which characters 2–5 are the hex type and 6–11 the hex device ID. It may be
        /// followed by a backslash and a sub-device part with the same layout. For example,
        /// characters 2–11 "1A2B000123" give type 0x1A2B and ID 0x000123, which is 291.
        /// </summary>
        private void populateBusScanListViewFromAddress()
        {
            m_bInListModify = true;
            m_busScanDevices.Clear();

            string strDeviceType = address.Substring(2, 4);
            string strDeviceID = address.Substring(6, 6);

            CBusScanDeviceInfo busScanDevice = new CBusScanDeviceInfo();
            // The main entry keeps only the first 12 characters, while the sub-device entry keeps
            // the whole address, so selectFittingDevice, which compares full addresses, picks the
            // sub-device when there is one.
            busScanDevice.address = address.Substring(0, 12);
            busScanDevice.deviceID = int.Parse(strDeviceID, System.Globalization.NumberStyles.HexNumber);
            busScanDevice.expandedDeviceTypeValue = UInt16.Parse(strDeviceType, System.Globalization.NumberStyles.HexNumber);
            busScanDevice.expandedDeviceType = getExpandedDeviceType(busScanDevice.expandedDeviceTypeValue);
            busScanDevice.id = 0;
            busScanDevice.isSelectable = busScanDevice.expandedDeviceTypeValue == m_nTargetDeviceType;
            m_busScanDevices.Add(busScanDevice);

            // The sub-address is everything after the first backslash, and it is parsed with the
            // same offsets as the main part.
            if (address.Contains("\\"))
            {
                string strSubAddress = address.Substring(address.IndexOf("\\") + 1);
                strDeviceType = strSubAddress.Substring(2, 4);
                strDeviceID = strSubAddress.Substring(6, 6);

                CBusScanDeviceInfo busScanSubDevice = new CBusScanDeviceInfo();
                busScanSubDevice.address = address;
                busScanSubDevice.deviceID = int.Parse(strDeviceID, System.Globalization.NumberStyles.HexNumber);
                busScanSubDevice.expandedDeviceTypeValue = UInt16.Parse(strDeviceType, System.Globalization.NumberStyles.HexNumber);
                busScanSubDevice.expandedDeviceType = getExpandedDeviceType(busScanSubDevice.expandedDeviceTypeValue);
                busScanSubDevice.id = 1;
                busScanSubDevice.parent = busScanDevice;
                busScanSubDevice.isSelectable = busScanSubDevice.expandedDeviceTypeValue == m_nTargetDeviceType;
                // parent is set just above, so the sub-device always gets the "-->" prefix that
                // marks it as sitting behind another device.
                if (busScanSubDevice.parent != null)
                {
                    busScanSubDevice.expandedDeviceType = "-->" + busScanSubDevice.expandedDeviceType;
                }
                m_busScanDevices.Add(busScanSubDevice);
            }

            m_bInListModify = false;

            // This runs after the flag is cleared, so the resulting selection change is handled
            // and address stays in step with the selected row.
            selectFittingDevice();
        }

        /// <summary>
        /// Returns the name from the code table; an unknown value is returned as four lowercase hex
        /// digits, so 6699 gives "0x1a2b".
        /// </summary>
        private string getExpandedDeviceType(UInt16 a_nExpandedDeviceTypeValue)
        {
            if (m_expandedDeviceCodesDict.ContainsKey(a_nExpandedDeviceTypeValue))
            {
                return m_expandedDeviceCodesDict[a_nExpandedDeviceTypeValue];
            }
            return "0x" + a_nExpandedDeviceTypeValue.ToString("x4");
        }

        /// <summary>
        /// Set only inside the dialog, and empty means no addressing; the caller reads it after the
        /// dialog returns true.
        /// </summary>
        public string address
        {
            get;
            private set;
        }

        private void m_ctrlStartBusScanButton_Click(object sender, RoutedEventArgs e)
        {
            startBusScan();
        }
        /// <summary>
        /// Writes "1" to the scan command and waits, sleeping 100 ms at a time, until the parameter
        /// gets a timestamp, then clears the group. A reported error becomes an exception that is
        /// shown in a message box, and the timer and running flag are set only when the write
        /// succeeds.
        /// </summary>
        private void startBusScan()
        {
            try
            {
                CReadWriteParameter[] parameters = new CReadWriteParameter[1];
                parameters[0] = new CReadWriteParameter();
                parameters[0].id = BUSSCAN_WRITE_COMMAND;
                parameters[0].data = "1";
                m_remoteClientConnection.writeGroupAsync(GROUP_NAME, parameters);
                while (parameters[0].timeStamp == 0)
                    Thread.Sleep(100);
                m_remoteClientConnection.clearGroup(GROUP_NAME);
                if (parameters[0].error.hasError)
                {
                    throw new Exception(m_SdcHARTGUI.getParameterErrorText(parameters[0]));
                }

                m_timer.Start();
                isBusScanRunning = true;
            }
            catch(Exception e)
            {
                CMessageBox.Show(e.Message, CSdcHARTGUI.rm.getString("strError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Does nothing unless a scan is running. Polling is stopped first, so no tick reads while
        /// the stop command is pending; then "0" is written with the same wait-and-clear pattern.
        /// </summary>
        private void stopBusScan()
        {
            if (!isBusScanRunning)
            {
                return;
            }
            try
            {
                m_timer.Stop();

                CReadWriteParameter[] parameters = new CReadWriteParameter[1];
                parameters[0] = new CReadWriteParameter();
                parameters[0].id = BUSSCAN_WRITE_COMMAND;
                parameters[0].data = "0";
                m_remoteClientConnection.writeGroupAsync(GROUP_NAME, parameters);
                while (parameters[0].timeStamp == 0)
                    Thread.Sleep(100);
                m_remoteClientConnection.clearGroup(GROUP_NAME);

                isBusScanRunning = false;
                // Progress goes back to 0, so the next scan starts from an empty bar.
                busScanProgress = 0;
            }
            catch (Exception e)
            {
                CMessageBox.Show(e.Message, CSdcHARTGUI.rm.getString("strError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs once a second while a scan is active. It reads the result XML, copies progress and
        /// running state from its _Info table, and rebuilds the device list from its _Devices
        /// table.
        /// </summary>
        private void m_timer_Tick(object sender, EventArgs e)
        {
            CWPFInvokeWrapper wrapper = (CWPFInvokeWrapper)this;
            CReadWriteParameter[] parameters = new CReadWriteParameter[1];
            parameters[0] = new CReadWriteParameter();
            parameters[0].id = BUSSCAN_READ_COMMAND;
            try
            {
                m_remoteClientConnection.readGroupAsync(GROUP_NAME, parameters);
                // The read is done once the parameter has a timestamp, the same wait the writes
                // use.
                while (parameters[0].timeStamp == 0)
                    Thread.Sleep(100);
                m_remoteClientConnection.clearGroup(GROUP_NAME);
                if (parameters[0].error.hasError)
                {
                    throw new Exception(m_SdcHARTGUI.getParameterErrorText(parameters[0]));
                }

                CTurboDataSet ds = new CTurboDataSet();
                ds.readXml(new StringReader(parameters[0].data));
                var infoTable = ds.getTable("_Info");
                busScanProgress = int.Parse(infoTable.getItem("Progress", 0));
                isBusScanRunning = bool.Parse(infoTable.getItem("IsRunning", 0));

                // Selection events are muted from Clear until every row is added, so the briefly
                // empty list does not reset address.
                m_bInListModify = true;
                m_busScanDevices.Clear();
                var devicesTable = ds.getTable("_Devices");
                for (int i = 0; i < devicesTable.rowCount; i++)
                {
                    CBusScanDeviceInfo busScanDevice = new CBusScanDeviceInfo();
                    busScanDevice.id = int.Parse(devicesTable.getItem("ID", i));
                    int nParent = int.Parse(devicesTable.getItem("ParentID", i));
                    // The parent is looked up only among rows already added, so a parent row must
                    // come before its children. A ParentID with no earlier match leaves parent
                    // null, and that row gets no "-->" prefix.
                    busScanDevice.parent = m_busScanDevices.FirstOrDefault(b => b.id == nParent);
                    busScanDevice.address = devicesTable.getItem("Address", i);
                    busScanDevice.longTag = devicesTable.getItem("LongTag", i);
                    busScanDevice.hartRev = byte.Parse(devicesTable.getItem("HARTRev", i));
                    // Unlike address strings, the result gives the type, revisions and IDs as
                    // decimal text, which is parsed with the default number style.
                    busScanDevice.expandedDeviceTypeValue = UInt16.Parse(devicesTable.getItem("ExpandedDeviceType", i));
                    busScanDevice.expandedDeviceType = getExpandedDeviceType(busScanDevice.expandedDeviceTypeValue);
                    if (busScanDevice.parent != null)
                    {
                        busScanDevice.expandedDeviceType = "-->" + busScanDevice.expandedDeviceType;
                    }
                    busScanDevice.deviceRev = byte.Parse(devicesTable.getItem("DeviceRev", i));
                    busScanDevice.deviceID = int.Parse(devicesTable.getItem("DeviceID", i));
                    busScanDevice.error = devicesTable.getItem("Error", i);
                    busScanDevice.isSelectable = busScanDevice.expandedDeviceTypeValue == m_nTargetDeviceType;
                    m_busScanDevices.Add(busScanDevice);
                }
                m_bInListModify = false;

                // Re-selects after every refresh, because clearing the list drops the previous
                // selection.
                selectFittingDevice();

                // The timer stops on its own once the result reports the scan finished;
                // isBusScanRunning is already false at that point, so stopBusScan would return
                // early.
                if (!isBusScanRunning)
                {
                    m_timer.Stop();
                }
            }
            catch (Exception ex)
            {
                // Any read, parse or error-status failure shows its message and stops the scan,
                // both run through the wrapper's invoke.
                wrapper.invoke(new Action(() =>
                {
                    CMessageBox.Show(ex.Message, CSdcHARTGUI.rm.getString("strError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    stopBusScan();
                }));
            }
        }

        /// <summary>
        /// With no address yet, this picks the first device of the target type; otherwise it picks
        /// the row whose address equals address exactly, and no match leaves nothing selected.
        /// </summary>
        private void selectFittingDevice()
        {
            if (string.IsNullOrEmpty(address))
            {
                m_ctrlBusScanListView.SelectedItem = m_busScanDevices.FirstOrDefault(b => b.expandedDeviceTypeValue == m_nTargetDeviceType);
            }
            else
            {
                m_ctrlBusScanListView.SelectedItem = m_busScanDevices.FirstOrDefault(b => b.address == address);
            }
        }

        private void m_ctrlStopBusScanButton_Click(object sender, RoutedEventArgs e)
        {
            stopBusScan();
        }

        /// <summary>
        /// Keeps address equal to the selected row's address, or empty when no row is selected; it
        /// is ignored while the list is being rebuilt.
        /// </summary>
        private void m_ctrlBusScanListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_bInListModify)
            {
                return;
            }
            if (m_ctrlBusScanListView.SelectedItem == null)
            {
                address = "";
                return;
            }
            address = ((CBusScanDeviceInfo)m_ctrlBusScanListView.SelectedItem).address;
        }

        /// <summary>
        /// Choosing no addressing discards both the address and the listed devices.
        /// </summary>
        private void m_ctrlNoAddressingRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            address = "";
            m_busScanDevices.Clear();
        }

        /// <summary>
        /// Writes the stop command if a scan is still running when the window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (isBusScanRunning)
            {
                stopBusScan();
            }
        }

        /// <summary>
        /// Double-clicking a row closes the dialog with a true result, but only for a selectable
        /// device; clicks on elements whose data context is not a device row are ignored.
        /// </summary>
        private void m_ctrlBusScanListView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var deviceInfo = ((FrameworkElement)e.OriginalSource).DataContext as CBusScanDeviceInfo;
            if (deviceInfo == null)
            {
                return;
            }
            if (!deviceInfo.isSelectable)
            {
                return;
            }
            DialogResult = true;
        }
    }
}
