using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services;
using IXRIRIO.TV4Interfaces;
using Microsoft.Win32;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase.Services
{
	/// <summary>
	/// The user database of media and tanks that the media and the tanks view share: one instance
	/// per application, loaded from and saved to a user database file.
	/// </summary>
	public class CUserDatabaseService : CNotifyPropertyChangedObject, IUserDatabaseService
	{
		#region fields

		private const string FILE_FILTER = "User database (*.xml)|*.xml";

		private static readonly Dictionary<IApplicationInfo, CUserDatabaseService> s_instances = new Dictionary<IApplicationInfo, CUserDatabaseService>();

		private readonly IDialogService m_dialogService;
		private readonly List<CUserDatabaseMediumInfo> m_mediaInfo = new List<CUserDatabaseMediumInfo>();
		private readonly List<CUserDatabaseTankInfo> m_tanksInfo = new List<CUserDatabaseTankInfo>();
		private string m_mediumInfoFilter = string.Empty;
		private string m_tanksInfoFilter = string.Empty;
		private bool m_isUserDatabaseModified;
		private string m_userDatabaseFileName = string.Empty;

		#endregion fields

		public CUserDatabaseService(IDialogService a_dialogService)
		{
			m_dialogService = a_dialogService;
		}

		/// <summary>
		/// The instance of the application; a_create makes one when there is none yet.
		/// </summary>
		public static CUserDatabaseService GetInstance(IApplicationInfo a_applicationInfo, bool a_create)
		{
			lock (s_instances)
			{
				if (!s_instances.TryGetValue(a_applicationInfo, out CUserDatabaseService service) && a_create)
				{
					service = new CUserDatabaseService(new CDialogService(a_applicationInfo.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider));
					s_instances.Add(a_applicationInfo, service);
				}
				return service;
			}
		}

		#region events

		public event NotifyCollectionChangedEventHandler MediaInfoChanged;
		public event NotifyCollectionChangedEventHandler TanksInfoChanged;
		public event EventHandler MediumInfoFilterChanged;
		public event EventHandler TanksInfoFilterChanged;

		#endregion events

		#region properties

		public IEnumerable<CUserDatabaseMediumInfo> MediaInfo => m_mediaInfo;

		public IEnumerable<CUserDatabaseTankInfo> TanksInfo => m_tanksInfo;

		public string MediumInfoFilter
		{
			get => m_mediumInfoFilter;
			set
			{
				if (setProperty(ref m_mediumInfoFilter, value ?? string.Empty))
					MediumInfoFilterChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public string TanksInfoFilter
		{
			get => m_tanksInfoFilter;
			set
			{
				if (setProperty(ref m_tanksInfoFilter, value ?? string.Empty))
					TanksInfoFilterChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool IsUserDatabaseModified
		{
			get => m_isUserDatabaseModified;
			private set => setProperty(ref m_isUserDatabaseModified, value);
		}

		public string UserDatabaseFileName
		{
			get => m_userDatabaseFileName;
			private set => setProperty(ref m_userDatabaseFileName, value);
		}

		#endregion properties

		#region methods

		public bool AddMediumInfo(CUserDatabaseMediumInfo a_newMediumInfo) =>
			add(m_mediaInfo, a_newMediumInfo, MediaInfoChanged);

		public void AddMediaInfo(IEnumerable<CUserDatabaseMediumInfo> a_newMediaInfo)
		{
			foreach (CUserDatabaseMediumInfo mediumInfo in a_newMediaInfo)
				AddMediumInfo(mediumInfo);
		}

		public bool AddTankInfo(CUserDatabaseTankInfo a_newTankInfo) =>
			add(m_tanksInfo, a_newTankInfo, TanksInfoChanged);

		public void AddTanksInfo(IEnumerable<CUserDatabaseTankInfo> a_newTanksInfo)
		{
			foreach (CUserDatabaseTankInfo tankInfo in a_newTanksInfo)
				AddTankInfo(tankInfo);
		}

		public bool DeleteMediumInfo(CUserDatabaseMediumInfo a_oldMediumInfo) =>
			delete(m_mediaInfo, a_oldMediumInfo, MediaInfoChanged);

		public bool DeleteTankInfo(CUserDatabaseTankInfo a_oldTankInfo) =>
			delete(m_tanksInfo, a_oldTankInfo, TanksInfoChanged);

		public bool ReplaceMediumInfo(CUserDatabaseMediumInfo a_oldMediumInfo, CUserDatabaseMediumInfo a_newMediumInfo) =>
			replace(m_mediaInfo, a_oldMediumInfo, a_newMediumInfo, MediaInfoChanged);

		public bool ReplaceTankInfo(CUserDatabaseTankInfo a_oldTankInfo, CUserDatabaseTankInfo a_newTankInfo) =>
			replace(m_tanksInfo, a_oldTankInfo, a_newTankInfo, TanksInfoChanged);

		public void ImportUserDatabase()
		{
			string fileName = askForFileName(new OpenFileDialog());
			if (fileName != null)
				ImportUserDatabase(fileName);
		}

		/// <summary>
		/// Adds the entries of another user database to this one; entries that stand here already
		/// are skipped.
		/// </summary>
		public void ImportUserDatabase(string a_otherUserDatabaseFileName)
		{
			CUserDatabaseFile file = loadFile(a_otherUserDatabaseFileName);
			if (file != null)
			{
				AddMediaInfo(file.mediaInfo);
				AddTanksInfo(file.tanksInfo);
			}
		}

		public void LoadUserDatabase(string a_userDatabaseFileName)
		{
			CUserDatabaseFile file = loadFile(a_userDatabaseFileName);
			if (file == null)
				return;

			m_mediaInfo.Clear();
			m_mediaInfo.AddRange(file.mediaInfo);
			m_tanksInfo.Clear();
			m_tanksInfo.AddRange(file.tanksInfo);
			MediaInfoChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			TanksInfoChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			UserDatabaseFileName = a_userDatabaseFileName;
			IsUserDatabaseModified = false;
		}

		public void LoadUserDatabaseFrom()
		{
			string fileName = askForFileName(new OpenFileDialog());
			if (fileName != null)
				LoadUserDatabase(fileName);
		}

		/// <summary>
		/// Without a file name yet, asks for one.
		/// </summary>
		public void SaveUserDatabase()
		{
			if (string.IsNullOrWhiteSpace(UserDatabaseFileName))
				SaveUserDatabaseAs();
			else
				SaveUserDatabaseAs(UserDatabaseFileName);
		}

		public void SaveUserDatabaseAs()
		{
			string fileName = askForFileName(new SaveFileDialog());
			if (fileName != null)
				SaveUserDatabaseAs(fileName);
		}

		public void SaveUserDatabaseAs(string a_newName)
		{
			CUserDatabaseFile file = new CUserDatabaseFile();
			file.addMediaInfo(m_mediaInfo);
			file.addTanksInfo(m_tanksInfo);
			try
			{
				file.Save(a_newName, CUserDatabaseFile.MEDIA7_TURBO_DATASET_NAME);
			}
			catch (Exception ex)
			{
				m_dialogService.ShowError(ex.Message);
				return;
			}
			UserDatabaseFileName = a_newName;
			IsUserDatabaseModified = false;
		}

		private CUserDatabaseFile loadFile(string a_fileName)
		{
			try
			{
				return CUserDatabaseFile.LoadFromXml(a_fileName);
			}
			catch (Exception ex)
			{
				m_dialogService.ShowError(ex.Message);
				return null;
			}
		}

		private static string askForFileName(FileDialog a_fileDialog)
		{
			a_fileDialog.Filter = FILE_FILTER;
			return a_fileDialog.ShowDialog() == true ? a_fileDialog.FileName : null;
		}

		private bool add<T>(List<T> a_list, T a_item, NotifyCollectionChangedEventHandler a_changed)
		{
			if (a_item == null || a_list.Contains(a_item))
				return false;
			a_list.Add(a_item);
			a_changed?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, a_item));
			IsUserDatabaseModified = true;
			return true;
		}

		private bool delete<T>(List<T> a_list, T a_item, NotifyCollectionChangedEventHandler a_changed)
		{
			int index = a_list.IndexOf(a_item);
			if (index < 0)
				return false;
			a_list.RemoveAt(index);
			a_changed?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, a_item, index));
			IsUserDatabaseModified = true;
			return true;
		}

		/// <summary>
		/// Refused when the old entry is not there, or when the new one stands already as another
		/// entry.
		/// </summary>
		private bool replace<T>(List<T> a_list, T a_oldItem, T a_newItem, NotifyCollectionChangedEventHandler a_changed)
		{
			int index = a_list.IndexOf(a_oldItem);
			if (index < 0 || a_newItem == null || a_list.Where((item, i) => i != index).Contains(a_newItem))
				return false;
			a_list[index] = a_newItem;
			a_changed?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, a_newItem, a_oldItem, index));
			IsUserDatabaseModified = true;
			return true;
		}

		#endregion methods
	}
}
