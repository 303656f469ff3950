/*
 * Keeps a sorted, filterable list of medium view models in step with the user database service's
 * media collection. The constructor wraps every medium already in the service, then listens for
 * collection changes to add, remove or clear wrappers. It also listens for filter changes and
 * installs a text filter on the default collection view. The view sorts by each medium's gas name.
 * The class implements selection by item, which a medium wrapper calls after replacing its record
 * so the new wrapper becomes SelectedMediumInfo; it shares both services with the toolbar view
 * model it creates.
 */
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.ViewModels
{
    public class CUserDatabaseMediaViewModel : CNotifyPropertyChangedObject, IViewModelSelection
    {
        #region attributes

        private readonly IUserDatabaseMediaInfoTrovisViewService m_userDatabaseMediaInfoTrovisViewService;

        private readonly IUserDatabaseService m_userDatabaseService;

        /// <summary>
        /// Backing store for UserDatabaseMediumInfoView; every change here is seen through the
        /// default view, so the sorting and filtering set on that view apply to it.
        /// </summary>
        private readonly ObservableCollection<CUserDatabaseMediumInfoViewModel> m_mediumInfoViewModels = new ObservableCollection<CUserDatabaseMediumInfoViewModel>();

        #endregion attributes

        #region properties

        /// <summary>
        /// The resource string is a format pattern whose {0} receives the current pressure unit,
        /// e.g. "bar". The getter reads both each time, so the two handlers in the constructor only
        /// need to raise the change notification.
        /// </summary>
        public String OperationPressureColumnHeader => String.Format(CMediaResources.languageStrings["OperationPressureDataGridTextColumn.Header"], this.m_userDatabaseMediaInfoTrovisViewService.OperatingPressureUnit);

        public ICollectionView UserDatabaseMediumInfoView { get; }

        private CUserDatabaseMediumInfoViewModel m_selectedMediumInfo;
        public CUserDatabaseMediumInfoViewModel SelectedMediumInfo
        {
            get { return this.m_selectedMediumInfo; }
            set { this.setProperty(ref this.m_selectedMediumInfo, value, nameof(this.SelectedMediumInfo)); }
        }

        public CUserDatabaseToolBarTrayViewModel UserDatabaseToolBarTrayViewModel { get; }

        #endregion properties

        #region constructors

        public CUserDatabaseMediaViewModel(IUserDatabaseService a_userDatabaseService, IUserDatabaseMediaInfoTrovisViewService a_userDatabaseMediaInfoTrovisViewService)
        {
            m_userDatabaseService = a_userDatabaseService;
            m_userDatabaseMediaInfoTrovisViewService = a_userDatabaseMediaInfoTrovisViewService;

            // The default view is the one WPF itself uses for this collection, so the sort and
            // filter set on it are what bound controls display.
            UserDatabaseMediumInfoView = CollectionViewSource.GetDefaultView(this.m_mediumInfoViewModels);
            // Property path into each wrapper: entries are ordered by MediumInfo.gas in ascending
            // order, and wrappers added later are placed by the same rule.
            UserDatabaseMediumInfoView.SortDescriptions.Add(new SortDescription("MediumInfo.gas", ListSortDirection.Ascending));

            // Passes this instance as the IViewModelSelection the toolbar works with.
            UserDatabaseToolBarTrayViewModel = new CUserDatabaseToolBarTrayViewModel(a_userDatabaseService, m_userDatabaseMediaInfoTrovisViewService, this);

            // Existing media are wrapped before the change subscription below, so each record
            // starts with one wrapper.
            foreach (CUserDatabaseMediumInfo vGasInfo in a_userDatabaseService.MediaInfo)
            {
                m_mediumInfoViewModels.Add(new CUserDatabaseMediumInfoViewModel(a_userDatabaseService, m_userDatabaseMediaInfoTrovisViewService, vGasInfo, this));
            }
            a_userDatabaseService.MediaInfoChanged += UserDatabaseService_MediumInfoChanged;

            a_userDatabaseService.MediumInfoFilterChanged += UserDatabaseService_MediumInfoFilterChanged;

            this.m_userDatabaseMediaInfoTrovisViewService.OperatingPressureUnitChanged += (Object sender, EventArgs e) =>
            {
                raisePropertyChangedEvent(nameof(this.OperationPressureColumnHeader));
            };

            CMediaResources.languageResourceManager.languageChangedEvent += (object sender, EventArgs e) =>
            {
                raisePropertyChangedEvent(nameof(this.OperationPressureColumnHeader));
            };
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// Mirrors service collection changes into the wrapper list, matching wrappers to media by
        /// reference; Move and any other action leave the list unchanged.
        /// </summary>
        private void UserDatabaseService_MediumInfoChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    AddNewItems();
                    break;
                }
                case NotifyCollectionChangedAction.Remove:
                {
                    DeleteOldItems();
                    break;
                }
                case NotifyCollectionChangedAction.Replace:
                {
                    // Replace is handled as remove then add, so the replacing medium gets a fresh
                    // wrapper and the old wrapper leaves the list; selection is set again
                    // afterwards through SelectViewModelOfItem.
                    DeleteOldItems();

                    AddNewItems();
                    break;
                }
                case NotifyCollectionChangedAction.Reset:
                {
                    // Reset empties the wrapper list without rereading MediaInfo; it fills again
                    // only through later Add notifications.
                    this.m_mediumInfoViewModels.Clear();

                    break;
                }
                default:
                {
                    break;
                }
            }

            void AddNewItems()
            {
                if (e.NewItems != null)
                {
                    foreach (Object vItem in e.NewItems)
                    {
                        this.m_mediumInfoViewModels.Add(new CUserDatabaseMediumInfoViewModel(this.m_userDatabaseService, this.m_userDatabaseMediaInfoTrovisViewService, (CUserDatabaseMediumInfo)vItem, this));
                    }
                }
            }

            void DeleteOldItems()
            {
                if (e.OldItems != null)
                {
                    foreach (CUserDatabaseMediumInfo vOldMediumInfo in e.OldItems)
                    {
                        // Single requires exactly one wrapper holding this very object and throws
                        // if none or several match.
                        CUserDatabaseMediumInfoViewModel vMediumInfoViewModel = this.m_mediumInfoViewModels.Single((CUserDatabaseMediumInfoViewModel a_mediumInfoViewModel) => ReferenceEquals(a_mediumInfoViewModel.MediumInfo, vOldMediumInfo));
                        this.m_mediumInfoViewModels.Remove(vMediumInfoViewModel);
                    }
                }
            }
        }

        private void UserDatabaseService_MediumInfoFilterChanged(object sender, EventArgs e)
        {
            // Assigning a new Filter makes the view re-test every item. The lambda reads
            // MediumInfoFilter on each test, so it always uses the service's current text.
            this.UserDatabaseMediumInfoView.Filter = (Object a_item) =>
            {
                var vMediumInfoViewModel = (CUserDatabaseMediumInfoViewModel)a_item;
                // Matching is case-insensitive because both the filter and each column value are
                // lower-cased with the invariant culture.
                String vFilterString = this.m_userDatabaseService.MediumInfoFilter.ToLowerInvariant();
                // The non-short-circuit | evaluates all four tests, and an item is kept if any
                // column contains the text. Commas in the filter become dots for the pressure and
                // density columns because those columns display with a dot, so typing "2,5"
                // matches "2.5".
                return (vMediumInfoViewModel.MediumInfo.gas.ToLowerInvariant().Contains(vFilterString))
                       | (vMediumInfoViewModel.MediumForDensityCorrectionDisplayedValue.ToLowerInvariant().Contains(vFilterString))
                       | (vMediumInfoViewModel.ConvertedOperatingPressure.ToLowerInvariant().Contains(vFilterString.Replace(',', '.')))
                       | (vMediumInfoViewModel.FluidDensityCorrectionDisplayedValue.ToLowerInvariant().Contains(vFilterString.Replace(',', '.')));
            };
        }

        public void SelectViewModelOfItem(object a_item)
        {
            // Uses Equals rather than reference identity. SingleOrDefault yields null when nothing
            // matches, which clears the selection, and throws if several wrappers match.
            CUserDatabaseMediumInfoViewModel vSelectedViewModel = this.m_mediumInfoViewModels.SingleOrDefault((CUserDatabaseMediumInfoViewModel a_mediumInfoViewModel) => a_mediumInfoViewModel.MediumInfo.Equals(a_item));
            this.SelectedMediumInfo = vSelectedViewModel;
        }

        #endregion methods
    }
}
