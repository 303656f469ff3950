/*
 * Holds the settings of a main table, whose name starts with "_MAIN", and converts them between
 * this object and a two-column Type/Name table in a data set. loadFrom first resets every setting
 * to its default. It then reads each row by its Type key, rejecting unknown keys and, when
 * isVersion42OrNewer is set, the ONLINEMODUS and ALARMSYSTEM keys, and finally removes the
 * consumed table from the data set. saveTo writes the settings back as Type/Name rows, leaving out
 * most empty ones, and adds the new table to the data set. copyFrom replaces the settings with
 * those of another instance, building new links, strings and function descriptions through their
 * copy constructors.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

namespace IXRIRIO.TroDatabase
{
	public class CMainTable : CTroDBObject, ITroTable
	{
		#region --constructors==
		/// <summary>
		/// Sets defaults for a fresh table: no help or icon table, no protocols, and function
		/// descriptions built from an empty string.
		/// </summary>
		public CMainTable(CVersionTable a_parent)
		{
			parent = a_parent;
			helpTable = "";
			treeAutoDep = false;
			toolbar = new lstring(parent.parent._LANGUAGE, lstring.Source.MainToolbar);
			conversion = CFunctionDesc.getFunctionDesc("", parent.parent._LANGUAGE, true);
			invalidVersion = new lstring(parent.parent._LANGUAGE, lstring.Source.MainInvalidVersion);
			globalValidate = CFunctionDesc.getFunctionDesc("", parent.parent._LANGUAGE, true, true);
			infobarView = CFunctionDesc.getFunctionDesc("", parent.parent._LANGUAGE, true, false);
			globalPreWrite = CFunctionDesc.getFunctionDesc("", parent.parent._LANGUAGE, true, true);
			globalPostWrite = CFunctionDesc.getFunctionDesc("", parent.parent._LANGUAGE, true, true);

			versionParameter = new CLink(a_parent.parent);
			setFilenames = new CLinkCollection(parent.parent);
		}

		/// <summary>
		/// setFilenames must exist before copyFrom runs, because copyFrom clears and refills it and
		/// would throw a NullReferenceException on a null collection.
		/// </summary>
		public CMainTable(CVersionTable a_parent, CMainTable a_TableToCopy)
		{
			parent = a_parent;
			setFilenames = new CLinkCollection(parent.parent);
			copyFrom(a_TableToCopy);
		}

		/// <summary>
		/// Overwrites every setting with the values of a_TableToCopy but keeps this table's own
		/// parent. The protocols and setFilenames lists are cleared first, so the result replaces
		/// the old entries instead of appending to them.
		/// </summary>
		public void copyFrom(CMainTable a_TableToCopy)
		{
			versionParameter = new CLink(a_TableToCopy.versionParameter);
			toolbar = new lstring(a_TableToCopy.toolbar);
			invalidVersion = new lstring(a_TableToCopy.invalidVersion);
			this.name = a_TableToCopy.name;
			this.helpTable = a_TableToCopy.helpTable;
			this.treeAutoDep = a_TableToCopy.treeAutoDep;
			this.onlinemode = a_TableToCopy.onlinemode;
			this.protocols.Clear();
			foreach (CLinkedString protocol in a_TableToCopy.protocols)
			{
				this.protocols.Add(new CLinkedString(protocol));
			}
			this.alarmsystem = a_TableToCopy.alarmsystem;
			this.precision = a_TableToCopy.precision;
			this.setFilenames.Clear();
			foreach (CLink link in a_TableToCopy.setFilenames)
			{
				this.setFilenames.Add(new CLink(link));
			}
			
			conversion = new CFunctionDesc(a_TableToCopy.conversion);

			globalValidate = new CFunctionDesc(a_TableToCopy.globalValidate);
			infobarView = new CFunctionDesc(a_TableToCopy.infobarView);
			globalPreWrite = new CFunctionDesc(a_TableToCopy.globalPreWrite);
			globalPostWrite = new CFunctionDesc(a_TableToCopy.globalPostWrite);
			this.iconTable = a_TableToCopy.iconTable;
		}
		#endregion
		#region --attributes--
		public CVersionTable parent { get; set; }

		/// <summary>
		/// Reaches the database two levels up, through the owning version table.
		/// </summary>
		public override CTroDatabase database
		{
			get
			{
				return parent.parent;
			}
		}

		public string name { get; set; } = "_MAIN";

		public override string ToString()
		{
			return this.name;
		}


		public bool alarmsystem { get; set; }	// internal alarm system (alarms are shown in errors/alarm reporter in sdc)

		public List<CLinkedString> protocols { get; } = new List<CLinkedString>();
		public CLinkCollection setFilenames { get; set; } // collection of links to Megatables which should be set as filenames after a version change in order to refresch the DataRecords and the GUI

		public CLink versionParameter { get; set; }       // link to the record that stores the number of versions, that are still available after a new version has been defined
		public bool onlinemode { get; set; } = true;   // in online mode, the DefaultValues are loaded from Megatables to the SDC 
		public double precision { get; set; } = 0.000001;   // precision of all fields with type FLOAT
		public CFunctionDesc conversion { get; set; }      // format of DataRecord Items in SDC

		public CFunctionDesc globalValidate { get; set; }  // validate-function, which handles ONLINEVALIDATE = '@' for all Items
		public CFunctionDesc infobarView { get; set; }
		public CFunctionDesc globalPreWrite { get; set; }
		public CFunctionDesc globalPostWrite { get; set; }
		public string helpTable { get; set; }             // name of linked HelpTable
		public bool treeAutoDep { get; set; }             // Mode for automatic enabling/disabling all DLL-Commands in a TreeNode

		public string iconTable { get; set; } = "";          // Iconlist Table name

		public lstring toolbar { get; set; }
		public lstring invalidVersion { get; set; }
		#endregion

		#region --functions--
		/// <summary>
		/// Preconditions: a_strTableName starts with "_MAIN", for example "_MAIN" or "_MAIN2", and
		/// the data set holds a table of that name with Type and Name columns. Otherwise an
		/// exception with a German message is thrown before any setting is changed.
		/// </summary>
		public void loadFrom(IXRIRIO.TurboDataSet.CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
		{
			if (!a_strTableName.StartsWith("_MAIN"))
				throw (
					new Exception(
						"Tabelle "
							+ a_strTableName
							+ ": MAIN Tabellen müssen mit _MAIN beginnen !"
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


			// Resets every setting before the rows are read, so a second load into the same object
			// does not keep values from the first. The resets are also what the ICONLIST and
			// SETFILENAME duplicate checks below rely on.
			helpTable = "";
			onlinemode = true;
			treeAutoDep = false;
			protocols.Clear();
			alarmsystem = false;
			precision = 0.000001;
			setFilenames.Clear();
			versionParameter = new CLink(parent.parent);
			toolbar = new lstring(parent.parent._LANGUAGE, lstring.Source.MainToolbar);

			conversion = CFunctionDesc.getFunctionDesc("", a_LanguageTable, true);

			globalValidate = CFunctionDesc.getFunctionDesc("", a_LanguageTable, true);
			infobarView = CFunctionDesc.getFunctionDesc("", a_LanguageTable, true);
			globalPreWrite = CFunctionDesc.getFunctionDesc("", a_LanguageTable, true);
			globalPostWrite = CFunctionDesc.getFunctionDesc("", a_LanguageTable, true);

			// For 4.2 or newer databases both flags are fixed to true. The ONLINEMODUS and
			// ALARMSYSTEM rows that could change them are rejected further down.
			if (parent.parent._STATIC.isVersion42OrNewer)
			{
				alarmsystem = true;
				onlinemode = true;
			}
			iconTable = "";
			invalidVersion = new lstring(a_LanguageTable, lstring.Source.MainInvalidVersion);

			// Rows are handled in table order. For single-valued keys such as HELP or CONVERSION a
			// later row overwrites an earlier one, PROTOCOL rows accumulate, and a second ICONLIST
			// or SETFILENAME row throws.
			for (int row = 0; row < table.getRowCount(); row++)
			{
				string lookup = table.getItem("Name", row);
				CLinkedString pro;

				switch (table.getItem("Type", row))
				{
					// These three types are accepted but not stored, so saveTo never writes them
					// back.
					case "ADDRESS":
						break;
					case "ADDRESS_INFOBAR":
						break;
					case "DLL_PRIVATE":
						break;
					case "HELP":
						helpTable = lookup;
						if (helpTable.StartsWith("_HELP") == false)
							throw (
								new Exception("HELP Tabellen müssen mit _HELP beginnen.")
							);
						break;
					// MEMOPEN and MEMORYMODULE always abort the load, whatever the database
					// version.
					case "MEMOPEN":
						throw (new Exception("MEMOPEN kann nicht geladen werden. Bitte auf _SDC umstellen."));
					case "MEMORYMODULE":
						throw (new Exception("MEMORYMODULE kann nicht geladen werden. Bitte auf _SDC umstellen."));
					case "ICONLIST":
						// iconTable was reset to "" above, so a non-empty value here means an
						// earlier ICONLIST row. An earlier row with an empty Name leaves it empty
						// and is not counted.
						if (iconTable != "")
							throw (
								new Exception(
									"Tabelle " + name + ": Es darf nur eine _ICON Tabelle geben."
								)
							);
						iconTable = lookup;
						break;
					case "ONLINEMODUS":
						if (parent.parent._STATIC.isVersion42OrNewer)
							throw (
								new Exception(
									"Tabelle "
										+ name
										+ ":Eintrag ONLINEMODUS ist in aktuellen Datenbanken nicht mehr erlaubt."
								)
							);
						// Only the exact value "0" turns online mode off. "1", "" or "no" all give
						// true.
						onlinemode = lookup != "0";
						break;
					case "GLOBALVALIDATE":
						globalValidate = CFunctionDesc.getFunctionDesc(lookup, a_LanguageTable, true, true);
						break;
					case "CONVERSION":
						conversion = CFunctionDesc.getFunctionDesc(lookup, a_LanguageTable, true);
						break;
					case "PROTOCOL":
						pro = new CLinkedString(lookup, a_LanguageTable, lstring.Source.SdcProtcolName, false);
						protocols.Add(pro);
						break;
					case "ALARMSYSTEM":
						if (parent.parent._STATIC.isVersion42OrNewer)
							throw (
								new Exception(
									"Tabelle "
										+ name
										+ ":Eintrag ALARMSYSTEM ist in aktuellen Datenbanken nicht mehr erlaubt."
								)
							);
						// The comparison trims and upper-cases the value, so " off " keeps the
						// alarm system off. Any other text, including an empty one, switches it
						// on.
						if (lookup.Trim().ToUpperInvariant() != "OFF")
							alarmsystem = true;
						break;
					case "PRECISION":
						// Parsing with the invariant culture reads "0.0001" the same way on any
						// machine locale and matches how saveTo writes the value. Text that cannot
						// be parsed throws a FormatException.
						precision = double.Parse(lookup, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "SETFILENAME":
						// Only one SETFILENAME row is allowed. That row carries all links as one
						// comma-separated list, which makeLinkCollection splits.
						if (setFilenames.Count != 0)
							throw (
								new Exception(
									"Es darf nur einen SETFIELNAME Eintrag in der Tabelle "
										+ name
										+ " geben!"
								)
							);
						makeLinkCollection(lookup, setFilenames);
						break;
					case "VERSION_PARAMETER":
						versionParameter.parse(lookup, false, false);
						break;

					case "INFOBAR_VIEW":
						infobarView = CFunctionDesc.getFunctionDesc(lookup, a_LanguageTable, true, false);
						break;

					case "GLOBAL_PRE_WRITE":
						globalPreWrite = CFunctionDesc.getFunctionDesc(lookup, a_LanguageTable, true, false);
						break;
					case "GLOBAL_POST_WRITE":
						globalPostWrite = CFunctionDesc.getFunctionDesc(lookup, a_LanguageTable, true, false);
						break;
					case "TOOLBAR":
						toolbar = a_LanguageTable.getLString(lookup, lstring.Source.MainToolbar);
						break;
					case "INVALIDVERSION":
						invalidVersion = a_LanguageTable.getLString(lookup, lstring.Source.MainInvalidVersion);
						break;
					case "TREE_AUTO_DEP":
						// bool.Parse accepts "True" or "false" in any letter case; any other text
						// throws a FormatException.
						treeAutoDep = bool.Parse(lookup);
						break;
					// Every Type value the table may contain must have a case above, because any
					// other value aborts the load.
					default:
						throw (
							new Exception(name + " hat einen unbekannten Eintrag:" + table.getItem("Type", row))
						);
				}
			}
			// This line is only reached when every row was accepted, so on any exception the table
			// stays in the data set.
			a_DataSet.removeTable(name);
		}

		/// <summary>
		/// Builds a new table named after this one and adds it to the data set. Each key that
		/// loadFrom stores is written when it has a value, so the output can be loaded again.
		/// </summary>
		public void saveTo(IXRIRIO.TurboDataSet.CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
		{
			TurboDataSet.CTurboDataTable t = new TurboDataSet.CTurboDataTable(name);

			t.addColumn("Type");
			t.addColumn("Name");

			if (helpTable != "")
				addRow(t, "HELP", helpTable);

			// ONLINEMODUS and ALARMSYSTEM are written only for pre-4.2 databases, and then both
			// always, because loadFrom rejects them in newer ones.
			if (parent.parent._STATIC.isVersion42OrNewer == false)
			{
				if (onlinemode)
					addRow(t, "ONLINEMODUS", "1");
				else
					addRow(t, "ONLINEMODUS", "0");
				if (alarmsystem)
					addRow(t, "ALARMSYSTEM", "ON");
				else
					addRow(t, "ALARMSYSTEM", "OFF");
			}
			// PRECISION is always written. The default 0.000001 becomes "1E-06" in the invariant
			// culture, and loadFrom's double.Parse reads that exponent form back to the same
			// value.
			addRow(t, "PRECISION", precision.ToString(System.Globalization.CultureInfo.InvariantCulture));
			if (versionParameter.ToString() != "")
				addRow(t, "VERSION_PARAMETER", versionParameter.ToString());

			if (conversion.isEmpty == false)
				addRow(t, "CONVERSION", conversion.saveTolken(a_LanguageTable));
			if (globalValidate.isEmpty == false)
				addRow(t, "GLOBALVALIDATE", globalValidate.saveTolken(a_LanguageTable));
			if (infobarView.isEmpty == false)
				addRow(t, "INFOBAR_VIEW", infobarView.saveTolken(a_LanguageTable));
			if (globalPreWrite.isEmpty == false)
				addRow(t, "GLOBAL_PRE_WRITE", globalPreWrite.saveTolken(a_LanguageTable));
			if (globalPostWrite.isEmpty == false)
				addRow(t, "GLOBAL_POST_WRITE", globalPostWrite.saveTolken(a_LanguageTable));

			if (iconTable != "")
				addRow(t, "ICONLIST", iconTable);

			if (string.IsNullOrEmpty((string)invalidVersion) == false)
				addRow(t, "INVALIDVERSION", a_LanguageTable.saveTolken(invalidVersion));
			// TREE_AUTO_DEP is written only for 4.2 or newer databases, as "True" or "False",
			// which bool.Parse in loadFrom accepts.
			if (parent.parent._STATIC.isVersion42OrNewer)
				addRow(t, "TREE_AUTO_DEP", treeAutoDep.ToString());
			if (makeLinkString(setFilenames) != "")
				addRow(t, "SETFILENAME", makeLinkString(setFilenames));

			// Writes one PROTOCOL row per entry in list order, mirroring how loadFrom adds one
			// entry per row.
			foreach (CLinkedString pro in protocols)
			{
				addRow(t, "PROTOCOL", pro.saveTolken(a_LanguageTable));
			}
			if (toolbar.ToString() != "")
				addRow(t, "TOOLBAR", a_LanguageTable.saveTolken(toolbar));

			a_DataSet.addTable(t);

		}

		/// <summary>
		/// Builds the two cells in the same order as the Type and Name columns added by saveTo.
		/// </summary>
		void addRow(TurboDataSet.CTurboDataTable a_table, string a_strType, string a_strName)
		{
			string[] data = new string[2];
			data[0] = a_strType;
			data[1] = a_strName;
			a_table.addRow(data);
		}

		/// <summary>
		/// Joins the text of the non-empty links with commas. For links "A", "" and "B" the result
		/// is "A,B", and an empty collection gives "", which saveTo treats as nothing to write.
		/// </summary>
		private string makeLinkString(CLinkCollection a_LinkCollection)
		{
			StringBuilder buff = new StringBuilder();
			// Make the string of SetFilenames
			for (int i = 0; i < a_LinkCollection.Count; i++)
			{
				string add = a_LinkCollection[i].ToString();
				if (add.Length > 0)
				{
					if (buff.Length > 0)
						buff.Append(',');
					buff.Append(add);
				}
			}
			return buff.ToString();
		}

		/// <summary>
		/// Splits a comma-separated list into links and appends them to a_LinkCollection; an empty
		/// token adds nothing. Split keeps empty pieces and does not trim, so "A,,B" adds three
		/// links, the middle one built from "".
		/// </summary>
		private void makeLinkCollection(string a_strToken, CLinkCollection a_LinkCollection)
		{
			if (a_strToken.Length == 0)
				return;
			string[] names = a_strToken.Split(new char[] { ',' });
			foreach (string name in names)
			{
				CLink toadd = new CLink(name, false, parent.parent);
				a_LinkCollection.Add(toadd);
			}
		}
		#endregion
	}
}
