/*
 * One-way binding converter that formats a double through an axis core's fixed-format method. NaN
 * becomes an empty string and either infinity becomes "---". ConvertBack always throws.
 */
using System;
using System.Windows.Data;

namespace IXRIRIO.IGfWPF
{
    public class CAxeCoreToFixedFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The parameter must be an object array holding the axis core at index 0 and a format
            // string at index 1.
            object[] parameters = (object[])parameter;
            CAxeCore axeCore = (CAxeCore)parameters[0];
            string format = (string)parameters[1];

            double d = (double)value;
            if (double.IsNaN(d))
                return "";
            else if (double.IsInfinity(d))
                return "---";
            else
                return axeCore.getFixedFormatNumber(d, format);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
