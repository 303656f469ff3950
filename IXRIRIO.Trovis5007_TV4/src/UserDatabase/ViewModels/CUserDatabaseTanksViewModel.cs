/*
 * Keeps a sorted, filterable list of tank view models in step with the tank records held by the
 * user database service. The constructor wraps the records already present, then subscribes to the
 * service's change events, so later additions, removals and replacements are mirrored one for one.
 * The toolbar view model receives this object as its selection target and calls
 * SelectViewModelOfItem to select a record it has just added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using IXRIRIO.Common;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.ViewModels
{
	public class CUserDatabaseTanksViewModel : CNotifyPropertyChangedObject, IViewModelSelection
	{
		private CUserDatabaseTankInfoViewModel m_selectedTankInfo;

		/// <summary>
		/// Items are added and removed here, and the view built over this collection shows them
		/// sorted and filtered.
		/// </summary>
		private ObservableCollection<CUserDatabaseTankInfoViewModel> m_tankInfoViewModels =
			new ObservableCollection<CUserDatabaseTankInfoViewModel>();

		private IUserDatabaseService m_userDatabaseService;
		private IUserDatabaseTanksInfoTrovisViewService m_userDatabaseTanksInfoTrovisViewService;

		public CUserDatabaseTanksViewModel(IUserDatabaseService a_userDatabaseService,
			IUserDatabaseTanksInfoTrovisViewService a_userDatabaseTanksInfoTrovisViewService)
		{
			m_userDatabaseService = a_userDatabaseService;
			m_userDatabaseTanksInfoTrovisViewService = a_userDatabaseTanksInfoTrovisViewService;
			// The default view is shared by every binding to this same collection, so the sort and
			// filter set on it apply to all of them.
			UserDatabaseTankInfoView = CollectionViewSource.GetDefaultView(m_tankInfoViewModels);
			UserDatabaseTankInfoView.SortDescriptions.Add(new SortDescription("TankInfo.label",
				ListSortDirection.Ascending));
			UserDatabaseToolBarTrayViewModel = new CUserDatabaseToolBarTrayViewModel(a_userDatabaseService,
				a_userDatabaseTanksInfoTrovisViewService, this);

			foreach (var itemTankInfo in a_userDatabaseService.TanksInfo)
				m_tankInfoViewModels.Add(new CUserDatabaseTankInfoViewModel(a_userDatabaseService,
					m_userDatabaseTanksInfoTrovisViewService, itemTankInfo, this));
			a_userDatabaseService.TanksInfoChanged += UserDatabaseService_TanksInfoChanged;
			a_userDatabaseService.TanksInfoFilterChanged += UserDatabaseService_TanksInfoFilterChanged;
		}

		public ICollectionView UserDatabaseTankInfoView { get; }

		public CUserDatabaseTankInfoViewModel SelectedTankInfo
		{
			get => m_selectedTankInfo;
			set => setProperty(ref m_selectedTankInfo, value, nameof(SelectedTankInfo));
		}

		public CUserDatabaseToolBarTrayViewModel UserDatabaseToolBarTrayViewModel { get; }

		private void UserDatabaseService_TanksInfoChanged(object sender,
			NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddNewItems();
					break;

				// Position changes need no handling because the view orders items by label, not by
				// source order.
				case NotifyCollectionChangedAction.Move:
					break;

				case NotifyCollectionChangedAction.Remove:
					DeleteOldItems();
					break;

				case NotifyCollectionChangedAction.Replace:
					DeleteOldItems();
					AddNewItems();
					break;

				// Reset clears every wrapped record; records shown afterwards come only from later
				// Add notifications.
				case NotifyCollectionChangedAction.Reset:
					m_tankInfoViewModels.Clear();
					break;

				default:
					break;
			}

			void AddNewItems()
			{
				if (e.NewItems != null)
					foreach (var newTankInfo in e.NewItems)
						m_tankInfoViewModels.Add(new CUserDatabaseTankInfoViewModel(m_userDatabaseService,
							m_userDatabaseTanksInfoTrovisViewService, (CUserDatabaseTankInfo)newTankInfo, this));
			}

			void DeleteOldItems()
			{
				if (e.OldItems != null)
					foreach (var oldTankInfo in e.OldItems)
					{
						// Matching uses reference identity of the wrapped record; Single throws if
						// no view model, or more than one, wraps the removed object.
						var tankInfoViewModel =
							m_tankInfoViewModels.Single(a_tankInfoViewModel =>
								(object)a_tankInfoViewModel.TankInfo == oldTankInfo);
						m_tankInfoViewModels.Remove(tankInfoViewModel);
					}
			}
		}

		private void UserDatabaseService_TanksInfoFilterChanged(object sender, EventArgs e)
		{
			// The predicate is first assigned on a filter change and replaced on each later one;
			// until then the view shows every item.
			UserDatabaseTankInfoView.Filter = a_item =>
			{
				var viewModel = (CUserDatabaseTankInfoViewModel)a_item;
				var filter = m_userDatabaseService.TanksInfoFilter.ToLowerInvariant();
				// An item stays visible when its label, translated container type, translated
				// bottom shape, length or diameter contains the filter text, ignoring case. For
				// the two numbers a '.' in the filter becomes ',', so typing 1.5 matches a length
				// whose ToString yields 1,5.
				return viewModel.TankInfo.label.ToLowerInvariant()
							.Contains(filter) | viewModel.TranslatedContainerType
							.ToLowerInvariant()
							.Contains(filter) | viewModel.TranslatedBottomShape.ToLowerInvariant()
							.Contains(filter) | viewModel.TankInfo.length
							.ToString()
							.ToLowerInvariant()
							.Contains(filter.Replace('.', ',')) | viewModel.TankInfo.diameter.ToString()
							.ToLowerInvariant()
							.Contains(filter.Replace('.', ','));
			};
		}

		public void SelectViewModelOfItem(object a_item)
		{
			// Unlike removal, this lookup uses Equals; when nothing matches, the selection becomes
			// null, and several matches throw.
			var tankInfoViewModel =
				m_tankInfoViewModels.SingleOrDefault(a_tankInfoViewModel =>
					a_tankInfoViewModel.TankInfo.Equals(a_item));
			SelectedTankInfo = tankInfoViewModel;
		}
	}
}
