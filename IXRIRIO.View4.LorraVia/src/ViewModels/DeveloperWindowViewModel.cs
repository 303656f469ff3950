/*
 * Backs a developer window that switches the shared data manager between a mock, a disrupted mock
 * and an Oracle backend. It also lists the mock records and loads Oracle records into a sorted
 * view that can be filtered. The constructor infers the starting mode from the type of the current
 * manager and restores the completeness filter from user settings. Oracle loading runs on a
 * background task and pushes each record and each count update to the dispatcher thread.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.ViewModels
{
    public class DeveloperWindowViewModel : CNotifyPropertyChangedObject
    {
        public DataManagerMode DataManagerMode
        {
            get => m_dataManagerMode;
            set
            {
                // Assigning the current mode again does nothing, so the existing manager is not
                // replaced.
                if (value != m_dataManagerMode)
                {
                    m_dataManagerMode = value;
                    raisePropertyChangedEvent(nameof(DataManagerMode));

                    switch (m_dataManagerMode)
                    {
                        // Disrupted mode is a mock manager with a simulated disrupted connection.
                        // It is still a MockDataManager, so the constructor maps it back to Mock.
                        case DataManagerMode.Disrupted:
                            m_dataManagerService.DataManager = new MockDataManager()
                            {
                                SimulateDisruptedConnection = true,
                            };
                            break;

                        // Mock mode, and any mode not listed, gets a fresh mock manager without
                        // simulated disruption.
                        default:
                            m_dataManagerService.DataManager = new MockDataManager();
                            break;

                        case DataManagerMode.Oracle:
                            // Oracle mode builds a manager from fixed connection parameters.
                            // Connecting happens later, in LoadOracleDataRecordsAsync.
                            m_dataManagerService.DataManager = new OracleDataManager(
                                IPAddress.Parse("203.0.113.10"),
                                1575,
                                "SAMT",
                                "tp_user", "<password>",
                                "ifsapp.trovis_tab");
                            break;
                    }
                }
            }
        }

        public string DataRecordCountText
        {
            get => m_dataRecordCountText;
            private set => setProperty(ref m_dataRecordCountText, value, nameof(DataRecordCountText));
        }

        public bool IsLoadingData
        {
            get => m_isLoadingData;
            private set => setProperty(ref m_isLoadingData, value, nameof(IsLoadingData));
        }

        public ICommand LoadOracleDataRecordsCommand { get; }
            
        public ObservableCollection<MockDataRecordViewModel> MockDataRecords
        {
            get
            {
                // The list is built only once, on the first read, and only if the manager at that
                // moment is a MockDataManager. Later mode switches do not rebuild it, and it stays
                // null while no mock manager was present on that first read.
                if (m_mockDataRecords == null)
                {
                    if (m_dataManagerService.DataManager is MockDataManager mockDataManager)
                    { 
                        m_mockDataRecords = new ObservableCollection<MockDataRecordViewModel>();
                        foreach (var dataRecord in mockDataManager.DataRecordsBySerialNumber.Values)
                        { 
                            // Every record held by the mock manager must be a MockDataRecord, or
                            // this cast throws.
                            m_mockDataRecords.Add(new MockDataRecordViewModel((MockDataRecord)dataRecord, m_exportService));
                        }
                    }
                }

                return m_mockDataRecords;
            }
        }

        public ICollectionView OracleDataRecords { get; }

        public bool ShouldOnlyCompleteDataRecordsBeShown
        {
            get => m_shouldOnlyCompleteDataRecordsBeShown;
            set
            {
                setProperty(ref m_shouldOnlyCompleteDataRecordsBeShown, value, nameof(ShouldOnlyCompleteDataRecordsBeShown));

                if (value == true)
                {
                    // A record counts as complete when its serial number, order number, device
                    // type and firmware version are all non-blank.
                    OracleDataRecords.Filter = (a_collectionItem) =>
                    {
                        var viewModel = (RenvirexExportDataRecordViewModel)a_collectionItem;
                        if (!string.IsNullOrWhiteSpace(viewModel.DataRecord.SerialNumber) &&
                            !string.IsNullOrWhiteSpace(viewModel.DataRecord.OrderNumber) &&
                            !string.IsNullOrWhiteSpace(viewModel.DataRecord.DeviceType) &&
                            !string.IsNullOrWhiteSpace(viewModel.DataRecord.FirmwareVersion))
                        {
                            return true;
                        }

                        return false;
                    };
                }
                else 
                {
                    OracleDataRecords.Filter = null;
                }

                // The visible count changes with the filter, so the count text is recomputed.
                UpdateDataRecordCountText();

                // The choice is saved to user settings right away, so it is restored the next time
                // the window is constructed.
                Properties.Settings.Default.ShouldOnlyCompleteDataRecordsBeShown = value;
                Properties.Settings.Default.Save();
            }
        }



        public DeveloperWindowViewModel(DataManagerService a_dataManagerService, IExportService a_exportService, ITrovisViewModuleService a_trovisViewModuleService)
        {
            m_dataManagerService = a_dataManagerService ?? throw new ArgumentNullException("The DataManagerService argument may not be null!");
            m_exportService = a_exportService ?? throw new ArgumentNullException("The IExportService argument may not be null!");
            m_trovisViewModuleService = a_trovisViewModuleService;
            
            // A manager that is neither mock nor Oracle maps to Disrupted.
            if (m_dataManagerService.DataManager is MockDataManager)
            {
                m_dataManagerMode = DataManagerMode.Mock;
            }
            else if (m_dataManagerService.DataManager is OracleDataManager)
            { 
                m_dataManagerMode = DataManagerMode.Oracle;
            }
            else
            {
                m_dataManagerMode = DataManagerMode.Disrupted;
            }

            OracleDataRecords = CollectionViewSource.GetDefaultView(m_oracleDataRecords);
            // SerialNumber is sorted as a string, so in descending order "9" comes before "10".
            OracleDataRecords.SortDescriptions.Add(new SortDescription("DataRecord.SerialNumber", ListSortDirection.Descending));

            // This goes through the property setter so that the filter and count text are applied
            // at startup. The loaded value is also saved back.
            ShouldOnlyCompleteDataRecordsBeShown = Properties.Settings.Default.ShouldOnlyCompleteDataRecordsBeShown;

            LoadOracleDataRecordsCommand = new CRelayCommand(async () => { await LoadOracleDataRecordsAsync(); });
        }

        private async Task LoadOracleDataRecordsAsync()
        {
            // The whole load runs on a thread-pool task. With any manager other than Oracle, the
            // task does nothing.
            await Task.Factory.StartNew(() =>
            {
                if (m_dataManagerService.DataManager is OracleDataManager oracleDataManager)
                {
                    IsLoadingData = true;

                    try
                    {
                        // The connection is opened only if it is not already open.
                        if (!oracleDataManager.IsConnected)
                        {
                            oracleDataManager.Connect();
                        }

                        // The clear is queued through the dispatcher, just like the adds that
                        // follow it.
                        m_trovisViewModuleService.InvokeInDispatcherThread(new Action(m_oracleDataRecords.Clear));
                        foreach (var dataRecord in oracleDataManager.GetDataRecords())
                        {
                            // Each record is added in its own dispatcher call, and the count text
                            // is refreshed after every add.
                            m_trovisViewModuleService.InvokeInDispatcherThread(new Action(() =>
                            {
                                m_oracleDataRecords.Add(new RenvirexExportDataRecordViewModel(dataRecord, m_exportService));
                                UpdateDataRecordCountText();
                            }));
                        }
                    }
                    catch(Exception ex)
                    {
                        // A failure in connecting or fetching ends the loop. The message is shown,
                        // and execution still goes on to disconnect and reset the loading flag.
                        MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // The manager is disconnected after both success and failure whenever it is
                    // still connected.
                    if (oracleDataManager.IsConnected)
                    {
                        oracleDataManager.Disconnect();
                    }

                    IsLoadingData = false;
                }
            });
        }

        private void UpdateDataRecordCountText()
        {
            if (ShouldOnlyCompleteDataRecordsBeShown == true)
            {
                var completeDeviceCount = 0;
                // Enumerating the view yields only the items that pass the filter. With 7 complete
                // records out of 10 loaded, the text becomes "7 / 10".
                foreach (object item in OracleDataRecords)
                { 
                    completeDeviceCount++;
                }

                DataRecordCountText = $"{completeDeviceCount} / {m_oracleDataRecords.Count}";
            }
            else 
            {
                // Without the filter only the total is shown, for example "10".
                DataRecordCountText = $"{m_oracleDataRecords.Count}";
            }

        }



        private DataManagerMode m_dataManagerMode;
        private DataManagerService m_dataManagerService;
        private string m_dataRecordCountText;
        private IExportService m_exportService;
        private bool m_isLoadingData;
        /// <summary>
        /// Stays null until the first read of MockDataRecords.
        /// </summary>
        private ObservableCollection<MockDataRecordViewModel> m_mockDataRecords;
        private bool m_shouldOnlyCompleteDataRecordsBeShown;
        private ITrovisViewModuleService m_trovisViewModuleService;

        /// <summary>
        /// Backing collection for OracleDataRecords. The loader changes it only through the
        /// dispatcher.
        /// </summary>
        private ObservableCollection<RenvirexExportDataRecordViewModel> m_oracleDataRecords = new ObservableCollection<RenvirexExportDataRecordViewModel>();
    }
}
