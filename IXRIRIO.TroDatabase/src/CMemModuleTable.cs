/*
 * Holds a table whose name starts with "_MM" and converts it between this object and a two-column
 * Type/Name table in a data set. Its contents are a menu table name, a library name, an optional
 * registration name and four function parameter lists. loadFrom clears all fields, reads the rows
 * by Type key and then requires every entry except NAME before it removes the table from the data
 * set. saveTo writes the entries back in a fixed order. CMemModuleTableCollection is a typed list
 * of these tables, built on CollectionBase, with its own typed enumerator.
 */
using System;

namespace IXRIRIO.TroDatabase
{
	public class CMemModuleTable : ITroTable
	{
		#region --constructors--
		/// <summary>
		/// Leaves the four parameter lists null. loadFrom or copyFrom must set them before saveTo,
		/// which calls saveTolken on each of them.
		/// </summary>
		public CMemModuleTable(CVersionTable a_parent)
		{
			parent = a_parent;
		}
		public CMemModuleTable(CVersionTable a_parent, CMemModuleTable a_ToCopy)
		{
			parent = a_parent;
			copyFrom(a_ToCopy);
		}

		/// <summary>
		/// Copies the names and builds new parameter lists from those of a_Table; parent is not
		/// changed.
		/// </summary>
		public void copyFrom(CMemModuleTable a_Table)
		{
			this.name = a_Table.name;
			this.menuTable = a_Table.menuTable;
			this.m_strLibrary = a_Table.m_strLibrary;
			this.SCIServerStart = new CFunctionParameterList(a_Table.SCIServerStart);
			this.SCIConnect = new CFunctionParameterList(a_Table.SCIConnect);
			this.m_SCIClose = new CFunctionParameterList(a_Table.m_SCIClose);
			this.SCISettings = new CFunctionParameterList(a_Table.SCISettings);
			this.regName = a_Table.regName;
		}
		#endregion
		/// <summary>
		/// Backing field of SCIClose. It is filled from the Type key "SCIServerClose", not
		/// "SCIClose".
		/// </summary>
		private CFunctionParameterList m_SCIClose;
		private string m_strLibrary = "";

		#region --attributes--
		public string library
		{
			get
			{
				return m_strLibrary;
			}
			set
			{
				m_strLibrary = value;
			}
		}

		public string menuTable { get; set; } = "";

		public CFunctionParameterList SCIServerStart
		{
			get;
			set;
		}

		public CFunctionParameterList SCIConnect
		{
			get;
			set;
		}

		public CFunctionParameterList SCIClose
		{
			get
			{
				return m_SCIClose;
			}
			set
			{
				m_SCIClose = value;
			}
		}

		public CFunctionParameterList SCISettings
		{
			get;
			set;
		}

		public string regName { get; set; } = "";

		#endregion
		#region --functions--

		public CVersionTable parent { get; set; }


		public string name
		{
			get;
			set;
		}

		public override string ToString()
		{
			return this.name;
		}

