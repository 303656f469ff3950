/*
 * Holds the _VERSION table of a TroDatabase together with every sub-table it refers to, and loads
 * and saves them as one unit through a CTurboDataSet. loadFrom reads each _VERSION row into a
 * CVersionTableSet, keyed 0..n-1. It takes the referenced tree, main, menu, function, level, icon
 * and parameter tables out of the dataset through the find-or-load helpers, which share tables by
 * name through the per-type lists, and then sorts the remaining tables into protocol, help, struct
 * or user tables. Trees written as "X+_TREE400" are merged on load and recorded in
 * m_TreeOptimizeList. saveTo calls optimizeTrees to split the common nodes back into shared
 * tables, writes everything, then adds those nodes back to the trees.
 */
using IXRIRIO.TurboDataSet;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.TroDatabase
{
	/// <summary>TroDatabase: Datenbank-Tabelle Version</summary>
	/// <remarks>
	///	Synonym: _VERSION
	/// 
	/// </remarks>
	public class CVersionTable : CTroDBObject, ITroTable
	{
		/// <summary>Eltern-Datenbank</summary>
		private CTroDatabase m_parent;

		/// <summary>Liste von CVersionTableSet (SortedList kann auch einfach mit .Values wieder in IList gewandelt werden)</summary>
		private SortedList<int, CVersionTableSet> m_VERSIONSets = new SortedList<int, CVersionTableSet>();

		/// <summary>Tabellenset das mit Methoden aus CTroDatabase angesprochen wird.</summary>
		private CVersionTableSet m_currentVersionSet;

		/// <summary>Liste aller CTreeTable</summary>
		private List<CTreeTable> m_TREETables = new List<CTreeTable>();

		/// <summary>Liste aller CParameterTable</summary>
		private List<CParameterTable> m_PARAMETERTables = new List<CParameterTable>();

		/// <summary>Liste aller CObjectParameterTable</summary>
		private List<CObjectParameterTable> m_OBJECT_PARAMETERTables = new List<CObjectParameterTable>();

		/// <summary>Liste aller CMainTable</summary>
		private List<CMainTable> m_MAINTables = new List<CMainTable>();

		/// <summary>Liste aller CMenuTable</summary>
		private List<CMenuTable> m_MENUTables = new List<CMenuTable>();

		/// <summary>Liste aller CFunctionTable</summary>
		private List<CFunctionTable> m_FUNCTIONTables = new List<CFunctionTable>();

		/// <summary>Liste aller CLevelTable</summary>
		private List<CLevelTable> m_LEVELTables = new List<CLevelTable>();

		/// <summary>Liste aller CUserTable</summary>
		private List<CUserTable> m_UserTables = new List<CUserTable>();

		/// <summary>Liste aller CHelpTable</summary>
		private List<CHelpTable> m_HelpTables = new List<CHelpTable>();

		/// <summary>Liste aller CProtocolTable</summary>
		private List<CProtocolTable> m_ProtocolTables = new List<CProtocolTable>();

		/// <summary>Liste aller CStructTable</summary>
		private List<CStructTable> m_StructTables = new List<CStructTable>();

		/// <summary>Liste aller CIconTable</summary>
		private List<CIconTable> m_IconTables = new List<CIconTable>();

		/// <summary>Liste aller STANDARD Spaltennamen die bei Load erkannt werden</summary>
		private readonly string[] KNOWN_COLUMNS = { "ID", "Name", "VER", "_TREE", "_PARAMETER", "_OBJECT_PARAMETER", "_MAIN", "_MENU", "_FUNCTION", "_LEVEL", "Compatibility", "Parameter", "NameD", "Range", "CompatibilityRange", "Released" };

		/// <summary>Liste aller übrigen Spaltennamen</summary>
		private List<string> m_otherColumns = new List<string>();

		/// <summary>Liste wie bei Save Bäume zu einem einzigen "aber wenn nötig komprimiert" zusammengefasst wurden</summary>
		private List<CTreeOptimizeItem> m_TreeOptimizeList = new List<CTreeOptimizeItem>();

		/// <summary>Konstructor</summary>
		public CVersionTable(CTroDatabase a_parent)
		{
			// Starts with one empty version set under key 0 and makes it current, so a new
			// database has a version before anything is loaded. Only that set's TREE, MAIN,
			// FUNCTION, LEVEL and OBJECT_PARAMETER tables are registered in the type lists; its
			// PARAMETER and MENU are not added here, and saveTo writes only tables held in those
			// lists.
			m_parent = a_parent;

			CVersionTableSet newVersionSet = new CVersionTableSet(this);

			m_currentVersionSet = newVersionSet;
			m_VERSIONSets.Add(m_VERSIONSets.Count, newVersionSet);

			m_TREETables.Add(newVersionSet.TREE);
			m_MAINTables.Add(newVersionSet.MAIN);
			m_FUNCTIONTables.Add(newVersionSet.FUNCTION);
			m_LEVELTables.Add(newVersionSet.LEVEL);
			m_OBJECT_PARAMETERTables.Add(newVersionSet.OBJECT_PARAMETER);
		}

		/// <summary>Datenbank, zu der die Tabelle gehört</summary>
		public override CTroDatabase database
		{
			// Returns the same reference as parent.
			get
			{
				return m_parent;
			}
		}

		/// <summary>Eltern-Datenbank</summary>
		public CTroDatabase parent
		{
			get
			{
				return m_parent;
			}
			// Replacing the parent changes what database returns and which _STATIC version flags
			// loadFrom, saveTo and optimizeTrees consult; giveIconTable also reads its dataSet and
			// _LANGUAGE from here.
			set
			{
				m_parent = value;
			}
		}

		/// <summary>Liste von CTreeTable</summary>
		public List<CTreeTable> TREETables
		{
			// These getters hand out the live lists, so a caller that adds or removes tables
			// changes what saveTo writes and what the find-or-load helpers find by name.
			get
			{
				return m_TREETables;
			}
		}

		/// <summary>Liste von CParameterTable</summary>
		public List<CParameterTable> PARAMETERTables
		{
			get
			{
				return m_PARAMETERTables;
			}
		}

		/// <summary>Liste von CMainTable</summary>
		public List<CMainTable> MAINTables
		{
			get
			{
				return m_MAINTables;
			}
		}

		/// <summary>Liste von CMenuTable</summary>
		public List<CMenuTable> MENUTables
		{
			get
			{
				return m_MENUTables;
			}
		}

		/// <summary>Liste von CFunctionTable</summary>
		public List<CFunctionTable> FUNCTIONTables
		{
			get
			{
				return m_FUNCTIONTables;
			}
		}

		/// <summary>Liste von CLevelTable</summary>
		public List<CLevelTable> LEVELTables
		{
			get
			{
				return m_LEVELTables;
			}
		}

		/// <summary>Liste von CUserTable</summary>
		public List<CUserTable> UserTables
		{
			get
			{
				return m_UserTables;
			}
		}

		/// <summary>Liste von CHelpTable</summary>
		public List<CHelpTable> HelpTables
		{
			get
			{
				return m_HelpTables;
			}
		}

		/// <summary>Liste von CProtocolTable</summary>
		public List<CProtocolTable> ProtocolTables
		{
			get
			{
				return m_ProtocolTables;
			}
		}

		/// <summary>Liste von CStructTable</summary>
		public List<CStructTable> StructTables
		{
			get
			{
				return m_StructTables;
			}
		}

		/// <summary>Liste von CIconTable</summary>
		public List<CIconTable> IconTables
		{
			get
			{
				return m_IconTables;
			}
		}

		/// <summary>Liste von CObjectParameterTable</summary>
		public List<CObjectParameterTable> OBJECT_PARAMETERTables
		{
			get
			{
				return m_OBJECT_PARAMETERTables;
			}
		}

		/// <summary>Liste der Werte von CVersionTableSet</summary>
		public IList<CVersionTableSet> versionTableSets
		{
			// SortedList.Values is a read-only live view in key order; because the keys are kept
			// equal to positions 0..n-1, index i here is the set stored under key i, and adding
			// through this view throws NotSupportedException.
			get
			{
				return m_VERSIONSets.Values;
			}
		}

		public SortedList<int, CVersionTableSet> versionTableSetsSortedList
		{
			// Exposes the keyed list itself; additions must keep the keys dense as 0..n-1, because
			// the constructor and loadFrom use Count as the next key and a gap would make a later
			// Add(Count, ...) collide with an existing key and throw.
			get
			{
				return m_VERSIONSets;
			}
		}

		/// <summary>
		/// Removes the set at position a_nIndex (RemoveAt is positional, not by key) and refuses to
		/// drop the only remaining set. The keys are renumbered afterwards, e.g. removing index 1
		/// of keys {0,1,2} leaves the former key 2 under key 1. The removed set's sub-tables stay
		/// in the per-type lists and are still written by saveTo.
		/// </summary>
		public void removeTableSet(int a_nIndex)
		{
			if (m_VERSIONSets.Count <= 1)
			{
				throw new Exception("Es muss mind. eine Version erhalten bleiben.");
			}

			m_VERSIONSets.RemoveAt(a_nIndex);

			// Keep the keys equal to the positions 0..n-1.
			List<CVersionTableSet> remainingSets = new List<CVersionTableSet>(m_VERSIONSets.Values);
			m_VERSIONSets.Clear();
			for (int i = 0; i < remainingSets.Count; i++)
			{
				m_VERSIONSets.Add(i, remainingSets[i]);
			}

			// If the removed set was current, the last remaining set becomes current, the same
			// state loadFrom leaves behind.
			if (!m_VERSIONSets.ContainsValue(m_currentVersionSet))
			{
				m_currentVersionSet = m_VERSIONSets[m_VERSIONSets.Count - 1];
			}
		}

		/// <summary>
		/// Returns the already loaded tree with this exact name, or loads it from a_DataSet and
		/// appends it to m_TREETables, so several version rows naming the same tree share one
		/// object. An empty name, such as an empty _TREE cell, yields null instead of a table.
		/// </summary>
		private CTreeTable findOrLoadTreeTable(CLanguageTable a_LanguageTable, string a_strTableName, CTurboDataSet a_DataSet)
		{
			if (a_strTableName == "")
			{
				return null;
			}

			foreach (CTreeTable it in m_TREETables)
			{
				if (it.name == a_strTableName)
				{
					return it;
				}
			}

			CTreeTable found = new CTreeTable(this);
			found.loadFrom(a_DataSet, a_LanguageTable, a_strTableName);
			m_TREETables.Add(found);

			return found;
		}

		/// <summary>
		/// Same lookup-or-load scheme as findOrLoadTreeTable, over m_PARAMETERTables; an empty name
		/// gives null.
		/// </summary>
		private CParameterTable findOrLoadParameterTable(CLanguageTable a_LanguageTable, string a_strTableName, CTurboDataSet a_DataSet)
		{
			if (a_strTableName == "")
			{
				return null;
			}

			foreach (CParameterTable it in m_PARAMETERTables)
			{
				if (it.name == a_strTableName)
				{
					return it;
				}
			}

			CParameterTable found = new CParameterTable(this);
			found.loadFrom(a_DataSet, a_LanguageTable, a_strTableName);
			m_PARAMETERTables.Add(found);

			return found;
		}

		/// <summary>
		/// Same scheme written with LINQ: the first table whose name matches exactly is reused,
		/// otherwise one is loaded and appended to m_OBJECT_PARAMETERTables.
		/// </summary>
		private CObjectParameterTable findOrLoadObjectParameterTable(CLanguageTable a_LanguageTable, string a_strTableName, CTurboDataSet a_DataSet)
		{
			if (a_strTableName == "")
			{
				return null;
			}

			CObjectParameterTable existed = m_OBJECT_PARAMETERTables.Where(table => table.name == a_strTableName).FirstOrDefault();
			if (existed != null)
			{
				return existed;
			}

			CObjectParameterTable found = new CObjectParameterTable(this);
			found.loadFrom(a_DataSet, a_LanguageTable, a_strTableName);
			m_OBJECT_PARAMETERTables.Add(found);

			return found;
		}

		/// <summary>
		/// Same lookup-or-load scheme over m_MAINTables; an empty name gives null.
		/// </summary>
		private CMainTable findOrLoadMainTable(CLanguageTable a_LanguageTable, string a_strTableName, CTurboDataSet a_DataSet)
		{
			if (a_strTableName == "")
			{
				return null;
			}

			foreach (CMainTable it in m_MAINTables)
			{
				if (it.name == a_strTableName)
				{
					return it;
				}
			}

			CMainTable found = new CMainTable(this);
			found.loadFrom(a_DataSet, a_LanguageTable, a_strTableName);
			m_MAINTables.Add(found);

			return found;
		}

		/// <summary>
		/// Same lookup-or-load scheme over m_MENUTables; an empty _MENU cell gives a null MENU,
		/// which saveTo writes back as an empty cell.
		/// </summary>
		private CMenuTable findOrLoadMenuTable(CLanguageTable a_LanguageTable, string a_strTableName, CTurboDataSet a_DataSet)
		{
			if (a_strTableName == "")
			{
				return null;
			}

			foreach (CMenuTable it in m_MENUTables)
			{
				if (it.name == a_strTableName)
				{
					return it;
				}
			}

			CMenuTable found = new CMenuTable(this);
			found.loadFrom(a_DataSet, a_LanguageTable, a_strTableName);
			m_MENUTables.Add(found);

			return found;
		}

		/// <summary>
		/// Same lookup-or-load scheme over m_FUNCTIONTables; an empty name gives null.
		/// </summary>
		private CFunctionTable findOrLoadFunctionTable(CLanguageTable a_LanguageTable, string a_strTableName, CTurboDataSet a_DataSet)
		{
			if (a_strTableName == "")
			{
				return null;
			}

			foreach (CFunctionTable it in m_FUNCTIONTables)
			{
				if (it.name == a_strTableName)
				{
					return it;
				}
			}

			CFunctionTable found = new CFunctionTable(this);
			found.loadFrom(a_DataSet, a_LanguageTable, a_strTableName);
			m_FUNCTIONTables.Add(found);

			return found;
		}

		/// <summary>
		/// Same lookup-or-load scheme over m_LEVELTables; an empty name gives null.
		/// </summary>
		private CLevelTable findOrLoadLevelTable(CLanguageTable a_LanguageTable, string a_strTableName, CTurboDataSet a_DataSet)
		{
			if (a_strTableName == "")
			{
				return null;
			}

			foreach (CLevelTable it in m_LEVELTables)
			{
				if (it.name == a_strTableName)
				{
					return it;
				}
			}

			CLevelTable found = new CLevelTable(this);
			found.loadFrom(a_DataSet, a_LanguageTable, a_strTableName);
			m_LEVELTables.Add(found);

			return found;
		}

		[Obsolete("Die 'aktuelle Version' soll nicht mehr hier gespeichert werden. TroDatabase verwendet diese Information auch nicht mehr sondern benötigt diese an vielen Stellen als Argument. Es ist daher zu empfehlen, dass sich der Aufrufer selbst eine Variable anlegt, in der er speichert um welche Version 'es geht' und diese dann bei den entsprechenden Methoden angibt.")]
		public CVersionTableSet currentVersionSet
		{
			// During loadFrom this points at the row being built and is null between the row loop
			// and the end of the load, after which it is the last version set; removeTableSet
			// moves it to the last set when the current one is removed.
			get
			{
				return m_currentVersionSet;
			}
			set
			{
				m_currentVersionSet = value;
			}
		}

		/// <summary>
		/// Names of _VERSION columns that are not in KNOWN_COLUMNS, in the order they appeared;
		/// each version set's otherColumns holds one value per name in that same order, and saveTo
		/// writes them back as the trailing columns.
		/// </summary>
		public List<string> otherColumns
		{
			get
			{
				return m_otherColumns;
			}
		}

		/// <summary>
		/// Replaces the whole content with what a_DataSet holds: validates and reads _VERSION,
		/// loads every referenced sub-table, then turns each remaining table into a typed table
		/// until a_DataSet is empty. Order matters: typed tables are taken out before the row loop
		/// so rows can share them by name, _VERSION is removed before the final loop so that loop
		/// does not meet it, and tree clean-up runs last because it needs every row's TREE
		/// reference.
		/// </summary>
		public void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
		{
			//Reset table
			m_VERSIONSets.Clear();
			// Clearing first means the find-or-load helpers can only return tables from this load,
			// not from an earlier one.
			m_TREETables.Clear();
			m_PARAMETERTables.Clear();
			m_MAINTables.Clear();
			m_MENUTables.Clear();
			m_FUNCTIONTables.Clear();
			m_LEVELTables.Clear();
			m_UserTables.Clear();
			m_HelpTables.Clear();
			m_ProtocolTables.Clear();
			m_currentVersionSet = null;
			m_otherColumns.Clear();
			m_IconTables.Clear();
			m_OBJECT_PARAMETERTables.Clear();

			//Load table
			CTurboDataTable dataTable = a_DataSet.getTable("_VERSION");
			// Each failed check throws a plain Exception; ID, Name and VER are the only required
			// columns, every other known column has a default further down.
			if (dataTable == null)
			{
				throw new Exception("Tabelle _VERSION wurde nicht gefunden.");
			}
			if (!dataTable.containsColumn("ID"))
			{
				throw new Exception("_VERSION Tabelle muss eine Spalte ID haben.");
			}
			if (!dataTable.containsColumn("Name"))
			{
				throw new Exception("_VERSION Tabelle muss eine Spalte Name haben.");
			}
			if (!dataTable.containsColumn("VER"))
			{
				throw new Exception("_VERSION Tabelle muss eine Spalte VER haben.");
			}
			if (dataTable.getRowCount() < 1)
			{
				throw new Exception("_VERSION Tabelle muss mind. eine Zeile haben");
			}

			// Any column not in KNOWN_COLUMNS is kept by name and carried through load and save,
			// e.g. a column Comment becomes an entry of m_otherColumns.
			for (int col = 0; col < dataTable.getColumnCount(); col++)
			{
				bool known = false;
				string colName = dataTable.getColumnName(col);
				foreach (string s in KNOWN_COLUMNS)
				{
					if (s == colName)
					{
						known = true;
						break;
					}
				}
				if (!known)
				{
					m_otherColumns.Add(colName);
				}
			}

			// find all Main tables
			for (int tablePos = 0; tablePos < a_DataSet.getTableCount(); tablePos++)
			{
				// After each hit tablePos becomes -1, so the loop restarts at index 0; it can end
				// only if loading takes the matched table out of a_DataSet, since otherwise the
				// restart would find it again. Names with other prefixes, such as _SDC, _HELP,
				// STRUCT_, _OBJECT_PARAMETER and user tables, are passed over and stay for later.
				if (a_DataSet.getTable(tablePos).name.StartsWith("_MAIN"))
				{
					findOrLoadMainTable(a_LanguageTable, a_DataSet.getTable(tablePos).name, a_DataSet);
					tablePos = -1;
				}
				else if (a_DataSet.getTable(tablePos).name.StartsWith("_TREE"))
				{
					findOrLoadTreeTable(a_LanguageTable, a_DataSet.getTable(tablePos).name, a_DataSet);
					tablePos = -1;
				}
				else if (a_DataSet.getTable(tablePos).name.StartsWith("_MENU"))
				{
					findOrLoadMenuTable(a_LanguageTable, a_DataSet.getTable(tablePos).name, a_DataSet);
					tablePos = -1;
				}
				else if (a_DataSet.getTable(tablePos).name.StartsWith("_LEVEL"))
				{
					findOrLoadLevelTable(a_LanguageTable, a_DataSet.getTable(tablePos).name, a_DataSet);
					tablePos = -1;
				}
				else if (a_DataSet.getTable(tablePos).name.StartsWith("_FUNCTION"))
				{
					findOrLoadFunctionTable(a_LanguageTable, a_DataSet.getTable(tablePos).name, a_DataSet);
					tablePos = -1;
				}
				else if (a_DataSet.getTable(tablePos).name.StartsWith("_ICON"))
				{
					// Icon tables go through giveIconTable, which loads from the parent's dataSet
					// and _LANGUAGE rather than from a_DataSet and a_LanguageTable.
					giveIconTable(a_DataSet.getTable(tablePos).name);
					tablePos = -1;
				}
				else if (a_DataSet.getTable(tablePos).name.StartsWith("_PARAMETER"))
				{
					findOrLoadParameterTable(a_LanguageTable, a_DataSet.getTable(tablePos).name, a_DataSet);
					tablePos = -1;
				}
			}

			// _OBJECT_PARAMETER tables get their own pass after the others, with the same
			// restart-at-zero scan.
			for (int tablePos = 0; tablePos < a_DataSet.getTableCount(); tablePos++)
			{
				if (a_DataSet.getTable(tablePos).name.StartsWith("_OBJECT_PARAMETER"))
				{
					findOrLoadObjectParameterTable(a_LanguageTable, a_DataSet.getTable(tablePos).name, a_DataSet);
					tablePos = -1;
				}
			}

			// fill the VersionTableSets
			List<string> treeOptimized = new List<string>();
			List<CTreeTable> treeOptimizedToDelete = new List<CTreeTable>();

			// Optimize Tree
			m_TreeOptimizeList.Clear();
			// This first pass over the _TREE cells only records merge groups: for "X+Y+_TREE400"
			// it calls addTreeOptimize(_TREE400, X) and addTreeOptimize(_TREE400, Y), so groups X
			// and Y each list _TREE400. A cell without '+', or with '+' only at position 0, is a
			// plain name.
			if (dataTable.containsColumn("_TREE"))
			{
				for (int row = 0; row < dataTable.getRowCount(); row++)
				{
					string s = dataTable.getItem("_TREE", row);
					if (s.IndexOf('+') > 0)
					{
						string[] treeTables = s.Split(new char[] { '+' });
						for (int i = 0; i < treeTables.Length - 1; i++)
						{
							addTreeOptimize(treeTables[treeTables.Length - 1], treeTables[i]);
						}
					}
				}
			}

			// load from
			for (int row = 0; row < dataTable.getRowCount(); row++)
			{
				// Each _VERSION row becomes one set; it is current while its cells are read and is
				// stored under key m_VERSIONSets.Count when finished, so the keys follow row order
				// 0..n-1.
				CVersionTableSet newVersionSet = new CVersionTableSet(this);

				m_currentVersionSet = newVersionSet;

				{
					newVersionSet.name = a_LanguageTable.getLString(dataTable.getItem("Name", row), lstring.Source.VersionName);
					// VER is parsed as unsigned and then cast to int, so a negative or non-numeric
					// cell throws instead of loading.
					newVersionSet.version = (int)uint.Parse(dataTable.getItem("VER", row));
				}
				{
					if (dataTable.containsColumn("Range") && dataTable.getItem("Range", row) != "")
					{
						newVersionSet.range = dataTable.getItem("Range", row);
					}
					else
					{
						// Without a Range value the range spans the decade of the version: VER 403
						// gives 403/10*10+9 = 409, so "403..409"; VER 400 gives "400..409". A
						// missing CompatibilityRange then copies this range.
						newVersionSet.range = newVersionSet.version.ToString() + ".." + ((newVersionSet.version / 10) * 10 + 9).ToString();
					}
					if (dataTable.containsColumn("CompatibilityRange") && dataTable.getItem("CompatibilityRange", row) != "")
					{
						newVersionSet.compatibilityRange = dataTable.getItem("CompatibilityRange", row);
					}
					else
					{
						// insert a default value because this is a standard situation
						newVersionSet.compatibilityRange = newVersionSet.range;
					}
					if (dataTable.containsColumn("Released"))
					{
						// Any value other than "false" in any letter case counts as released, an
						// empty cell included; without the column the set keeps its own default.
						// saveTo writes bool.ToString(), "True" or "False", which reads back the
						// same.
						newVersionSet.released = (dataTable.getItem("Released", row).ToLower() != "false");
					}
					if (dataTable.containsColumn("Compatibility"))
					{
						string s = dataTable.getItem("Compatibility", row);
						if (s != "")
						{
							// Compatibility is a comma list of unsigned numbers, e.g. "1,4" gives
							// {1, 4}; an empty cell keeps the set's default, while a blank entry
							// such as "1,,4" makes uint.Parse throw.
							string[] strGrades = s.Split(new char[] { ',' });
							int[] grades = new int[strGrades.Length];
							for (int i = 0; i < strGrades.Length; i++)
							{
								grades[i] = (int)uint.Parse(strGrades[i]);
							}
							newVersionSet.compatibility = grades;
						}
					}
					if (dataTable.containsColumn("Parameter"))
					{
						newVersionSet.versionConversionParameter.parse(dataTable.getItem("Parameter", row), a_LanguageTable, lstring.Source.FunctionArgument);
					}
				}
				{
					// For each sub-table a present column supplies the table name per row, while a
					// missing column falls back to the default name such as "_MAIN"; an empty cell
					// makes the helper return null for that set.
					if (dataTable.containsColumn("_MAIN"))
					{
						newVersionSet.MAIN = findOrLoadMainTable(a_LanguageTable, dataTable.getItem("_MAIN", row), a_DataSet);
					}
					else
					{
						newVersionSet.MAIN = findOrLoadMainTable(a_LanguageTable, "_MAIN", a_DataSet);
					}
					if (dataTable.containsColumn("_LEVEL"))
					{
						newVersionSet.LEVEL = findOrLoadLevelTable(a_LanguageTable, dataTable.getItem("_LEVEL", row), a_DataSet);
					}
					else
					{
						newVersionSet.LEVEL = findOrLoadLevelTable(a_LanguageTable, "_LEVEL", a_DataSet);
					}
					if (dataTable.containsColumn("_FUNCTION"))
					{
						newVersionSet.FUNCTION = findOrLoadFunctionTable(a_LanguageTable, dataTable.getItem("_FUNCTION", row), a_DataSet);
					}
					else
					{
						newVersionSet.FUNCTION = findOrLoadFunctionTable(a_LanguageTable, "_FUNCTION", a_DataSet);
					}
					if (dataTable.containsColumn("_PARAMETER"))
					{
						// On 4.2 and newer a _PARAMETER column is rejected. Without the column,
						// older databases load the default "_PARAMETER" table, and newer ones
						// leave PARAMETER to be set from OBJECT_PARAMETER below.
						if (parent._STATIC.isVersion42OrNewer)
						{
							throw new NotSupportedException("In der Version 4.2 der Datenbank gibt es keine _PARAMETER-Spalte in der _VERSION Tabelle mehr. Verwenden Sie _OBJECT_PARAMETER.");
						}
						newVersionSet.PARAMETER = findOrLoadParameterTable(a_LanguageTable, dataTable.getItem("_PARAMETER", row), a_DataSet);
					}
					else
					{
						if (!parent._STATIC.isVersion42OrNewer)
						{
							newVersionSet.PARAMETER = findOrLoadParameterTable(a_LanguageTable, "_PARAMETER", a_DataSet);
						}					
					}
					if (dataTable.containsColumn("_TREE"))
					{
						string s = dataTable.getItem("_TREE", row);
						// A merged cell such as "X+_TREE400" makes the last name the set's own
						// tree and adds the nodes of every earlier tree to it. treeOptimized holds
						// the names already filled, so a second row naming _TREE400 reuses that
						// tree without adding the nodes again. The donor trees are recorded in
						// treeOptimizedToDelete for the clean-up after all tables are loaded.
						if (s.IndexOf('+') > 0)
						{
							string[] treeTables = s.Split(new char[] { '+' });
							newVersionSet.TREE = findOrLoadTreeTable(a_LanguageTable, treeTables[treeTables.Length - 1], a_DataSet);
							if (!treeOptimized.Contains(newVersionSet.TREE.name))
							{
								for (int i = 0; i < treeTables.Length - 1; i++)
								{
									CTreeTable tree = findOrLoadTreeTable(a_LanguageTable, treeTables[i], a_DataSet);
									foreach (CTreeNode node in tree.TREENodes)
									{
										newVersionSet.TREE.TREENodes.Add(new CTreeNode(newVersionSet.TREE, node));
									}
									if (!treeOptimizedToDelete.Contains(tree))
									{
										treeOptimizedToDelete.Add(tree);
									}
								}
								treeOptimized.Add(newVersionSet.TREE.name);
							}
						}
						else
						{
							newVersionSet.TREE = findOrLoadTreeTable(a_LanguageTable, s, a_DataSet);
						}
					}
					else
					{
						newVersionSet.TREE = findOrLoadTreeTable(a_LanguageTable, "_TREE", a_DataSet);
					}

					if (dataTable.containsColumn("_MENU"))
					{
						newVersionSet.MENU = findOrLoadMenuTable(a_LanguageTable, dataTable.getItem("_MENU", row), a_DataSet);
					}
					else
					{
						newVersionSet.MENU = findOrLoadMenuTable(a_LanguageTable, "_MENU", a_DataSet);
					}
					// On 4.2 and newer PARAMETER and OBJECT_PARAMETER refer to the same table, so
					// code reading either property sees the object parameters.
					if (parent._STATIC.isVersion42OrNewer)
					{
						if (dataTable.containsColumn("_OBJECT_PARAMETER"))
						{
							newVersionSet.OBJECT_PARAMETER = findOrLoadObjectParameterTable(a_LanguageTable, dataTable.getItem("_OBJECT_PARAMETER", row), a_DataSet);
							newVersionSet.PARAMETER = newVersionSet.OBJECT_PARAMETER;
						}
						else
						{
							newVersionSet.OBJECT_PARAMETER = findOrLoadObjectParameterTable(a_LanguageTable, "_OBJECT_PARAMETER", a_DataSet);
							newVersionSet.PARAMETER = newVersionSet.OBJECT_PARAMETER;
						}
					}
				}

				// One value per unknown column, in m_otherColumns order, which saveTo relies on
				// when it writes them back by position.
				foreach (string colName in m_otherColumns)
				{
					newVersionSet.otherColumns.Add(new CFunctionParameterListLinkedString(dataTable.getItem(colName, row), a_LanguageTable, lstring.Source.VersionLink, true));
				}

				m_VERSIONSets.Add(m_VERSIONSets.Count, newVersionSet);
			}
			m_currentVersionSet = null;

			//Reset Version table
			a_DataSet.removeTable("_VERSION");

			// load all other Tables
			while (a_DataSet.getTableCount() > 0)
			{
				// Always takes table 0, so the loop relies on each loadFrom below removing that
				// table from a_DataSet. The typed tables from the earlier scans are expected to be
				// gone by now, which is why meeting one of their prefixes again throws an internal
				// error.
				string strTableName = a_DataSet.getTable(0).name;

				if (strTableName.StartsWith("_"))
				{
					ITroTable specificTable = null;
					IList specificList = null;

					if (strTableName.StartsWith("_MAIN"))
					{
						throw new Exception("Interner Fehler. Tabelle sollte schon längst geladen sein.");
					}
					else if (strTableName.StartsWith("_TREE"))
					{
						throw new Exception("Interner Fehler. Tabelle sollte schon längst geladen sein.");
					}
					else if (strTableName.StartsWith("_PARAMETER"))
					{
						throw new Exception("Interner Fehler. Tabelle sollte schon längst geladen sein.");
					}
					else if (strTableName.StartsWith("_OBJECT_PARAMETER"))
					{
						throw new Exception("Interner Fehler. Tabelle sollte schon längst geladen sein.");
					}
					else if (strTableName.StartsWith("_SDC"))
					{
						specificTable = new CProtocolTable(this);
						specificList = m_ProtocolTables;
					}
					else if (strTableName.StartsWith("_HELP"))
					{
						specificTable = new CHelpTable(this);
						specificList = m_HelpTables;
					}
					else if (strTableName.StartsWith("_MENU"))
					{
						throw new Exception("Interner Fehler. Tabelle sollte schon längst geladen sein.");
					}
					else if (strTableName.StartsWith("_LEVEL"))
					{
						throw new Exception("Interner Fehler. Tabelle sollte schon längst geladen sein.");
					}
					else if (strTableName.StartsWith("_FUNCTION"))
					{
						throw new Exception("Interner Fehler. Tabelle sollte schon längst geladen sein.");
					}
					else if (strTableName.StartsWith("_ICON"))
					{
						throw new Exception("Interner Fehler. Tabelle sollte schon längst geladen sein.");
					}

					if (specificTable == null)
					{
						// An underscore name that is neither _SDC nor _HELP has no table type and
						// stops the load, e.g. _FOO1.
						throw new Exception("Tabelle :" + strTableName + " kann nicht geladen werden. Unbekannter Typ(Typ wird am Namen erkannt, z.B. _PARAMETER400 ist eine Parametertabelle.)");
					}

					specificTable.loadFrom(a_DataSet, a_LanguageTable, strTableName);
					specificList.Add(specificTable);
				}
				else if (strTableName.StartsWith("STRUCT_"))
				{
					// Names starting with STRUCT_ become struct tables; every other name without a
					// leading underscore becomes a user table.
					CStructTable strucTable = new CStructTable(this);
					strucTable.loadFrom(a_DataSet, a_LanguageTable, strTableName);
					m_StructTables.Add(strucTable);
				}
				else
				{
					CUserTable userTable = new CUserTable(this);
					userTable.loadFrom(a_DataSet, a_LanguageTable, strTableName);
					m_UserTables.Add(userTable);
				}
			}
			// Only now, with all tables loaded, does the last version set become current.
			m_currentVersionSet = m_VERSIONSets[m_VERSIONSets.Count - 1];

			// Update Tree if we have Optimized Trees
			for (int i = 0; i < m_TREETables.Count; i++)
			{
				// A donor tree from a merged cell that no version set uses as its own TREE is
				// dropped, since its nodes were added to the merged trees. A donor still used
				// directly gets a fresh name, "_TREE_" plus a 32-digit hex GUID, and joins the
				// merge group named after its old name, so optimizeTrees treats it like the other
				// trees of that group.
				if (treeOptimizedToDelete.Contains(m_TREETables[i]))
				{
					bool hasReference = false;
					foreach (CVersionTableSet versionTableSet in m_VERSIONSets.Values)
					{
						if (versionTableSet.TREE == m_TREETables[i])
						{
							hasReference = true;
							break;
						}
					}

					if (!hasReference)
					{
						m_TREETables.RemoveAt(i);
						// Stepping back keeps the tree that moved into slot i from being skipped.
						i--;
						continue;
					}

					string newName = "_TREE_" + Guid.NewGuid().ToString("N");
					addTreeOptimize(newName, m_TREETables[i].name);
					m_TREETables[i].name = newName;
					m_TREETables[i].rebuildTree();
				}
				else
				{
					m_TREETables[i].rebuildTree();
				}
			}
			// Rebuild all Trees
			for (int i = 0; i < m_TREETables.Count; i++)
			{
				// Sort order and edit column are set for every tree only after all renaming and
				// removal is done.
				m_TREETables[i].rebuildSortOrder();
				m_TREETables[i].invertEditColumn();
			}

		}

		/// <summary>
		/// Groups real tree names under the shared table name a_strOptimizedName: the first call
		/// for a name creates a CTreeOptimizeItem, and later calls add each real name once.
		/// Example: addTreeOptimize(_TREE400, X) then addTreeOptimize(_TREE410, X) yields one item
		/// X with [_TREE400, _TREE410]; repeating either call changes nothing.
		/// </summary>
		private void addTreeOptimize(string a_strRealName, string a_strOptimizedName)
		{
			foreach (CTreeOptimizeItem it in m_TreeOptimizeList)
			{
				if (it.newTableName == a_strOptimizedName)
				{
					if (!it.treeTables.Contains(a_strRealName))
					{
						it.treeTables.Add(a_strRealName);
					}
					return;
				}
			}
			m_TreeOptimizeList.Add(new CTreeOptimizeItem(new string[] { a_strRealName }, a_strOptimizedName));
		}

		/// <summary>
		/// saveTo and optimizeTrees read this list and loadFrom clears and refills it; on 4.2 and
		/// newer a non-empty list makes saveTo throw through optimizeTrees.
		/// </summary>
		public List<CTreeOptimizeItem> treeOptimizeList
		{
			get
			{
				return m_TreeOptimizeList;
			}
			set
			{
				m_TreeOptimizeList = value;
			}
		}

		/// <summary>
		/// Writes _VERSION plus every registered table into a_DataSet. optimizeTrees runs first and
		/// removes the shared nodes from the in-memory trees, so the trees are written without
		/// them; afterwards the shared nodes are added back and the trees rebuilt. If a write
		/// throws before that step, the trees stay without the shared nodes.
		/// </summary>
		public void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
		{

			// First we try to Optimize Trees if we have to
			List<CTreeTable> optimizedTrees = optimizeTrees();


			//Create Table
			CTurboDataTable dataTable = new CTurboDataTable("_VERSION");

			// Counts the 11 columns that are always added (ID, Name, VER, Range,
			// CompatibilityRange, Released, _TREE, one parameter column, _MAIN, _FUNCTION,
			// _LEVEL); each optional column adds one, and the row loop below must fill the cells
			// in exactly the order the columns are added.
			int nColumns = 11;

			dataTable.addColumn("ID");
			dataTable.addColumn("Name");
			if (a_bExplain)
			{
				dataTable.addColumn("NameD");
				nColumns += 1;
			}
			dataTable.addColumn("VER");
			dataTable.addColumn("Range");
			dataTable.addColumn("CompatibilityRange");
			dataTable.addColumn("Released");
			dataTable.addColumn("_TREE");
			if (parent._STATIC.isVersion42OrNewer)
			{
				dataTable.addColumn("_OBJECT_PARAMETER");
			}
			else
			{
				dataTable.addColumn("_PARAMETER");
			}
			dataTable.addColumn("_MAIN");

			bool needColumnCompatibility = false;
			bool needColumnParameter = false;
			bool needColumnMenu = false;
			// An optional column is written only if at least one set needs it; MENU counts only
			// when it has entries, so sets with empty menus alone produce no _MENU column.
			foreach (CVersionTableSet it in m_VERSIONSets.Values)
			{
				//no menu: Do not create menu table. Wäre blöd wenn leere MenuTabelle in der Liste der zu schreibende Tabellen auftaucht.
				if (it.MENU != null && it.MENU.menuEntries.Count > 0)
				{
					needColumnMenu = true;
				}
				if (it.compatibility.Length != 0)
				{
					needColumnCompatibility = true;
				}
				if (it.versionConversionParameter.parameters.Count > 0)
				{
					needColumnParameter = true;
				}
			}
			if (needColumnMenu)
			{
				dataTable.addColumn("_MENU");
				nColumns += 1;
			}
			dataTable.addColumn("_FUNCTION");
			dataTable.addColumn("_LEVEL");
			if (needColumnCompatibility)
			{
				dataTable.addColumn("Compatibility");
				nColumns += 1;
			}
			if (needColumnParameter)
			{
				dataTable.addColumn("Parameter");
				nColumns += 1;
			}

			foreach (string colName in m_otherColumns)
			{
				dataTable.addColumn(colName);
				nColumns++;
			}

			// IDs are written 1-based in key order, independent of the keys themselves, so the
			// first set gets "1".
			int i = 1;
			foreach (CVersionTableSet it in m_VERSIONSets.Values)
			{
				string[] myRow = new string[nColumns];

				int p = 0;

				myRow[p] = i.ToString();
				p++;

				myRow[p] = a_LanguageTable.saveTolken(it.name);
				p++;
				if (a_bExplain)
				{
					myRow[p] = it.name.getComment();
					p++;
				}

				myRow[p] = it.version.ToString();
				p++;

				myRow[p] = it.range;
				p++;

				myRow[p] = it.compatibilityRange;
				p++;

				myRow[p] = it.released.ToString();
				p++;

				// Tree
				string sTREE = it.TREE.ToString();

				// The name of each merge group that reports containing this tree is placed before
				// it with "+", e.g. _TREE400 in group X is written "X+_TREE400", the form loadFrom
				// splits again; with no groups the plain name is written.
				if (m_TreeOptimizeList.Count > 0)
				{
					string optimize = "";
					foreach (CTreeOptimizeItem o in m_TreeOptimizeList)
					{
						if (o.containsTable(sTREE))
						{
							optimize += o.newTableName + "+";
						}
					}
					sTREE = optimize + sTREE;
				}

				myRow[p] = sTREE;
				p++;

				// Which parameter table name is written follows the database version, matching the
				// single parameter column added above.
				if (parent._STATIC.isVersion42OrNewer)
				{
					myRow[p] = it.OBJECT_PARAMETER.name;
				}
				else
				{
					myRow[p] = it.PARAMETER.name;
				}
				p++;

				myRow[p] = it.MAIN.ToString();
				p++;

				if (needColumnMenu)
				{
					// A set without menu entries gets an empty cell, which loadFrom reads back as
					// a null MENU.
					if (it.MENU != null && it.MENU.menuEntries.Count > 0)
					{
						myRow[p] = it.MENU.ToString();
					}
					else
					{
						//  No Menu is no Menu ''
						myRow[p] = "";
					}
					p++;
				}

				myRow[p] = it.FUNCTION.ToString();
				p++;

				myRow[p] = it.LEVEL.ToString();
				p++;

				if (needColumnCompatibility)
				{
					// Joins the grades with commas, e.g. {1, 4} becomes "1,4"; an empty array
					// writes an empty cell, which loadFrom leaves at the default.
					string grades = "";
					for (int i2 = 0; i2 < it.compatibility.Length; i2++)
					{
						grades += it.compatibility[i2].ToString();
						if (i2 < it.compatibility.Length - 1)
						{
							grades += ",";
						}
					}
					myRow[p] = grades;
					p++;
				}

				if (needColumnParameter)
				{
					myRow[p] = it.versionConversionParameter.saveTolken(a_LanguageTable);
					p++;
				}

				// Other-column values are appended in the order they were read, matching the
				// columns added from m_otherColumns.
				foreach (CFunctionParameterListLinkedString otherCol in it.otherColumns)
				{
					myRow[p] = otherCol.saveTolken(a_LanguageTable);
					p++;
				}

				dataTable.addRow(myRow);

				i++;
			}

			a_DataSet.addTable(dataTable);

			// Save Trees
			foreach (CTreeTable it in m_TREETables)
			{
				// These trees have already lost their shared nodes in optimizeTrees, so each holds
				// only the nodes that differ within its group.
				it.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

			// Save optimizedTrees
			foreach (CTreeTable it in optimizedTrees)
			{
				it.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

			// Restore original Trees, from optimized Trees
			foreach (CTreeOptimizeItem m in m_TreeOptimizeList)
			{
				// Finds the shared table built for this group, then adds its nodes back to every
				// tree of the group; rebuildTree then runs on all trees.
				CTreeTable optimizedTree = null;
				foreach (CTreeTable tree in optimizedTrees)
				{
					if (tree.name == m.newTableName)
					{
						optimizedTree = tree;
						break;
					}
				}
				foreach (string tableName in m.treeTables)
				{
					CTreeTable originalTree = null;
					foreach (CTreeTable tree in m_TREETables)
					{
						if (tree.name == tableName)
						{
							originalTree = tree;
							break;
						}
					}
					foreach (CTreeNode n in optimizedTree.TREENodes)
					{
						originalTree.TREENodes.Add(new CTreeNode(originalTree, n));
					}
				}
			}

			foreach (CTreeTable it in m_TREETables)
			{
				it.rebuildTree();
			}

			foreach (CParameterTable it in m_PARAMETERTables)
			{
				it.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

			foreach (CMainTable it in m_MAINTables)
			{
				it.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

			foreach (CMenuTable it in m_MENUTables)
			{
				it.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

			foreach (CFunctionTable it in m_FUNCTIONTables)
			{
				it.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

			foreach (CLevelTable it in m_LEVELTables)
			{
				it.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

			foreach (CObjectParameterTable table in m_OBJECT_PARAMETERTables)
			{
				table.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

			foreach (CProtocolTable it in m_ProtocolTables)
			{
				it.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

			foreach (CStructTable it in m_StructTables)
			{
				it.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

			// Sorts m_UserTables in place with string.CompareTo, so the list itself is reordered
			// and user tables are written by name rather than by load order.
			m_UserTables.Sort((CUserTable a_userTable1, CUserTable a_userTable2) => a_userTable1.name.CompareTo(a_userTable2.name));
			foreach (CUserTable it in m_UserTables)
			{
				it.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

			foreach (CHelpTable it in m_HelpTables)
			{
				it.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

			foreach (CIconTable it in m_IconTables)
			{
				it.saveTo(a_DataSet, a_LanguageTable, a_bExplain);
			}

		}

		/// <summary>
		/// For each merge group, builds a new tree named after the group that holds the nodes all
		/// of its trees have in common, and removes those nodes from the trees. A node counts as
		/// common when every tree has a node with the same id that equalsAllInOldColumns; the
		/// merged node's visible, read, write and locked ranges are combined from all trees.
		/// Example: ids {1,2,3} and {1,2,3,4} where 1 and 2 match give a shared tree {1,2}, leaving
		/// {3} and {3,4}.
		/// </summary>
		public List<CTreeTable> optimizeTrees()
		{
			List<CTreeTable> ret = new List<CTreeTable>();

			if (m_TreeOptimizeList.Count > 0)
			{
				// On 4.2 and newer any recorded group is rejected; an empty list returns an empty
				// result on every version.
				if (parent._STATIC.isVersion42OrNewer)
				{
					throw new NotSupportedException("Baumoptimierung ist bei den neuen Datenbanken nicht mehr unterstützt.");
				}

				// u.a. wegen name kann nicht einfach m_TreeOptimizeList.ForEach() verwendet werden
				foreach (CTreeOptimizeItem optimize in m_TreeOptimizeList)
				{
					CTreeTable optimizedTree = new CTreeTable(this, false, false);
					optimizedTree.name = optimize.newTableName;
					ret.Add(optimizedTree);

					// alle zu optimierende Tabellen raussuchen (damit wir vllt die IDs wieder hinzufügen können)
					List<CTreeTable> optTrees = new List<CTreeTable>(optimize.treeTables.Count);
					// Group names without a matching tree are skipped; if none match, optTrees is
					// empty and indexing it below throws.
					for (int i = 0; i < optimize.treeTables.Count; i++)
					{
						foreach (CTreeTable tree in m_TREETables)
						{
							if (tree.name == optimize.treeTables[i])
							{
								optTrees.Add(tree);
								break;
							}
						}
					}

					// alle Level-Tabellen die im Bereich des Baumes aufgerufen werden => Liste von CLevelTable wo die Level-Tabelle mind einmal in der Version aufgerufen wird
					List<CLevelTable> optLevelTables = new List<CLevelTable>();
					// Collects the distinct LEVEL tables of the versions that use one of these
					// trees; addRange receives them together with each range.
					foreach (CVersionTableSet version in m_VERSIONSets.Values)
					{
						if (optTrees.Contains(version.TREE))
						{
							if (!optLevelTables.Contains(version.LEVEL))
							{
								optLevelTables.Add(version.LEVEL);
							}
						}
					}

					// Wir holen uns die min Häufigkeit im Baum (ein Knicken hat bei der Berechnung weniger Blätter als ein Knicken+Gebläse)
					int minTreeIndex = 0;
					// The tree with the fewest nodes is the reference, the first one on a tie,
					// since a common node must be in it; only its nodes are tested.
					for (int i = 1; i < optTrees.Count; i++)
					{
						if (optTrees[i].TREENodes.Count < optTrees[minTreeIndex].TREENodes.Count)
						{
							minTreeIndex = i;
						}
					}

					for (int i = 0; i < optTrees[minTreeIndex].TREENodes.Count; i++)
					{
						CTreeNode node = optTrees[minTreeIndex].TREENodes[i];
						bool isEqual = true;

						// alle Bäume müssen gleich sein
						foreach (CTreeTable tree in optTrees)
						{
							if (tree != optTrees[minTreeIndex])
							{
								CTreeNode otherNode = tree.TREENodes.getByID(node.id);
								// A missing id, or a difference in the old columns in any other
								// tree, keeps the node out of the shared tree.
								if (otherNode == null || !node.equalsAllInOldColumns(otherNode))
								{
									isEqual = false;
									break;
								}
							}
						}

						if (isEqual)
						{
							CTreeNode newNode = new CTreeNode(optimizedTree, node);
							// The new node starts with empty permissions and an empty locked
							// range, then receives through addRange the ranges from every tree
							// including the reference, so no tree's ranges are lost.
							newNode.visible = new CTreeNodePermission(parent);
							newNode.read = new CTreeNodePermission(parent);
							newNode.write = new CTreeNodePermission(parent);
							newNode.locked = new CIntRange(m_parent);

							// set Permission-Range
							foreach (CTreeTable tree in optTrees)
							{
								CTreeNode otherNode = tree.TREENodes.getByID(newNode.id);
								newNode.visible.intRange.addRange(otherNode.visible.intRange, optLevelTables);
								newNode.read.intRange.addRange(otherNode.read.intRange, optLevelTables);
								newNode.write.intRange.addRange(otherNode.write.intRange, optLevelTables);
								newNode.locked.addRange(otherNode.locked, optLevelTables);
								// Removing the node from every tree, the reference included,
								// shortens the reference list, so the i-- below makes the loop
								// test the node that moved into slot i.
								tree.TREENodes.Remove(otherNode);
							}

							ret[ret.Count - 1].TREENodes.Add(newNode);
							i--;
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Returns the icon table with this name, or loads it from the parent database's dataSet
		/// and _LANGUAGE and appends it to m_IconTables; unlike the find-or-load helpers, an empty
		/// name is not turned into null.
		/// </summary>
		internal CIconTable giveIconTable(string a_strTableName)
		{

			foreach (CIconTable it in m_IconTables)
			{
				if (it.name == a_strTableName)
				{
					return it;
				}
			}

			CIconTable found = new CIconTable(this);
			found.loadFrom(m_parent.dataSet, m_parent._LANGUAGE, a_strTableName);
			m_IconTables.Add(found);

			return found;
		}

		/// <summary>
		/// Returns the dataset table name that loadFrom reads and saveTo writes.
		/// </summary>
		public override string ToString()
		{
			return "_VERSION";
		}

	} // end class CVersionTable


}
