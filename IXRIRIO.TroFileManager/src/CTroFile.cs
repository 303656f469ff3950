using System;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroFileManager
{
	/// <summary>
	/// A device parameter file: a TurboDataSet with the header (device database, version, file
	/// version), the project data and the parameter values. The modules' own tables (histograms,
	/// user databases, ...) are kept in the same data set.
	/// </summary>
	public class CTroFile
	{
		internal const string HEADER_TABLE = "_TROHEADER";
		internal const string PROJECT_TABLE = "_TROPROJECT";
		internal const string PARAMETER_TABLE = "_TROPARAMETER";

		public CTroFile()
			: this(new CTroProjectData(), new CTroHeaderData(), new CTroParameterData())
		{
		}

		public CTroFile(CTroProjectData a_projectData, CTroHeaderData a_headerData, CTroParameterData a_parameterData)
		{
			projectData = a_projectData;
			headerData = a_headerData;
			parameterData = a_parameterData;
			dataSet = new CTurboDataSet();
		}

		public CTroProjectData projectData { get; private set; }

		public CTroHeaderData headerData { get; private set; }

		public CTroParameterData parameterData { get; private set; }

		/// <summary>
		/// All tables of the file; modules read and add their own tables here.
		/// </summary>
		public CTurboDataSet dataSet { get; private set; }

		/// <summary>
		/// Reads the file; header, project and parameters are taken out of the data set, the other
		/// tables stay in it.
		/// </summary>
		public void readFromFile(string a_strFileName)
		{
			dataSet = new CTurboDataSet();
			dataSet.readXml(a_strFileName);
			headerData = CTroHeaderData.loadFrom(takeTable(HEADER_TABLE));
			projectData = CTroProjectData.loadFrom(takeTable(PROJECT_TABLE));
			parameterData = CTroParameterData.loadFrom(takeTable(PARAMETER_TABLE));
		}

		/// <summary>
		/// Writes header, project and parameters in front of the modules' tables.
		/// </summary>
		public void writeToFile(string a_strFileName)
		{
			CTurboDataSet file = new CTurboDataSet(headerData.database);
			file.addTable(headerData.saveTo(HEADER_TABLE));
			file.addTable(projectData.saveTo(PROJECT_TABLE));
			file.addTable(parameterData.saveTo(PARAMETER_TABLE));
			for (int i = 0; i < dataSet.getTableCount(); i++)
			{
				file.addTable(dataSet.getTable(i));
			}
			file.saveXml(a_strFileName);
		}

		private CTurboDataTable takeTable(string a_strName)
		{
			CTurboDataTable table = dataSet.getTable(a_strName);
			if (table == null)
			{
				throw new FormatException("Keine Parameterdatei: Tabelle " + a_strName + " fehlt.");
			}
			dataSet.removeTable(a_strName);
			return table;
		}
	}
}
