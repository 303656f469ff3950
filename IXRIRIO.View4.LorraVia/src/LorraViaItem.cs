/*
 * Serves as the base for the add-on's entry points. Each instance builds its own services, export
 * view and view model. CreateExportView must run before OpenAddOnWindow's close handling or
 * language updates rely on those fields. OpenAddOnWindow puts the view in a standalone window that
 * is reused until it closes. On close, the window disposes the device and data services, restores
 * the module service state and saves the hide-toggle setting. Subclasses extend OnLanguageChanged
 * to retranslate their own controls after the view is updated.
 */
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using IXRIRIO.View4.LorraVia.ViewModels;
using IXRIRIO.View4.LorraVia.Views;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace IXRIRIO.View4.LorraVia
{
    public abstract class LorraViaItem
    {
        private DataManagerService m_dataManagerService;
        private DialogService m_dialogService;
        private DeveloperWindowView m_developerWindowView;
        private DeviceCommunicationService m_deviceCommunicationService;
        private ExportService m_exportService;
        private RenvirexExportView m_exportView;
        private RenvirexExportViewModel m_exportWindowViewModel;
        private RenvirexExportWindowView m_exportWindowView;
        private TrovisViewModuleService m_trovisViewModuleService;

        protected IBaseDatabase Database { get; }

        public LorraViaItem(IBaseDatabase a_baseDatabase)
        {
            // CreateServices later casts this database to IApplicationInfo, so it must implement
            // that interface as well.
            Database = a_baseDatabase ?? throw new ArgumentNullException($"The base database may not be null!");

            a_baseDatabase.languageChangedEvent += (sender, e) => OnLanguageChanged();
        }

        /// <summary>
        /// Every call builds a fresh set of services and replaces the ones stored earlier in the
        /// fields.
        /// </summary>
        public RenvirexExportView CreateExportView(LorraViaCommandLineArguments a_commandLineArguments = null)
        {
            CreateServices(a_commandLineArguments);

            // The hide toggle starts from the saved user setting, which the window's Closed
            // handler writes back.
            m_exportWindowViewModel = new RenvirexExportViewModel(m_dataManagerService, m_exportService, m_trovisViewModuleService)
            {
                IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked = Properties.Settings.Default.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked
            };

            m_exportView = new RenvirexExportView { DataContext = m_exportWindowViewModel };
            LorraViaResources.LanguageManager.translateControl(m_exportView);

            // When the view loads, dialogs are parented to the application's main window.
            m_exportView.Loaded += (sender, e) => m_dialogService.Owner = Application.Current.MainWindow;

            return m_exportView;
        }

        private void CreateServices(LorraViaCommandLineArguments a_commandLineArguments = null)
        {
            m_deviceCommunicationService = new DeviceCommunicationService((IApplicationInfo)Database);
            // Without arguments, the module service is created with the module-change flag set to
            // false.
            m_trovisViewModuleService = new TrovisViewModuleService(Database, a_commandLineArguments?.IsLaunchedByModuleChange ?? false);

            // The credentials file lies in a LorraVia folder next to the add-on assembly.
            var sapCredentialsFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), $"{nameof(LorraVia)}\\OracleConnectionCredentials.json");
            // If the credentials file is absent, the Oracle data manager gets the Empty
            // credentials.
            var dataManagerCredentials = OracleDataManagerCredentials.Empty;
            if (File.Exists(sapCredentialsFile))
            {
                // The file text is decrypted with CTripleDesCryptography and then deserialized
                // from JSON.
                dataManagerCredentials = Newtonsoft.Json.JsonConvert.DeserializeObject<OracleDataManagerCredentials>(Common.Security.CTripleDesCryptography.decryptString(File.ReadAllText(sapCredentialsFile)));
            }

            m_dataManagerService = new DataManagerService
            {
                DataManager = new OracleDataManager(dataManagerCredentials)
            };

            m_dialogService = new DialogService();
            m_exportService = new ExportService(m_dataManagerService, m_trovisViewModuleService, m_deviceCommunicationService, m_dialogService);

            // An automatic export starts only for an integer serial, so "00123" exports device 123
            // while "A12" starts nothing.
            if (!string.IsNullOrWhiteSpace(a_commandLineArguments?.SerialNumber) && int.TryParse(a_commandLineArguments.SerialNumber, out var serialNumberint))
            {
                // The export is not awaited, and ContinueWith clears IsModuleChangeActive once the
                // task ends, whether it succeeded, failed or was cancelled.
                m_exportService.ExportDeviceDataFromSapAsync(serialNumberint).ContinueWith(a_task => m_trovisViewModuleService.IsModuleChangeActive = false);
            }
        }

        internal virtual void OnLanguageChanged()
        {
            LorraViaResources.LanguageManager.translateControl(m_exportView);
            // The view model is null-checked because it exists only after CreateExportView.
            m_exportWindowViewModel?.InitializeLanguageDependentStrings();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void OpenAddOnWindow(LorraViaCommandLineArguments a_commandLineArguments = null)
        {
            // While the window is open, later clicks just show it again; Closed resets the field,
            // so the next open rebuilds everything with new services.
            if (m_exportWindowView == null)
            {
                var exportView = CreateExportView(a_commandLineArguments);

                m_exportWindowView = new RenvirexExportWindowView
                {
                    Content = exportView,
                    Icon = LorraViaResources.ExportDataIcon,
                    Owner = Application.Current.MainWindow,
                    Title = LorraViaResources.LanguageManager.getString("AddOnTitle")
                };

                m_dialogService.Owner = m_exportWindowView;

                LorraViaResources.LanguageManager.translateControl(m_exportWindowView);

                m_exportWindowView.Loaded += (sender, e) =>
                {

                };

                m_exportWindowView.Closed += (sender, e) =>
                {
                    // Services are disposed first, then the field is cleared, and only then are
                    // the module service state and user setting restored and saved.
                    m_deviceCommunicationService.Dispose();
                    m_developerWindowView?.Close();
                    m_dataManagerService.Dispose();
                    m_exportWindowView = null;

                    m_trovisViewModuleService.DeactivateAutomatedMessageBoxProvider();
                    m_trovisViewModuleService.RestoreUserLevel();

                    Properties.Settings.Default.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked = m_exportWindowViewModel.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked;
                    Properties.Settings.Default.Save();
                };
            }

            m_exportWindowView.Show();
        }

        /// <summary>
        /// Calls to this method are removed from builds that do not define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private void OpenDeveloperWindow()
        {
            if (m_developerWindowView == null)
            {
                m_developerWindowView = new DeveloperWindowView
                {
                    DataContext = new DeveloperWindowViewModel(m_dataManagerService, m_exportService, m_trovisViewModuleService),
                    Icon = LorraViaResources.ExportDataIcon,
                    Owner = Application.Current.MainWindow,
                    Title = $"{nameof(LorraVia)} - Developer Window"
                };

                // Clearing the field on close makes the next call create a new window.
                m_developerWindowView.Closed += (sender, e) => m_developerWindowView = null;
            }
            else
            {
                // An open developer window is rebound to a new view model over the current
                // services.
                m_developerWindowView.DataContext = new DeveloperWindowViewModel(m_dataManagerService, m_exportService, m_trovisViewModuleService);
            }

            m_developerWindowView.Show();
        }
    }
}
