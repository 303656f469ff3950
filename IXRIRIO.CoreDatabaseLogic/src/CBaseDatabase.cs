using System;
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// Base of every compiled database: the compiled CDatabase fills the tables that do not depend
	/// on the version (directories, separators, user and struct tables, the version table), and the
	/// version table hands out the tables of the current version.
	/// </summary>
	public abstract class CBaseDatabase : IBaseDatabase, IApplicationInfo
	{
		protected Version m_databaseVersion;
		protected Dictionary<string, CBaseUserTable> m_userTables;
		protected Dictionary<string, CBaseStructTable> m_structTables;
		protected CBaseDirectoryTable m_directoryTable;
		protected CBaseSeparatorTable m_separatorTable;
		protected CBaseVersionTable m_versionTable;

		private int m_nUserLevel;
		private string m_strLanguage = "eng";
		private string m_strApplicationTitle;
		private Dictionary<string, object> m_additionalValues = new Dictionary<string, object>();

		public event EventHandler userLevelChangedEvent;
		public event EventHandler languageChangedEvent;

		protected CBaseDatabase()
		{
			delayMethodInvoker = new CSimpleDelayMethodInvoker();
		}

		public abstract string moduleName { get; }

		/// <summary>
		/// Calls that may wait for the device (actions, edits, version conversions) go through this
		/// invoker.
		/// </summary>
		public IDelayMethodInvoker delayMethodInvoker { get; set; }

		public Version databaseVersion
		{
			get { return m_databaseVersion; }
		}

		/// <summary>
		/// Databases from 4.2 on compute rights from the tree nodes' permissions.
		/// </summary>
		public bool isVersion42OrNewer
		{
			get { return (m_databaseVersion != null) && ((m_databaseVersion.Major > 4) || ((m_databaseVersion.Major == 4) && (m_databaseVersion.Minor >= 2))); }
		}

		public virtual string applicationTitle
		{
			get { return m_strApplicationTitle; }
			set { m_strApplicationTitle = value; }
		}

		public virtual string language
		{
			get { return m_strLanguage; }
			set
			{
				if (m_strLanguage != value)
				{
					m_strLanguage = value;
					onLanguageChanged();
				}
			}
		}

		public virtual bool isInlineEditRequired
		{
			get { return false; }
		}

		/// <summary>
		/// Texts of the database are held by id in the language tables of the program; without one
		/// the id shows as "$" and the id.
		/// </summary>
		public virtual string translateString(int a_nID)
		{
			return "$" + a_nID;
		}

		public virtual object getAdditionalValue(string a_strTolken)
		{
			object value;
			return m_additionalValues.TryGetValue(a_strTolken, out value) ? value : null;
		}

		public virtual void setAdditionalValue(string a_strTolken, object a_object)
		{
			m_additionalValues[a_strTolken] = a_object;
		}

		public IBaseDatabase getDatabase()
		{
			return this;
		}

		public int userLevel
		{
			get { return m_nUserLevel; }
			set
			{
				if (m_nUserLevel != value)
				{
					m_nUserLevel = value;
					onUserLevelChanged();
				}
			}
		}

		protected virtual void onUserLevelChanged()
		{
			// Rights of parameters, directories and separators follow the user level, once a
			// version is current.
			if ((m_versionTable != null) && (currentTreeTable != null))
			{
				currentTreeTable.loadDefaultFlags();
			}
			userLevelChangedEvent?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void onLanguageChanged()
		{
			languageChangedEvent?.Invoke(this, EventArgs.Empty);
		}

		#region tables
		public IBaseDirectoryTable directoryTable
		{
			get { return m_directoryTable; }
		}

		public IBaseSeparatorTable separatorTable
		{
			get { return m_separatorTable; }
		}

		public IBaseVersionTable versionTable
		{
			get { return m_versionTable; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public CBaseVersionTable versionTableInternal
		{
			get { return m_versionTable; }
		}

		public Dictionary<string, CBaseUserTable> userTables
		{
			get { return m_userTables; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Dictionary<string, CBaseStructTable> structTables
		{
			get { return m_structTables; }
		}

		public CBaseParameterTable currentParameterTable
		{
			get { return m_versionTable.currentParameterTable; }
		}

		IBaseParameterTable IBaseDatabase.currentParameterTable
		{
			get { return currentParameterTable; }
		}

		public CBaseObjectParameterTable currentObjectParameterTable
		{
			get { return m_versionTable.currentObjectParameterTable; }
		}

		public CBaseTreeTable currentTreeTable
		{
			get { return m_versionTable.currentTreeTable; }
		}

		IBaseTreeTable IBaseDatabase.currentTreeTable
		{
			get { return currentTreeTable; }
		}

		public CBaseFunctionTable currentFunctionTable
		{
			get { return m_versionTable.currentFunctionTable; }
		}

		public CBaseMainTable currentMainTable
		{
			get { return m_versionTable.currentMainTable; }
		}

		IBaseMainTable IBaseDatabase.currentMainTable
		{
			get { return currentMainTable; }
		}

		public CBaseLevelTable currentLevelTable
		{
			get { return m_versionTable.currentLevelTable; }
		}

		IBaseLevelTable IBaseDatabase.currentLevelTable
		{
			get { return currentLevelTable; }
		}

		public CBaseMenuTable currentMenuTable
		{
			get { return m_versionTable.currentMenuTable; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int currentSdcGlobalIndex
		{
			get { return currentMainTable.currentSdcGlobalIndex; }
		}
		#endregion
	}
}
