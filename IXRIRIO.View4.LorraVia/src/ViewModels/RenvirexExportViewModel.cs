/*
 * Main export screen model. The constructor builds one activity view model per export activity,
 * choosing specialized view models for the validate and reset activities. When the data manager
 * reports a loaded record, the dispatcher sets DataRecord, which rebuilds a custom-sorted,
 * filterable view over its items, and the record's serial number is copied into SearchNumber.
 * SearchNumber is validated through INotifyDataErrorInfo. The search command is enabled only when
 * the number is valid, non-blank and no export is running, and it then starts an SAP export for
 * that number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Input;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Model.Activities;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using IXRIRIO.View4.LorraVia.ViewModels.Activities;

namespace IXRIRIO.View4.LorraVia.ViewModels
{
    public class RenvirexExportViewModel : CNotifyPropertyChangedObject, INotifyDataErrorInfo
    {
        /// <summary>
        /// Default view over the activity view models. The set is fixed once the constructor has
        /// run.
        /// </summary>
        public ICollectionView Activities { get; }

        public string DataManagerConnectionError
        {
            get => m_dataManagerConnectionError;
            private set => setProperty(ref m_dataManagerConnectionError, value, nameof(DataManagerConnectionError));
        }

        public string DataManagerConnectionErrorHeader
        {
            get => m_dataManagerConnectionErrorHeader;
            private set => setProperty(ref m_dataManagerConnectionErrorHeader, value, nameof(DataManagerConnectionErrorHeader));
        }

        public IRenvirexExportDataRecord DataRecord 
        {
            get => m_dataRecord;
            private set
            {
                setProperty(ref m_dataRecord, value, nameof(DataRecord));

                // The new value must be non-null, because its SourceItems is dereferenced here.
                // The default view of those items must also be a ListCollectionView, or the cast
                // throws.
                DataRecordItems = (ListCollectionView)CollectionViewSource.GetDefaultView(DataRecord.SourceItems);
                if (DataRecordItems != null)
                {
                    // The new view starts with no filter or sort, so the comparer and the current
                    // hide filter are applied to it again.
                    DataRecordItems.CustomSort = new RenvirexExportDataRecordItemsComparer();
                    UpdateDataRecordItemsFilter();
                }
            }
        }

        public ListCollectionView DataRecordItems
        { 
            get => m_dataRecordItems;
            private set => setProperty(ref m_dataRecordItems, value, nameof(DataRecordItems));
        }

        public string DataRecordItemsCountText
        {
            get => m_dataRecordItemsCountText;
            private set => setProperty(ref m_dataRecordItemsCountText, value, nameof(DataRecordItemsCountText));
        }
        
        public IExportService ExportService { get; }

        public ICommand GetDataRecordCommand { get; }
            
        public ICommand HideDataRecordItemsThatWillNotBeExportedCommand { get; }

        public bool IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked
        {
            get => m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked;
            set
            {
                // The value is saved to user settings at once. Setting it does not refilter by
                // itself: UpdateDataRecordItemsFilter runs through
                // HideDataRecordItemsThatWillNotBeExportedCommand.
                setProperty(ref m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked, value, nameof(IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked));
                Properties.Settings.Default.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked = value;
                Properties.Settings.Default.Save();
            }
        }

        public string SearchButtonText
        {
            get => m_searchButtonText;
            private set =>setProperty(ref m_searchButtonText, value, nameof(SearchButtonText));
        }

        public string SearchNumber
        {
            get => m_searchNumber;
            set
            {
                // Validation runs only when the value actually changed.
                if (setProperty(ref m_searchNumber, value, nameof(SearchNumber)))
                {
                    ValidateProperty();
                }
            }
        }

        public string SearchNumberHeader
        {
            get => m_searchNumberHeader;
            private set => setProperty(ref m_searchNumberHeader, value, nameof(SearchNumberHeader));
        }



        public RenvirexExportViewModel(IDataManagerService a_dataManagerService,
            IExportService a_exportService,
            ITrovisViewModuleService a_trovisViewModuleService)
        {
            m_dataManagerService = a_dataManagerService ?? throw new ArgumentNullException("The IDataManagerService argument may not be null!");
            ExportService = a_exportService ?? throw new ArgumentNullException("The IExportService argument may not be null!");

            // Create ExportActivity view models
            foreach (IActivity activity in a_exportService.ExportActivities)
            {
                // Validate data activity
                if (activity is ValidateDataActivity validateDataActivity)
                {
                    m_exportActivityViewModels.Add(new ValidateDataActivityViewModel(validateDataActivity));
                }

                // Reset activtiy
                else if (activity is ResetDeviceToDeliveryStateActivity resetToDeliveryStateActivity)
                {
                    m_exportActivityViewModels.Add(new ResetDeviceToDeliveryStateViewModel(resetToDeliveryStateActivity));
                }

                // Create default activty view models
                else 
                {
                    // Every activity that is neither a validate nor a reset activity must
                    // implement IExportActivity, or this cast throws.
                    m_exportActivityViewModels.Add(new DefaultExportActivityViewModel((IExportActivity)activity));
                }
            }

            Activities = CollectionViewSource.GetDefaultView(m_exportActivityViewModels);

            GetDataRecordCommand = new CRelayCommand(GetDataRecordCommandAction, GetDataRecordCommandCanExecuteAction);
            HideDataRecordItemsThatWillNotBeExportedCommand = new CRelayCommand(UpdateDataRecordItemsFilter);

            // The strings are loaded after the activity view models exist, so those view models
            // are initialized here as well.
            InitializeLanguageDependentStrings();

            m_dataManagerService.DataRecordLoaded += (sender, e) =>
            {
                // Invoke this method in dispatcher thread since DataRecordLoaded eventhandler is called on an async thread
                a_trovisViewModuleService.InvokeInDispatcherThread(new Action(() =>
                {
                    // This runs the DataRecord setter on the UI thread, which rebuilds
                    // DataRecordItems.
                    DataRecord = m_dataManagerService.DataRecord;

                    // Display search number only if exists
                    if (!string.IsNullOrWhiteSpace(DataRecord.SerialNumber))
                    {
                        // A record with a blank serial number leaves the previous search number in
                        // place.
                        SearchNumber = DataRecord.SerialNumber;
                    }
                }));
            };

            // No record is loaded yet at this point, so the text starts as "0".
            UpdateDataRecordItemsCountText();
        }

        public IEnumerable GetErrors(string a_propertyName)
        {
            // Returns null for an empty name or a property with no errors. Otherwise it returns
            // that property's stored message list.
            if (string.IsNullOrEmpty(a_propertyName) || !m_validationErrors.ContainsKey(a_propertyName))
            {
                return null;
            }

            return m_validationErrors[a_propertyName];
        }

        public bool HasErrors => m_validationErrors.Count > 0;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void GetDataRecordCommandAction()
        {
            if (SearchNumber != null)
            {
                // Relies on the CanExecute check having confirmed a number made only of digits
                // that fits in Int32. Convert.ToInt32 would throw on any other value.
                ExportService.ExportDeviceDataFromSapAsync(Convert.ToInt32(SearchNumber));
            }
        }

        /// <summary>
        /// Check if button SearchButton should be enabled
        /// </summary>
        /// <returns></returns>
        private bool GetDataRecordCommandCanExecuteAction() 
        {
            // All three conditions must hold. A validation error on SearchNumber disables the
            // button even while the text is non-blank.
            return !m_validationErrors.ContainsKey(nameof(SearchNumber)) &&         // Check if search number is valid
                !string.IsNullOrWhiteSpace(SearchNumber) &&                         // Check if search number is not just whitespace characters
                !ExportService.IsExportActive;                                      // Check if another export process is currently running
        }

        internal void InitializeLanguageDependentStrings()
        {
            DataManagerConnectionErrorHeader = LorraViaResources.LanguageManager.getString("DataManagerConnectionErrorHeader");
            SearchButtonText = LorraViaResources.LanguageManager.getString("SearchButtonText");
            SearchNumberHeader = LorraViaResources.LanguageManager.getString("SearchNumberHeader");

            foreach (ExportActivityViewModel exportActivityviewModel in m_exportActivityViewModels)
            {
                // Each activity view model refreshes its own strings after the three headers here.
                exportActivityviewModel.InitializeLanguageDependentStrings();
            }
        }

        private void UpdateDataRecordItemsCountText()
        {
            // With the hide option on, counting the view yields only the items that pass the
            // filter. For 12 visible items out of 40, the text is "12 / 40".
            if (m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked == true)
            {
                var itemCount = 0;
                if (DataRecordItems != null)
                { 
                    foreach (object item in DataRecordItems)
                    { 
                        itemCount++;
                    }
                }

                // With no record loaded, the null total prints as empty, which gives "0 / ".
                DataRecordItemsCountText = $"{itemCount} / {DataRecord?.SourceItems?.Count()}";
            }
            else 
            {
                // Without the hide option only the total is shown. With no record loaded, it falls
                // back to "0".
                DataRecordItemsCountText = DataRecord?.SourceItems?.Count().ToString() ?? "0";
            }
        }

        private void UpdateDataRecordItemsFilter()
        {
            if (DataRecordItems != null)
            {
                if (IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked == true)
                {
                    DataRecordItems.Filter = (a_object) =>
                    {
                        var item = (RenvirexExportDataRecordItem)a_object;

                        // Always show errors
                        if (item.GetStatusInfo().Count() > 0)
                        {
                            return true;
                        }

                        // Hide all that won't be exported
                        if (IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked == true &&
                            (item.ExportState & RenvirexExportDataRecordItemStates.ReadyForExport) != RenvirexExportDataRecordItemStates.ReadyForExport)
                        {
                            return false;
                        }

                        return true;
                    };
                }
                else 
                {
                    DataRecordItems.Filter = null;
                }

                // The count text is refreshed because the set of visible items may have changed.
                UpdateDataRecordItemsCountText();
            }
        }

        /// <summary>
        /// CallerMemberName supplies "SearchNumber" when this is called from that setter. Any other
        /// property name throws.
        /// </summary>
        private void ValidateProperty([CallerMemberName] string a_propertyName = null)
        {
            if (a_propertyName == null)
            {
                return;
            }

            // Create an empty error collection
            var errorMessages = new List<string>();

            // Validate each property and add error messages to collection
            if (a_propertyName == nameof(SearchNumber))
            {
                // A null or empty value produces no messages, which clears any stored errors
                // below.
                if (!string.IsNullOrEmpty(SearchNumber))
                {
                    // Check for disallowed characters
                    if (!SearchNumber.All((character) => { return character >= '0' && character <= '9'; }))
                    {
                        errorMessages.Add(LorraViaResources.LanguageManager.getString("SearchNumberWrongCharError"));
                    }

                    // Check if valid serial number
                    if (!Int32.TryParse(SearchNumber, out int intValue))
                    {
                        errorMessages.Add(LorraViaResources.LanguageManager.getString("InvalidSize"));
                    }
                }
            }
            else
            {
                throw new ApplicationException("Unkown property beeing validated!");
            }

            // only modify validation error list if new error message(s) have been created and inform of a data error change
            if (errorMessages.Count > 0)
            {
                // The stored list is replaced as a whole, and ErrorsChanged fires on each
                // validation that produces errors, even if the messages are the same as before.
                m_validationErrors[a_propertyName] = errorMessages;
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(a_propertyName));
            }

            // Clear error messages from validation stack
            else if (m_validationErrors.ContainsKey(a_propertyName))
            {
                // Errors are cleared and ErrorsChanged is raised only when an entry existed, so a
                // valid value that had no errors raises nothing.
                m_validationErrors.Remove(a_propertyName);
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(a_propertyName));
            }
        }



        private string m_dataManagerConnectionError;
        private string m_dataManagerConnectionErrorHeader;
        private IDataManagerService m_dataManagerService;
        private IRenvirexExportDataRecord m_dataRecord;
        private ListCollectionView m_dataRecordItems;
        private string m_dataRecordItemsCountText;
        private bool m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked;
        private string m_searchButtonText;
        private string m_searchNumber;
        private string m_searchNumberHeader;

        private ObservableCollection<ExportActivityViewModel> m_exportActivityViewModels = new ObservableCollection<ExportActivityViewModel>();
        /// <summary>
        /// Keyed by property name. HasErrors is true while any key is present.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> m_validationErrors = new Dictionary<string, ICollection<string>>();
    }
}
