using System.Globalization;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroFileManager
{
	/// <summary>
	/// Which device database and version a parameter file belongs to, the version of the file
	/// format and the program that wrote it.
	/// </summary>
	public class CTroHeaderData
	{
		public CTroHeaderData()
			: this("", "", 0, false, "")
		{
		}

		public CTroHeaderData(string a_strDatabase, string a_strVersion, int a_nFileVersion, bool a_bCompressed, string a_strCreator)
		{
			database = a_strDatabase;
			version = a_strVersion;
			fileVersion = a_nFileVersion;
			compressed = a_bCompressed;
			creator = a_strCreator;
		}

		/// <summary>
		/// Module key of the device database.
		/// </summary>
		public string database { get; set; }

		/// <summary>
		/// Version number of the database version, as text.
		/// </summary>
		public string version { get; set; }

		public int fileVersion { get; set; }

		/// <summary>
		/// Kept in the header as written; the file itself is plain XML.
		/// </summary>
		public bool compressed { get; set; }

		public string creator { get; set; }

		internal CTurboDataTable saveTo(string a_strTableName)
		{
			CTurboDataTable table = new CTurboDataTable(a_strTableName);
			table.addColumn("Type");
			table.addColumn("Value");
			table.addRow("DATABASE", database);
			table.addRow("VERSION", version);
			table.addRow("FILEVERSION", fileVersion.ToString(CultureInfo.InvariantCulture));
			table.addRow("COMPRESSED", compressed.ToString());
			table.addRow("CREATOR", creator);
			return table;
		}

		internal static CTroHeaderData loadFrom(CTurboDataTable a_table)
		{
			CTroHeaderData header = new CTroHeaderData();
			for (int i = 0; i < a_table.rowCount; i++)
			{
				string strValue = a_table.getItem("Value", i);
				switch (a_table.getItem("Type", i))
				{
					case "DATABASE":
						header.database = strValue;
						break;
					case "VERSION":
						header.version = strValue;
						break;
					case "FILEVERSION":
						header.fileVersion = int.Parse(strValue, CultureInfo.InvariantCulture);
						break;
					case "COMPRESSED":
						header.compressed = bool.Parse(strValue);
						break;
					case "CREATOR":
						header.creator = strValue;
						break;
				}
			}
			return header;
		}
	}
}
