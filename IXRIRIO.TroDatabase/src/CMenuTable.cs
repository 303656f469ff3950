/*
 * Loads a menu table, whose name starts with "_MENU", from a data set into a list of CMenuEntry
 * objects sorted by id, and writes that list back. Loading checks the required columns and then,
 * for each row, that the menu type matches whether a function is given. Error messages are
 * prefixed with the row's ID and the table name. A missing table is not an error and yields an
 * empty menu, and saveTo writes no table for an empty menu.
 */
using System;
using IXRIRIO.TroDatabase;
using IXRIRIO.TurboDataSet;
using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{
	public class CMenuTable : CTroDBObject, ITroTable
	{
		#region --attributes

		public override CTroDatabase database
		{
			get
			{
				return parent.parent;
			}
		}

		public List<CMenuEntry> menuEntries { get; } = new List<CMenuEntry>();

		public string name { get; set; } = "_MENU";

		#endregion

		#region constructors

		public CMenuTable(CVersionTable a_parent)
		{
			parent = a_parent;
		}
		public CMenuTable(CVersionTable a_parent, CMenuTable a_TableToCopy)
		{
			parent = a_parent;
			copyFrom(a_TableToCopy);
		}

		public void copyFrom(CMenuTable a_TableToCopy)
		{
			this.name = a_TableToCopy.name;
			menuEntries.Clear();
			foreach (CMenuEntry me in a_TableToCopy.menuEntries)
			{
				menuEntries.Add(new CMenuEntry(this, me));
			}
		}

		#endregion

		#region --functions--

		public CVersionTable parent { get; set; }


		public override string ToString()
		{
			return this.name;
		}

		/// <summary>
		/// If no table of this name exists, the method returns with the name set and the menu
		/// empty.
		/// </summary>
		public void loadFrom(IXRIRIO.TurboDataSet.CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
		{
			if (a_strTableName.StartsWith("_MENU") == false)
				throw new Exception(
								"Tabelle "
									+ a_strTableName
									+ ": MENU Tabellen müssen mit _MENU beginnen !"
							);

			TurboDataSet.CTurboDataTable table = a_DataSet.getTable(a_strTableName);
			this.name = a_strTableName;
			menuEntries.Clear();
			if (table == null)
				return;


			if (!table.containsColumn("ID"))
				throw (new Exception("Tabelle " + name + " muss eine Spalte ID haben."));
			if (!table.containsColumn("Name"))
				throw (new Exception("Tabelle " + name + " muss eine Spalte Name haben."));
			if (!table.containsColumn("Type"))
				throw (new Exception("Tabelle " + name + " muss eine Spalte Type haben."));
			// Either FunctionID or Function must exist. When both are present, FunctionID is used.
			if (!table.containsColumn("FunctionID") && !table.containsColumn("Function"))
				throw (new Exception("Tabelle " + name + " muss eine Spalte Function oder FunctionID haben."));
			if (!table.containsColumn("VISIBLE"))
				throw (new Exception("Tabelle " + name + " muss eine Spalte VISIBLE haben."));

			try
			{
				for (int row = 0; row < table.getRowCount(); row++)
				{
					CMenuEntry me = new CMenuEntry(this);

					// The ID is parsed as an unsigned number, so "-1" throws. This parse lies
					// outside the inner try, so its error gets only the table prefix and no ID.
					me.id = (int)uint.Parse(table.getItem("ID", row));
					try
					{
						CMenuType mt = new CMenuType();
						mt.parse(table.getItem("Type", row));


						// TOOLBAR is an optional column. The button flag becomes true only for
						// exactly "BUTTON" and is otherwise set to false, replacing whatever parse
						// left there.
						if (table.containsColumn("TOOLBAR"))
						{
							mt.button = table.getItem("TOOLBAR", row) == "BUTTON";
						}

						me.type = mt;

						me.name = a_LanguageTable.getLString(
									table.getItem("Name", row),
									lstring.Source.MenuName
								);
						// An empty name is allowed only for separator entries.
						if (me.name.ToString().Length == 0)
						{
							if (mt.separator == false)
								throw (
									new Exception(
										"Es muss immer ein Name angegeben werden, wenn der Type nicht SEPARATOR ist."
									)
								);
						}
						string funcstr = "";

						if (table.containsColumn("FunctionID"))
						{
							// A FunctionID of "Open" becomes "=Open()". An empty cell gives "=()",
							// which is turned back into "" and means no function.
							funcstr = "=" + table.getItem("FunctionID", row) + "()";
							if (funcstr == "=()")
								funcstr = "";
						}
						else
						{
							funcstr = table.getItem("Function", row);
						}
						me.function = CFunctionDesc.getFunctionDesc(
								funcstr,
								a_LanguageTable,
								true
							);

						bool funcexists = me.function.ToString().Length != 0;

						// Separator and title entries must not have a function. Device,
						// check-version and button entries must have one.
						if ((mt.separator) && funcexists)
							throw (
								new Exception(
									"MT_SEPARATOR darf keine Funnktion haben."
								)
							);
						if ((mt.device) && (!funcexists))
							throw (
								new Exception("MT_DEVICE muss eine Funktion haben.")
							);
						if ((mt.title) && (funcexists))
							throw (
								new Exception("MT_TITLE darf keine Funktion haben.")
							);
						if ((mt.checkVersion) && (!funcexists))
							throw (
								new Exception("MT_CHECKVERSION muss eine Funktion haben.")
							);
						if ((mt.button) && (!funcexists))
							throw (
								new Exception("MT_BUTTON muss eine Funktion haben.")
							);



						me.visible.parse(table.getItem("VISIBLE", row));
					}
					catch (Exception e)
					{
						// Prefixes the row's ID, and the outer catch adds the table name, giving
						// for example "Tabelle _MENU, ID 5: MT_DEVICE muss eine Funktion haben.".
						throw (new Exception("ID " + me.id.ToString() + ": " + e.Message));
					}
					menuEntries.Add(me);
				}
			}
			catch (Exception e)
			{
				throw (new Exception("Tabelle " + name + ", " + e.Message));
			}
			// Sorts the entries by id through CMenuEntry.CompareTo before the consumed table is
			// removed. On any exception the table stays in the data set.
			menuEntries.Sort();

			a_DataSet.removeTable(name);


		}

		/// <summary>
		/// Sorts menuEntries in place, so the list order also changes for callers. An empty menu
		/// adds no table, which loadFrom reads back as an empty menu.
		/// </summary>
		public void saveTo(IXRIRIO.TurboDataSet.CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
		{
			menuEntries.Sort();

			if (menuEntries.Count == 0)
				return;
			TurboDataSet.CTurboDataTable t = new TurboDataSet.CTurboDataTable(name);

			// mult is the number of columns: 5, or 6 when the NameD comment column is added. Each
			// row array is filled in the same order as the addColumn calls.
			int mult = 5;

			t.addColumn("ID");
			t.addColumn("Name");
			if (a_bExplain)
			{
				t.addColumn("NameD");
				mult++;
			}
			t.addColumn("Type");
			// The output always uses the Function column, not FunctionID, and writes no TOOLBAR
			// column.
			t.addColumn("Function");
			t.addColumn("VISIBLE");

			foreach (CMenuEntry me in menuEntries)
			{
				string[] data = new string[mult];
				int col = 0;
				data[col] = me.id.ToString();
				col++;
				data[col] = a_LanguageTable.saveTolken(me.name);
				col++;
				if (a_bExplain)
				{
					data[col] = me.name.getComment();
					col++;
				}
				data[col] = me.type.ToString();
				col++;
				data[col] = me.function.saveTolken(a_LanguageTable);
				col++;
				data[col] = me.visible.ToString();
				col++;
				t.addRow(data);
			}
			a_DataSet.addTable(t);

		}
		#endregion
	}
}
