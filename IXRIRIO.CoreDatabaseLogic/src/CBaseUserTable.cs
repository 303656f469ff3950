using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// A user table of the database (the entries of combo parameters): the compiled table fills the
	/// columns and rows; every cell is a link resolver, so a cell can follow other values. The flag
	/// arrays name per row the trees and parameters whose rights a row sets.
	/// </summary>
	public abstract class CBaseUserTable : CFunctionEnabled, IBaseUserTable
	{
		protected Dictionary<string, int> m_ColumnNames;
		protected List<CBaseLinkResolver[]> m_rows;

		protected int[][] m_nVisibleTreeIDs;
		protected int[][] m_nVisibleParameterIDs;
		protected bool[][] m_bVisibleTreeNegativLink;
		protected bool[][] m_bVisibleParameterNegativLink;
		protected int[][] m_nLockedTreeIDs;
		protected int[][] m_nLockedParameterIDs;
		protected bool[][] m_bLockedTreeNegativLink;
		protected bool[][] m_bLockedParameterNegativLink;
		protected int[][] m_nReadTreeIDs;
		protected int[][] m_nReadParameterIDs;
		protected bool[][] m_bReadTreeNegativLink;
		protected bool[][] m_bReadParameterNegativLink;
		protected int[][] m_nWriteTreeIDs;
		protected int[][] m_nWriteParameterIDs;
		protected bool[][] m_bWriteTreeNegativLink;
		protected bool[][] m_bWriteParameterNegativLink;
		protected int[][] m_nInvalidTreeIDs;
		protected int[][] m_nInvalidParameterIDs;
		protected bool[][] m_bInvalidTreeNegativLink;
		protected bool[][] m_bInvalidParameterNegativLink;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public CBaseUserTable(CBaseDatabase a_database)
		{
			m_database = a_database;
		}

		public int rowCount
		{
			get { return m_rows.Count; }
		}

		/// <summary>
		/// The cell in the named column of the row, null for an unknown column.
		/// </summary>
		public string getItem(int a_nParameterID, string a_strColumnName, int a_nRowIndex)
		{
			int nColumn;
			if (!m_ColumnNames.TryGetValue(a_strColumnName, out nColumn))
			{
				return null;
			}
			return m_rows[a_nRowIndex][nColumn].getCurrentValue(a_nParameterID);
		}

		/// <summary>
		/// The index of the row whose value column holds the value, -1 if none does.
		/// </summary>
		public int getRowIndexForValue(int a_nParameterID, string a_strValueColumnName, double a_fValue)
		{
			for (int i = 0; i < m_rows.Count; i++)
			{
				if (getValueForIndex(a_nParameterID, a_strValueColumnName, i) == a_fValue)
				{
					return i;
				}
			}
			return -1;
		}

		#region IBaseUserTable Members
		/// <summary>
		/// The names of the rows whose value lies in the range (all rows for an empty range).
		/// </summary>
		public string[] getCurrentNameColumn(int a_nParameterID, string a_strValueColumnName, string a_strNameColumnName, string a_strRange)
		{
			List<string> names = new List<string>();
			for (int i = 0; i < m_rows.Count; i++)
			{
				if (isInRange(getValueForIndex(a_nParameterID, a_strValueColumnName, i), a_strRange))
				{
					names.Add(getItem(a_nParameterID, a_strNameColumnName, i));
				}
			}
			return names.ToArray();
		}

		/// <summary>
		/// The icon of every row; -1 where a row has none or the table has no icon column.
		/// </summary>
		public int[] getAllIcons(int a_nParameterID)
		{
			int[] icons = new int[m_rows.Count];
			for (int i = 0; i < m_rows.Count; i++)
			{
				int nIcon;
				string strIcon = getItem(a_nParameterID, "ICON", i);
				icons[i] = int.TryParse(strIcon, NumberStyles.Integer, CultureInfo.InvariantCulture, out nIcon) ? nIcon : -1;
			}
			return icons;
		}

		public double getValueForIndex(int a_nParameterID, string a_strValueColumnName, int a_nRowIndex)
		{
			double fValue;
			CMathHelper.tryParseDouble(getItem(a_nParameterID, a_strValueColumnName, a_nRowIndex), out fValue);
			return fValue;
		}
		#endregion

		/// <summary>
		/// A range is a comma separated list of values and spans "min..max"; an empty range holds
		/// every value.
		/// </summary>
		internal static bool isInRange(double a_fValue, string a_strRange)
		{
			if (string.IsNullOrEmpty(a_strRange) || (a_strRange.Trim() == ""))
			{
				return true;
			}
			foreach (string strPart in a_strRange.Split(','))
			{
				double fMin;
				double fMax;
				int nIndex = strPart.IndexOf("..");
				if (nIndex < 0)
				{
					if (CMathHelper.tryParseDouble(strPart.Trim(), out fMin) && (fMin == a_fValue))
					{
						return true;
					}
				}
				else if (CMathHelper.tryParseDouble(strPart.Substring(0, nIndex).Trim(), out fMin) && CMathHelper.tryParseDouble(strPart.Substring(nIndex + 2).Trim(), out fMax) && (a_fValue >= fMin) && (a_fValue <= fMax))
				{
					return true;
				}
			}
			return false;
		}
	}
}