		/// <summary>
		/// Accepts any table name beginning with "_MM", such as "_MM1". A missing table or a
		/// missing Type or Name column throws before any field is changed.
		/// </summary>
		public void loadFrom(IXRIRIO.TurboDataSet.CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
		{
			if (a_strTableName.StartsWith("_MM") == false)
				throw (
					new Exception(
						"Tabelle "
							+ a_strTableName
							+ ": Speicherstift/modul Tabellen müssen mit _MEMMODULE beginnen !"
					)
				);

			name = a_strTableName;

			TurboDataSet.CTurboDataTable table = a_DataSet.getTable(name);
			if (table == null)
				throw (new Exception("Tabelle " + name + " wurde nicht gefunden."));

			if (!table.containsColumn("Type"))
				throw (new Exception(name + " Tabelle muss eine Spalte Type haben."));
			if (!table.containsColumn("Name"))
				throw (new Exception(name + " Tabelle muss eine Spalte Name haben."));

			// Clears every field, so that the completeness checks after the loop catch entries
			// missing from this table instead of seeing values from an earlier load.
			menuTable = "";
			m_strLibrary = "";
			regName = "";
			SCIServerStart = null;
			SCIConnect = null;
			m_SCIClose = null;
			SCISettings = null;

			// Type keys must match exactly, including letter case. A repeated key overwrites the
			// earlier value, and any unlisted key aborts the load.
			for (int row = 0; row < table.getRowCount(); row++)
			{
				string lookup = table.getItem("Name", row);

				switch (table.getItem("Type", row))
				{
					case "MENU":
						menuTable = lookup;
						break;
					case "LIBRARY":
						m_strLibrary = lookup;
						break;
					case "NAME":
						regName = lookup;
						break;
					case "SCIServerStart":
						SCIServerStart = new CFunctionParameterList(lookup, a_LanguageTable, lstring.Source.FunctionArgument);
						break;
					case "SCIConnect":
						SCIConnect = new CFunctionParameterList(lookup, a_LanguageTable, lstring.Source.FunctionArgument);
						break;
					case "SCIServerClose":
						m_SCIClose = new CFunctionParameterList(lookup, a_LanguageTable, lstring.Source.FunctionArgument);
						break;
					case "SCIServerSettings":
						SCISettings = new CFunctionParameterList(lookup, a_LanguageTable, lstring.Source.FunctionArgument);
						break;
					default:
						throw (
							new Exception("Ungültiger Eintrag in Tabelle:" + name)
						);
				}
			}
			// All entries except NAME are mandatory. An empty MENU or LIBRARY value counts as
			// missing, just like an absent row.
			if (menuTable == "")
				throw (new Exception("Es muss eine MENU Tabelle angegeben werden."));
			if (m_strLibrary == "")
				throw (
					new Exception("Es muss einen LIBRARY Eintrag geben.")
				);
			if (SCIServerStart == null)
				throw (
					new Exception(
						"Es muss einen SCIServerStart Eintrag geben."
					)
				);
			if (SCIConnect == null)
				throw (
					new Exception(
						"Es muss einen SCIConnect Eintrag geben."
					)
				);
			if (m_SCIClose == null)
				throw (
					new Exception(
						"Es muss einen SCIServerClose Eintrag geben."
					)
				);
			if (SCISettings == null)
				throw (
					new Exception(
						"Es muss einen SCIServerSettings Eintrag geben."
					)
				);
			// The table is removed only after every check has passed; on any exception it stays in
			// the data set.
			a_DataSet.removeTable(a_strTableName);

		}

		/// <summary>
		/// MENU, LIBRARY and the four parameter lists are always written. NAME is written only when
		/// it is non-empty, matching its optional status in loadFrom.
		/// </summary>
		public void saveTo(IXRIRIO.TurboDataSet.CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
		{
			TurboDataSet.CTurboDataTable t = new TurboDataSet.CTurboDataTable(name);

			t.addColumn("Type");
			t.addColumn("Name");

			addRow(t, "MENU", menuTable);
			addRow(t, "LIBRARY", m_strLibrary);
			addRow(t, "SCIServerStart", SCIServerStart.saveTolken(a_LanguageTable));
			addRow(t, "SCIConnect", SCIConnect.saveTolken(a_LanguageTable));
			addRow(t, "SCIServerClose", m_SCIClose.saveTolken(a_LanguageTable));
			addRow(t, "SCIServerSettings", SCISettings.saveTolken(a_LanguageTable));
			if (regName != "")
				addRow(t, "NAME", regName);
			a_DataSet.addTable(t);
		}

		void addRow(TurboDataSet.CTurboDataTable a_table, string a_strType, string a_strName)
		{
			string[] data = new string[2];
			data[0] = a_strType;
			data[1] = a_strName;
			a_table.addRow(data);
		}

		#endregion
	}


	/// <summary>
	/// A list of CMemModuleTable objects built on CollectionBase. The indexer casts each stored
	/// object back to CMemModuleTable.
	/// </summary>
	public class CMemModuleTableCollection : System.Collections.CollectionBase
	{
		public CMemModuleTableCollection()
		{
		}

		public CMemModuleTable this[int index]
		{
			get
			{
				return (CMemModuleTable)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Returns the index at which value was stored, as given by the underlying list's Add.
		/// </summary>
		public int Add(CMemModuleTable value)
		{
			return List.Add(value);
		}

		public bool Contains(CMemModuleTable value)
		{
			return List.Contains(value);
		}

		public int IndexOf(CMemModuleTable value)
		{
			return List.IndexOf(value);
		}

		public void Remove(CMemModuleTable value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// foreach uses this public method, so loop variables get the typed Current without a cast.
		/// </summary>
		public CMemModuleTableCollectionEnumerator GetEnumerator()
		{
			return new CMemModuleTableCollectionEnumerator(this);
		}

		public void Insert(int index, CMemModuleTable value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Walks the collection by index. _index is -1 before the first MoveNext and is set to
		/// Count once the end is passed.
		/// </summary>
		public class CMemModuleTableCollectionEnumerator : System.Collections.IEnumerator
		{
			private int _index;
			private CMemModuleTable _currentElement;
			private CMemModuleTableCollection _collection;

			internal CMemModuleTableCollectionEnumerator(CMemModuleTableCollection collection)
			{
				_index = -1;
				_collection = collection;
			}

			public CMemModuleTable Current
			{
				get
				{
					// Throws both before the first MoveNext and after the end has been reached.
					if (_index == -1 || _index >= _collection.Count)
						throw new IndexOutOfRangeException("Enumerator not started.");
					return _currentElement;
				}
			}

			object System.Collections.IEnumerator.Current
			{
				get
				{
					if (_index == -1 || _index >= _collection.Count)
						throw new IndexOutOfRangeException("Enumerator not started.");
					return _currentElement;
				}
			}

			public void Reset()
			{
				_index = -1;
				_currentElement = null;
			}

			/// <summary>
			/// For a collection of two items, the first two calls move _index to 0 and then 1 and
			/// return true. The third call sets _index to 2 and returns false. Current returns the
			/// element cached at the last successful move.
			/// </summary>
			public bool MoveNext()
			{
				if (_index < _collection.Count - 1)
				{
					_index++;
					_currentElement = _collection[_index];
					return true;
				}
				else
				{
					_index = _collection.Count;
					return false;
				}
			}
		}
	}
}
