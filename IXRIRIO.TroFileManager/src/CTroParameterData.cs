using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroFileManager
{
	/// <summary>
	/// The parameter values of a file, in the order they were added.
	/// </summary>
	public class CTroParameterData
	{
		private List<CTroParameter> m_parameters = new List<CTroParameter>();

		public int count
		{
			get { return m_parameters.Count; }
		}

		public CTroParameter getAt(int a_nIndex)
		{
			return m_parameters[a_nIndex];
		}

		public void add(CTroParameter a_parameter)
		{
			m_parameters.Add(a_parameter);
		}

		internal CTurboDataTable saveTo(string a_strTableName)
		{
			CTurboDataTable table = new CTurboDataTable(a_strTableName);
			table.addColumn("Item");
			table.addColumn("Value");
			table.addColumn("State");
			foreach (CTroParameter parameter in m_parameters)
			{
				table.addRow(parameter.troItem, parameter.Value, parameter.state.ToString(CultureInfo.InvariantCulture));
			}
			return table;
		}

		internal static CTroParameterData loadFrom(CTurboDataTable a_table)
		{
			CTroParameterData data = new CTroParameterData();
			for (int i = 0; i < a_table.rowCount; i++)
			{
				CTroParameter parameter = new CTroParameter();
				parameter.troItem = a_table.getItem("Item", i);
				parameter.Value = a_table.getItem("Value", i);
				parameter.state = int.Parse(a_table.getItem("State", i), CultureInfo.InvariantCulture);
				data.add(parameter);
			}
			return data;
		}
	}
}
