using System;
using System.Globalization;
using System.Windows.Data;

namespace IXRIRIO.View4
{
	/// <summary>
	/// True while the bound wait time (seconds left) is above zero: the old nightly build dialog
	/// keeps its OK button disabled until the countdown ends.
	/// </summary>
	class CWaitTimeConverter : IMultiValueConverter
	{
		public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			return a_values.Length > 0 && a_values[0] is int && (int)a_values[0] > 0;
		}

		public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
		{
			throw new NotSupportedException();
		}
	}
}
