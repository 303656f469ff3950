/*
 * Backs the user database toolbar with commands to add, import, load and save records and to reset
 * the filter, and shows the current file name. The constructor derives a data mode, media or
 * tanks, from the concrete type of the view service, and that mode decides which filter the reset
 * command clears. Handlers on the two services' PropertyChanged events keep the file names and the
 * online-mode flag current. After adding the record currently shown in the view service, the add
 * action asks the selection target to select it.
 */
using System;
using System.IO;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.ViewModels
{
	/// <summary>
	///     View model of the toolbar tray controls.
	/// </summary>
	public class CUserDatabaseToolBarTrayViewModel : CNotifyPropertyChangedObject
	{
		private string m_userDatabaseFileName;
		private string m_userDatabaseFullFileName;
		private IUserDatabaseService m_userDatabaseService;
		private IUserDatabaseTrovisViewService m_userDatabaseTrovisViewService;
		private IViewModelSelection m_viewModelSelection;

		public CUserDatabaseToolBarTrayViewModel(IUserDatabaseService a_userDatabaseService,
			IUserDatabaseTrovisViewService a_userDatabaseTrovisViewService,
			IViewModelSelection a_viewModelSelection)
		{
			// All three dependencies are required; a null one throws before any field is used.
			m_userDatabaseService = a_userDatabaseService ??
				throw new ArgumentNullException("The user database service argument may not be null!");
			m_userDatabaseTrovisViewService = a_userDatabaseTrovisViewService ??
				throw new ArgumentNullException("The user database TROVIS-VIEW service argument may not be null!");
			m_viewModelSelection = a_viewModelSelection ??
				throw new ArgumentNullException("The view model selection argument may not be null!");
			// Must run after m_userDatabaseTrovisViewService is assigned, because
			// DetermineDataMode tests that field rather than its argument.
			DataMode = DetermineDataMode(a_userDatabaseTrovisViewService);
			UserDatabaseService = a_userDatabaseService ?? throw new ArgumentNullException();

			// With a blank or whitespace name both file name properties stay null until the
			// service reports a new name.
			if (!string.IsNullOrWhiteSpace(a_userDatabaseService.UserDatabaseFileName))
			{
				UserDatabaseFileName = Path.GetFileName(a_userDatabaseService.UserDatabaseFileName);
				UserDatabaseFullFileName = Path.GetFullPath(a_userDatabaseService.UserDatabaseFileName);
			}

			AddNewItemCommand = new CRelayCommand(AddNewItemCommandAction);
			ImportUserDatabaseCommand = new CRelayCommand(a_userDatabaseService.ImportUserDatabase);
			LoadUserDatabaseCommand = new CRelayCommand(a_userDatabaseService.LoadUserDatabaseFrom);
			// The lambda ties the save command's availability to the service's modified flag, so
			// saving is offered only for unsaved changes.
			SaveUserDatabaseCommand = new CRelayCommand(a_userDatabaseService.SaveUserDatabase,
				() => a_userDatabaseService.IsUserDatabaseModified);
			SaveUserDatabaseAsCommand = new CRelayCommand(a_userDatabaseService.SaveUserDatabaseAs);
			// Clears only the filter of the current mode; in Unknown mode the command does
			// nothing.
			ResetFilterCommand = new CRelayCommand(() =>
			{
				if (DataMode == EUserDatabaseDataModes.Medium)
					a_userDatabaseService.MediumInfoFilter = string.Empty;
				else if (DataMode == EUserDatabaseDataModes.Tank)
					a_userDatabaseService.TanksInfoFilter = string.Empty;
			});

			// A non-blank name sets the bare file name and the absolute path, and a blank one sets
			// both to empty strings. For example, data\tanks.xml yields tanks.xml and that
			// relative path resolved against the current directory.
			m_userDatabaseService.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(a_userDatabaseService.UserDatabaseFileName))
					if (!string.IsNullOrWhiteSpace(a_userDatabaseService.UserDatabaseFileName))
					{
						UserDatabaseFileName = Path.GetFileName(a_userDatabaseService.UserDatabaseFileName);
						UserDatabaseFullFileName = Path.GetFullPath(a_userDatabaseService.UserDatabaseFileName);
					}
					else
					{
						UserDatabaseFileName = string.Empty;
						UserDatabaseFullFileName = string.Empty;
					}
			};
			// IsOnlineModeActive only forwards the service flag, so its change notification is
			// raised here whenever the service reports that the flag changed.
			m_userDatabaseTrovisViewService.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName ==
					nameof(m_userDatabaseTrovisViewService.isOnlineModeActive)
				)
					raisePropertyChangedEvent(nameof(IsOnlineModeActive));
			};
		}

		/// <summary>
		///     Command action to add new item to database.
		/// </summary>
		public ICommand AddNewItemCommand { get; }

		/// <summary>
		///     The mode of displayed data.
		/// </summary>
		public EUserDatabaseDataModes DataMode { get; }

		/// <summary>
		///     Command action to import a user database.
		/// </summary>
		public ICommand ImportUserDatabaseCommand { get; }

		/// <summary>
		///     Value is true, if TROVIS-VIEW is in online mode.
		/// </summary>
		public bool IsOnlineModeActive => m_userDatabaseTrovisViewService.isOnlineModeActive;

		/// <summary>
		///     Command action to reset the filter.
		/// </summary>
		public ICommand ResetFilterCommand { get; }

		/// <summary>
		///     Command action to load user database.
		/// </summary>
		public ICommand LoadUserDatabaseCommand { get; }

		/// <summary>
		///     Command action to save user database.
		/// </summary>
		public ICommand SaveUserDatabaseCommand { get; }

		/// <summary>
		///     Command action to save user database under new file name.
		/// </summary>
		public ICommand SaveUserDatabaseAsCommand { get; }

		/// <summary>
		///     The file name of currently loaded user data.
		/// </summary>
		public string UserDatabaseFileName
		{
			get => m_userDatabaseFileName;
			set => setProperty(ref m_userDatabaseFileName, value, nameof(UserDatabaseFileName));
		}

		/// <summary>
		///     The full file name of currently loaded user data.
		/// </summary>
		public string UserDatabaseFullFileName
		{
			get => m_userDatabaseFullFileName;
			set => setProperty(ref m_userDatabaseFullFileName, value, nameof(UserDatabaseFullFileName));
		}

		/// <summary>
		///     The user database service.
		/// </summary>
		public IUserDatabaseService UserDatabaseService { get; }

		/// <summary>
		/// Takes the record currently shown for the matching service type, adds it to the database
		/// and selects it; a null record leaves everything unchanged, and a service of neither type
		/// does nothing.
		/// </summary>
		private void AddNewItemCommandAction()
		{
			// Get current media info.
			if (m_userDatabaseTrovisViewService is IUserDatabaseMediaInfoTrovisViewService
				userDatabaseMediaInfoTrovisViewService)
			{
				var currentMediaInfo = userDatabaseMediaInfoTrovisViewService.GetCurrentMediumInfo();
				if (currentMediaInfo != null)
				{
					m_userDatabaseService.AddMediumInfo(currentMediaInfo);
					// The selection step comes after the add, so the new record can already have a
					// view model to be found.
					m_viewModelSelection.SelectViewModelOfItem(currentMediaInfo);
				}
			}

			// Get current tank info.
			else if (m_userDatabaseTrovisViewService is IUserDatabaseTanksInfoTrovisViewService
				userDatabaseTanksInfoTrovisViewService)
			{
				var currentTankInfo = userDatabaseTanksInfoTrovisViewService.GetCurrentTankInfo();
				if (currentTankInfo != null)
				{
					m_userDatabaseService.AddTankInfo(currentTankInfo);
					m_viewModelSelection.SelectViewModelOfItem(currentTankInfo);
				}
			}
		}

		/// <summary>
		/// Media info is checked first, so a service implementing both interfaces yields Medium;
		/// one implementing neither yields Unknown.
		/// </summary>
		private EUserDatabaseDataModes DetermineDataMode(object a_userDatabaseTrovisViewService)
		{
			if (a_userDatabaseTrovisViewService == null)
				throw new ArgumentNullException(nameof(a_userDatabaseTrovisViewService));

			if (m_userDatabaseTrovisViewService is IUserDatabaseMediaInfoTrovisViewService)
				return EUserDatabaseDataModes.Medium;
			if (m_userDatabaseTrovisViewService is IUserDatabaseTanksInfoTrovisViewService)
				return EUserDatabaseDataModes.Tank;
			return EUserDatabaseDataModes.Unknown;
		}
	}
}
