using System;
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// The versions of a database. The compiled table fills the arrays (one entry per version) and
	/// creates the tables of a version; the tables of the current version are built when a version
	/// becomes current.
	/// </summary>
	public abstract class CBaseVersionTable : IBaseVersionTable
	{
		protected CBaseDatabase m_database;

		protected int[] m_nVersionNrs;
		protected int[] m_nVersionRangeMin;
		protected int[] m_nVersionRangeMax;
		protected int[] m_nVersionCompatibilityRangeMin;
		protected int[] m_nVersionCompatibilityRangeMax;
		protected bool[] m_bReleasedVersion;
		protected string[] m_strParameterTableTypeNames;
		/// <summary>
		/// Column name to column index of m_userColumns; the last column "VER" holds the version
		/// number.
		/// </summary>
		protected Dictionary<string, int> m_userColumnNames;
		/// <summary>
		/// [version index, column index]
		/// </summary>
		protected CBaseLinkResolver[,] m_userColumns;
		protected CBaseLinkResolver[][] m_convertFunctionParameters;
		/// <summary>
		/// Per version the version numbers from which it may be converted.
		/// </summary>
		protected int[][] m_nCompatibility;

		private int m_nCurrentVersionIndex = -1;
		private CBaseParameterTable m_currentParameterTable;
		private CBaseObjectParameterTable m_currentObjectParameterTable;
		private CBaseTreeTable m_currentTreeTable;
		private CBaseFunctionTable m_currentFunctionTable;
		private CBaseMainTable m_currentMainTable;
		private CBaseLevelTable m_currentLevelTable;
		private CBaseMenuTable m_currentMenuTable;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public CBaseVersionTable(CBaseDatabase a_database)
		{
			m_database = a_database;
		}

		protected abstract CBaseParameterTable createParameterTable(int a_nVersionIndex);
		protected abstract CBaseObjectParameterTable createObjectParameterTable(int a_nVersionIndex);
		protected abstract CBaseTreeTable createTreeTable(int a_nVersionIndex);
		protected abstract CBaseFunctionTable createFunctionTable(int a_nVersionIndex);
		protected abstract CBaseMainTable createMainTable(int a_nVersionIndex);
		protected abstract CBaseLevelTable createLevelTable(int a_nVersionIndex);
		protected abstract CBaseMenuTable createMenuTable(int a_nVersionIndex);

		public abstract string getVersionName(int a_nIndex);

		#region tables of the current version
		public CBaseParameterTable currentParameterTable { get { return m_currentParameterTable; } }
		public CBaseObjectParameterTable currentObjectParameterTable { get { return m_currentObjectParameterTable; } }
		public CBaseTreeTable currentTreeTable { get { return m_currentTreeTable; } }
		public CBaseFunctionTable currentFunctionTable { get { return m_currentFunctionTable; } }
		public CBaseMainTable currentMainTable { get { return m_currentMainTable; } }
		public CBaseLevelTable currentLevelTable { get { return m_currentLevelTable; } }
		public CBaseMenuTable currentMenuTable { get { return m_currentMenuTable; } }

		/// <summary>
		/// Makes the version at the index current and loads the defaults of its parameters.
		/// </summary>
		public void setCurrentVersionIndex(int a_nIndex)
		{
			setCurrentVersionIndex(a_nIndex, true);
		}

		/// <summary>
		/// Builds the tables of the version. A_bLoadParameterTable false keeps the parameter table
		/// (and so the values) of the current version, as a conversion does.
		/// </summary>
		protected virtual void setCurrentVersionIndex(int a_nIndex, bool a_bLoadParameterTable)
		{
			if ((a_nIndex < 0) || (a_nIndex >= m_nVersionNrs.Length))
			{
				throw new ArgumentOutOfRangeException(nameof(a_nIndex));
			}
			m_nCurrentVersionIndex = a_nIndex;
			// The function table comes first: parameters and trees call into it while they are set up.
			m_currentFunctionTable = createFunctionTable(a_nIndex);
			m_currentMainTable = createMainTable(a_nIndex);
			if ((m_currentMainTable.sdcProtcolTables != null) && (m_currentMainTable.sdcProtcolTables.Length > 0))
			{
				m_currentMainTable.sdcCurrentProtocolIndex = 0;
			}
			m_currentLevelTable = createLevelTable(a_nIndex);
			m_currentMenuTable = createMenuTable(a_nIndex);
			m_currentObjectParameterTable = createObjectParameterTable(a_nIndex);
			if (a_bLoadParameterTable || (m_currentParameterTable == null))
			{
				m_currentParameterTable = createParameterTable(a_nIndex);
			}
			m_currentTreeTable = createTreeTable(a_nIndex);
			m_currentTreeTable.rebuildParameterLookupDictionary(m_currentParameterTable);
			if (a_bLoadParameterTable)
			{
				m_currentTreeTable.loadDefaults(true);
			}
			else
			{
				m_currentTreeTable.loadDefaultFlags();
			}
		}

		/// <summary>
		/// Converts the current values to the version at the index: the tables of the target version
		/// are built, the parameters of the same IDs take over their values, and the conversion
		/// function of the main table runs.
		/// </summary>
		public virtual bool convertVersion(int a_nToVersionIndex, out bool a_bVersionChanged)
		{
			a_bVersionChanged = false;
			if (a_nToVersionIndex == m_nCurrentVersionIndex)
			{
				return true;
			}
			if (!isVersionCompatible(a_nToVersionIndex, false))
			{
				return false;
			}
			int nFrom = currentVersionNr;
			CBaseParameterTable oldParameterTable = m_currentParameterTable;
			CBaseParameterTable newParameterTable = createParameterTable(a_nToVersionIndex);
			foreach (KeyValuePair<int, IBaseParameter> pair in oldParameterTable.parameters)
			{
				IBaseParameter newParameter;
				CBaseParameter oldParam = pair.Value as CBaseParameter;
				// Values pass over between parameters of one kind only (value, text or combo).
				if (newParameterTable.parameters.TryGetValue(pair.Key, out newParameter) && (oldParam != null) && isSameKind(oldParam, newParameter))
				{
					CBaseParameter newParam = (CBaseParameter)newParameter;
					for (int i = 0; i < Math.Min(oldParam.dimension, newParam.dimension); i++)
					{
						if (oldParam.getIsParameterValueInitialized(i))
						{
							newParam.setRawValue(oldParam.getRawValue(i), i);
						}
					}
				}
			}
			m_currentParameterTable = newParameterTable;
			setCurrentVersionIndex(a_nToVersionIndex, false);
			a_bVersionChanged = true;
			int nTo = currentVersionNr;
			return m_database.delayMethodInvoker.invokeVersionConversionMethod(m_currentMainTable.convertVersion, nFrom, nTo);
		}

		private static bool isSameKind(CBaseParameter a_old, IBaseParameter a_new)
		{
			return ((a_old is CValueParameter) && (a_new is CValueParameter))
				|| ((a_old is CStringParameter) && (a_new is CStringParameter))
				|| ((a_old is CComboParameter) && (a_new is CComboParameter));
		}

		/// <summary>
		/// The arguments of the conversion function of the current version.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CBaseLinkResolver[] convertParameters
		{
			get { return m_convertFunctionParameters[m_nCurrentVersionIndex]; }
		}

		/// <summary>
		/// Value of a user column of the version table for the current version.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string getCurrentUserValue(int a_nCallerParameterID, string a_strColumn)
		{
			CBaseLinkResolver link = getUserValueLink(a_nCallerParameterID, a_strColumn);
			return (link == null) ? null : link.getCurrentValue(a_nCallerParameterID);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public CBaseLinkResolver getUserValueLink(int a_nCallerParameterID, string a_strColumn)
		{
			int nColumn;
			if (!m_userColumnNames.TryGetValue(a_strColumn, out nColumn))
			{
				return null;
			}
			return m_userColumns[m_nCurrentVersionIndex, nColumn];
		}
		#endregion

		#region IBaseVersionTable Members
		public int currentVersionNr { get { return m_nVersionNrs[m_nCurrentVersionIndex]; } }
		public int currentVersionIndex { get { return m_nCurrentVersionIndex; } }
		public string currentVersionRange { get { return getVersionRange(m_nCurrentVersionIndex); } }
		public int currentVersionRangeMin { get { return m_nVersionRangeMin[m_nCurrentVersionIndex]; } }
		public int currentVersionRangeMax { get { return m_nVersionRangeMax[m_nCurrentVersionIndex]; } }
		public string currentVersionName { get { return getVersionName(m_nCurrentVersionIndex); } }

		public int getVersionCount()
		{
			return m_nVersionNrs.Length;
		}

		public int getVersionNr(int a_nIndex)
		{
			return m_nVersionNrs[a_nIndex];
		}

		public int getVersionIndexForVersionNr(int a_nVersionNr)
		{
			return Array.IndexOf(m_nVersionNrs, a_nVersionNr);
		}

		public string getVersionRange(int a_nIndex)
		{
			if (m_nVersionRangeMin[a_nIndex] == m_nVersionRangeMax[a_nIndex])
			{
				return m_nVersionRangeMin[a_nIndex].ToString();
			}
			return m_nVersionRangeMin[a_nIndex] + ".." + m_nVersionRangeMax[a_nIndex];
		}

		public int getVersionRangeMin(int a_nIndex)
		{
			return m_nVersionRangeMin[a_nIndex];
		}

		public int getVersionRangeMax(int a_nIndex)
		{
			return m_nVersionRangeMax[a_nIndex];
		}

		public bool isVersionReleased(int a_nIndex)
		{
			return m_bReleasedVersion[a_nIndex];
		}

		/// <summary>
		/// A version may be converted to the version at the index when that one lists the current
		/// version number as compatible; forced, any version may.
		/// </summary>
		public bool isVersionCompatible(int a_nToVersionIndex, bool a_bForce)
		{
			if ((a_nToVersionIndex < 0) || (a_nToVersionIndex >= m_nVersionNrs.Length))
			{
				return false;
			}
			if (a_bForce || (a_nToVersionIndex == m_nCurrentVersionIndex))
			{
				return true;
			}
			return Array.IndexOf(m_nCompatibility[a_nToVersionIndex], currentVersionNr) >= 0;
		}

		public bool isVersionInCurrentVersionRange(int a_nVersionFromDevice)
		{
			return (a_nVersionFromDevice >= currentVersionRangeMin) && (a_nVersionFromDevice <= currentVersionRangeMax);
		}

		public bool isVersionInCurrentVersionCompatibilityRange(int a_nVersionFromDevice)
		{
			return (a_nVersionFromDevice >= m_nVersionCompatibilityRangeMin[m_nCurrentVersionIndex]) && (a_nVersionFromDevice <= m_nVersionCompatibilityRangeMax[m_nCurrentVersionIndex]);
		}

		public int getFittingVersionIndex(int a_nDeviceVersion, bool a_bIncludeNonReleased)
		{
			for (int i = 0; i < m_nVersionNrs.Length; i++)
			{
				if ((a_bIncludeNonReleased || m_bReleasedVersion[i]) && (a_nDeviceVersion >= m_nVersionRangeMin[i]) && (a_nDeviceVersion <= m_nVersionRangeMax[i]))
				{
					return i;
				}
			}
			return -1;
		}

		public int getCompatibleVersionIndex(int a_nDeviceVersion, bool a_bIncludeNonReleased)
		{
			for (int i = 0; i < m_nVersionNrs.Length; i++)
			{
				if ((a_bIncludeNonReleased || m_bReleasedVersion[i]) && (a_nDeviceVersion >= m_nVersionCompatibilityRangeMin[i]) && (a_nDeviceVersion <= m_nVersionCompatibilityRangeMax[i]))
				{
					return i;
				}
			}
			return -1;
		}

		public virtual void updateUserLevelInNewVersion()
		{
		}
		#endregion
	}
}
