using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace View4.Tests
{
	/// <summary>
	/// Test helper: a tree item that holds only a text value, as the database hands the
	/// conversion and check functions their argument lists.
	/// </summary>
	class CTestTreeItem : ITreeItem
	{
		public static IList<ITreeItem> list(params object[] a_values)
		{
			return a_values.Select(v => (ITreeItem)new CTestTreeItem { Value = System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) }).ToList();
		}

		public string Value { get; set; }
		public double doubleValue
		{
			get { double fValue; CMathHelper.tryParseDouble(Value, out fValue); return fValue; }
			set { Value = value.ToString("r", System.Globalization.CultureInfo.InvariantCulture); }
		}
		public int intValue
		{
			get { return (int)System.Math.Round(doubleValue); }
			set { Value = value.ToString(); }
		}
		public string name { get; set; }
		public string shortName { get; set; }
		public string comment { get; set; }
		public string help { get; set; }
		public string rangeString { get; set; }
		public string defaultValue { get; set; }
		public string unit { get; set; }
		public string communicationItem { get; set; }
		public TDirectoryFlags directoryFlags { get; set; }
		public TParameterFlags parameterFlags { get; set; }
		public TSeparatorFlags separatorFlags { get; set; }
		public TTreeItemFlags treeItemFlags { get; set; }
		public int iconIndex { get; set; }
		public string errorMessage { get; set; }
		public double minValue { get; set; }
		public double maxValue { get; set; }
		public IBaseDatabase database { get; set; }
	}
}
