using System.Collections.Generic;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
	/// <summary>
	/// The "_DEV_TREE" table: named entries, keyed and ordered by ID, that tree nodes of the source
	/// _DEV_TREE point at.
	/// </summary>
	public class CDevTreeTable : CTroDBObject, ITroTable
	{
		public CDevTreeTable(CTroDatabase a_parent)
		{
			parent = a_parent;
		}

		public CTroDatabase parent { get; set; }

		public override CTroDatabase database
		{
			get { return parent; }
		}

		public SortedList<int, CDevTreeEntry> devTreeEntries { get; } = new SortedList<int, CDevTreeEntry>();

		public void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
		{
			devTreeEntries.Clear();

			CTurboDataTable table = a_DataSet.getTable("_DEV_TREE");
			if (table == null)
				return;

			if (table.getRowCount() != 0)
			{
				if (!table.containsColumn("ID"))
					throw new System.Exception("_DEV_TREE Tabelle muss eine Spalte ID haben.");
				if (!table.containsColumn("Name"))
					throw new System.Exception("_DEV_TREE Tabelle muss eine Spalte Name haben.");
			}

			try
			{
				for (int xi = 0; xi < table.getRowCount(); xi++)
				{
					CDevTreeEntry item = new CDevTreeEntry(this);
					string strID = table.getItem("ID", xi);
					if (strID.StartsWith("0x"))
					{
						parent.saveWithHex = true;
						item.id = (int)System.Convert.ToUInt32(strID, 16);
					}
					else
					{
						item.id = (int)System.UInt32.Parse(strID);
					}
					item.name = a_LanguageTable.getLString(table.getItem("Name", xi), lstring.Source.Other);
					devTreeEntries.Add(item.id, item);
				}
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Tabelle _DEV_TREE : " + ex.Message);
			}

			a_DataSet.removeTable("_DEV_TREE");
		}

		public void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
		{
			if (devTreeEntries.Count == 0)
				return;

			CTurboDataTable table = new CTurboDataTable("_DEV_TREE");
			table.addColumn("ID");
			table.addColumn("Name");
			if (a_bExplain)
				table.addColumn("NameD");

			foreach (CDevTreeEntry item in devTreeEntries.Values)
			{
				string strID = parent.saveWithHex ? "0x" + item.id.ToString("x8") : item.id.ToString();
				if (a_bExplain)
					table.addRow(new string[] { strID, a_LanguageTable.saveTolken(item.name), item.name.ToString() });
				else
					table.addRow(new string[] { strID, a_LanguageTable.saveTolken(item.name) });
			}

			a_DataSet.addTable(table);
		}

		public override string ToString()
		{
			return "_DEV_TREE";
		}
	}

	/// <summary>
	/// One entry of the _DEV_TREE table.
	/// </summary>
	public class CDevTreeEntry : CTroDBObject
	{
		public CDevTreeEntry(CDevTreeTable a_parent)
		{
			parent = a_parent;
			name = new lstring(a_parent.parent._LANGUAGE, lstring.Source.Other);
		}

		public CDevTreeTable parent { get; set; }

		public override CTroDatabase database
		{
			get { return parent.parent; }
		}

		public int id { get; set; }

		public lstring name { get; set; }

		public override string ToString()
		{
			return name.ToString();
		}
	}
}
