/*
 * Holds the level rows of one version's level table, keyed by level ID, and moves them to and from
 * a CTurboDataSet table. loadFrom checks the table name and required columns, and records
 * unrecognised column names in otherColumns. It then builds a CLevel for each row, with the name
 * resolved through the language table, and removes the table from the data set. saveTo rebuilds a
 * table under the same name and adds it back. TV, DTM and DEV columns are written only when some
 * level has that flag off. Each level's otherColumns values line up by position with the table's
 * otherColumns names.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
	public class CLevelTable : CTroDBObject, ITroTable
	{
		public override CTroDatabase	database
		{
			// Reached through the version table's parent, so parent must be set before this is
			// read.
			get { return parent.parent; }
		}

		// --------------------------------------------------

		public List<string>						otherColumns			{ get; } = new List<string>();
		/// <summary>
		/// Keyed by levelID, so saveTo writes rows in ascending ID order, and a duplicate ID makes
		/// Add throw.
		/// </summary>
		public SortedList<int, CLevel>			levels					{ get; } = new SortedList<int, CLevel>();

		public string							name					{ get; set; }= "_LEVEL";

		/// <summary>
		/// Columns loadFrom handles by name; every other column name goes to otherColumns, and its
		/// values are kept per level by position.
		/// </summary>
		private readonly string[] KNOWN_COLUMNS = new string[] { "Name", "LevelID", "VISIBLE", "NameD", "TV", "DTM", "DEV", "ID" };

		// --------------------------------------------------

		public CLevelTable(CVersionTable a_parent)
		{
			parent = a_parent;

			// add an unknown level
			CLevel unknown	= new CLevel(this);

			// A new table starts with the one level built by CLevel's single-argument constructor,
			// keyed by whatever levelID that constructor gives it.
			levels.Add(unknown.levelID, unknown);
		}

		public CLevelTable(CVersionTable a_parent, CLevelTable a_TableToCopy)
		{
			parent = a_parent;

			// Unlike the other constructor, no default level is added; the contents come only from
			// the source table.
			copyFrom(a_TableToCopy);
		}

		public void copyFrom(CLevelTable a_TableToCopy)
		{
			name			= a_TableToCopy.name;

			otherColumns.Clear();
			otherColumns.AddRange(a_TableToCopy.otherColumns);

			levels.Clear();

			// Each level is re-created through CLevel's copy constructor with this table as its
			// owner, then keyed by the new level's ID.
			foreach (CLevel level in a_TableToCopy.levels.Values)
			{
				CLevel newLevel = new CLevel(this, level);

				levels.Add(newLevel.levelID, newLevel);
			}
		}

		public CVersionTable	parent { get; set; }

		public override string	ToString()
		{
			return name;
		}

		public void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
		{
			// For example, "_LEVEL_2" is accepted, while "LEVEL" throws before name or levels
			// change.
			if (!a_strTableName.StartsWith("_LEVEL"))
				throw new Exception("Tabelle " + a_strTableName + ": LEVEL Tabellen müssen mit _LEVEL beginnen !");

			name = a_strTableName;

			// Levels are cleared before the null check, so a missing table leaves this table with
			// no levels but with the new name.
			CTurboDataTable levelTable = a_DataSet.getTable(name);

			// clear current levels
			levels.Clear();
			// If no table is found, there are no levels.
			if (levelTable == null)
				return;

			// If table exists, it should have at least the three important columns
			if (levelTable.getRowCount() > 0)
			{
				// This check runs only when there are rows, so an empty table with none of these
				// columns is accepted.
				if (!levelTable.containsColumn("Name"))
					throw new Exception(name + " Tabelle muss eine Spalte Name haben.");
				if (!levelTable.containsColumn("LevelID"))
					throw new Exception(name + " Tabelle muss eine Spalte LevelID haben.");
				if (!levelTable.containsColumn("VISIBLE"))
					throw new Exception(name + " Tabelle muss eine Spalte VISIBLE haben.");
			}

			// Find out which columns the table has that are not known
			for (int i = 0; i < levelTable.getColumnCount(); i++)
			{
				string columnName = levelTable.getColumnName(i);

				bool isKnown = false;
				// Unrecognised names are added in the table's column order, which saveTo
				// reproduces after its fixed columns.
				foreach (string knownName in KNOWN_COLUMNS)
					if (knownName == columnName)
					{
						isKnown = true;
						break;
					}

				if (!isKnown)
					otherColumns.Add(columnName);
			}

			// Any failure in the row loop is rethrown with the table name in front, keeping only
			// the message. Levels read before the failing row stay in the list. LevelID is parsed
			// as uint and then cast, so a value such as "-1" fails, and values above int.MaxValue
			// become negative keys.
			try
			{
				// read all levels
				for (int i = 0; i < levelTable.getRowCount(); i++)
				{
					// ID and level name are required and can be read directly
					CLevel level = new CLevel(this)
					{
						levelID = (int) uint.Parse(levelTable.getItem("LevelID", i)),
						userName = a_LanguageTable.getLString(levelTable.getItem("Name", i), lstring.Source.LevelName)
					};

					// Values are matched to headers by index through getColumnName(col), so
					// unrecognised values land in level.otherColumns in column order.
					string[] row = levelTable.getRow(i);

					// read all other values
					for (int col = 0; col < row.Length; col++)
					{
						switch (levelTable.getColumnName(col))
						{
							case "LevelID":
							case "Name":
							case "NameD":
							case "ID":
								// these are already known
								break;

							// The text is parsed into a range tied to the database, e.g. the
							// level's visibility.
							case "VISIBLE":
								CIntRange vis	= new CIntRange(parent.parent);
								vis.parse(row[col]);
								level.visible	= vis;

								break;

							case "TV":
								// Any text except "false", in any case, counts as included:
								// "False" gives false, while "0" or "" gives true.
								level.includeInTV = row[col].ToLowerInvariant() != "false";
								break;

							case "DTM":
								level.includeInDTM = row[col].ToLowerInvariant() != "false";
								break;

							case "DEV":
								level.includeInDEV = row[col].ToLowerInvariant() != "false";
								break;

							default:
								level.otherColumns.Add(row[col]);
								break;
						}
					}

					// A repeated LevelID makes Add throw, and the catch below reports it with the
					// table name.
					levels.Add(level.levelID, level);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Tabelle " + a_strTableName + ": " + ex.Message);
			}

			// Reached only after a successful read, so on failure the table stays in the data set.
			a_DataSet.removeTable(name);
		}

		public void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
		{
			// Check how many of the optional columns we need
			bool tv = false;
			bool dtm = false;
			bool dev = false;

			// An optional column is added only if at least one level has that flag false, so a
			// table where every level is included leaves the column out.
			foreach (CLevel level in levels.Values)
			{
				if (!level.includeInTV)
					tv = true;
				if (!level.includeInDTM)
					dtm = true;
				if (!level.includeInDEV)
					dev = true;
			}

            CTurboDataTable levelTable = new CTurboDataTable(name);

            // set column headers
            int columnCount = 3;
            // Headers go in the order Name, NameD, LevelID, VISIBLE, TV, DTM, DEV, then the extra
            // columns. columnCount starts at 3 for the three fixed columns, so with explain on, TV
            // needed and two extra columns it reaches 7.
            levelTable.addColumn("Name");
            if (a_bExplain)
            {
                levelTable.addColumn("NameD");
                columnCount++;
            }
            levelTable.addColumn("LevelID");
            levelTable.addColumn("VISIBLE");
            if (tv)
            {
                levelTable.addColumn("TV");
                columnCount++;
            }
            if (dtm)
            {
                levelTable.addColumn("DTM");
                columnCount++;
            }
            if (dev)
            {
                levelTable.addColumn("DEV");
                columnCount++;
            }

            foreach (string col in otherColumns)
            {
                levelTable.addColumn(col);
                columnCount++;
            }

			// add rows
			foreach (CLevel level in levels.Values)
			{
				// Values are filled in the same order the headers were added. A level with fewer
				// extra values than headers leaves the trailing entries null.
				string[] row		= new string[columnCount];
				int		 columnIndex= 0;

				// The name is written as its language token; NameD gets the readable comment only
				// in explain mode.
				row[columnIndex]	= a_LanguageTable.saveTolken(level.userName);
				columnIndex++;

				if (a_bExplain)
				{
					row[columnIndex]	= level.userName.getComment();
					columnIndex++;
				}

				row[columnIndex]	= level.levelID.ToString();
				columnIndex++;

				row[columnIndex]	= level.visible.ToString();
				columnIndex++;

				if (tv)
				{
					// bool.ToString writes "True" or "False", which loadFrom reads back without
					// regard to case.
					row[columnIndex] = level.includeInTV.ToString();
					columnIndex++;
				}
				if (dtm)
				{
					row[columnIndex] = level.includeInDTM.ToString();
					columnIndex++;
				}
				if (dev)
				{
					row[columnIndex] = level.includeInDEV.ToString();
					columnIndex++;
				}

				foreach (String colValue in level.otherColumns)
				{
					row[columnIndex] = colValue;
					columnIndex++;
				}

				levelTable.addRow(row);
			}

			a_DataSet.addTable(levelTable);
		}
	}
}
