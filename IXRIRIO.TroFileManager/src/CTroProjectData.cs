using System;
using System.Globalization;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroFileManager
{
	/// <summary>
	/// What the user notes about a parameter set (project, place, person, remarks), when it was
	/// made and last changed, and whether it is a consistent data set (read whole from a device).
	/// </summary>
	public class CTroProjectData
	{
		private const string TIME_FORMAT = "o";

		public CTroProjectData()
			: this("", "", "", "", DateTime.Now, DateTime.Now)
		{
		}

		public CTroProjectData(string a_strProject, string a_strWhere, string a_strWho, string a_strMore, DateTime a_creationTime, DateTime a_lastModifiedTime)
		{
			project = a_strProject;
			where = a_strWhere;
			who = a_strWho;
			more = a_strMore;
			creationTime = a_creationTime;
			lastModifiedTime = a_lastModifiedTime;
		}

		public string project { get; set; }

		public string where { get; set; }

		public string who { get; set; }

		public string more { get; set; }

		public DateTime creationTime { get; set; }

		public DateTime lastModifiedTime { get; set; }

		public bool consistentDataSet { get; set; }

		internal CTurboDataTable saveTo(string a_strTableName)
		{
			CTurboDataTable table = new CTurboDataTable(a_strTableName);
			table.addColumn("Type");
			table.addColumn("Value");
			table.addRow("PROJECT", project);
			table.addRow("WHERE", where);
			table.addRow("WHO", who);
			table.addRow("MORE", more);
			table.addRow("CREATIONTIME", creationTime.ToString(TIME_FORMAT, CultureInfo.InvariantCulture));
			table.addRow("LASTMODIFIEDTIME", lastModifiedTime.ToString(TIME_FORMAT, CultureInfo.InvariantCulture));
			table.addRow("CONSISTENTDATASET", consistentDataSet.ToString());
			return table;
		}

		internal static CTroProjectData loadFrom(CTurboDataTable a_table)
		{
			CTroProjectData data = new CTroProjectData();
			for (int i = 0; i < a_table.rowCount; i++)
			{
				string strValue = a_table.getItem("Value", i);
				switch (a_table.getItem("Type", i))
				{
					case "PROJECT":
						data.project = strValue;
						break;
					case "WHERE":
						data.where = strValue;
						break;
					case "WHO":
						data.who = strValue;
						break;
					case "MORE":
						data.more = strValue;
						break;
					case "CREATIONTIME":
						data.creationTime = DateTime.Parse(strValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
						break;
					case "LASTMODIFIEDTIME":
						data.lastModifiedTime = DateTime.Parse(strValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
						break;
					case "CONSISTENTDATASET":
						data.consistentDataSet = bool.Parse(strValue);
						break;
				}
			}
			return data;
		}
	}
}
