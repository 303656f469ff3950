/*
 * Converts between a fraction and scaled integer text. Convert shows (1 − v)·100000 rounded, and
 * ConvertBack parses that text and returns 1 − t/100000.
 */
using System;
using System.Windows.Data;

namespace IXRIRIO.Trovis5006_TV4
{
    public class CLinearNumberConverter : IValueConverter
    {

        #region IValueConverter Member

        public object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
              return Binding.DoNothing;
            }

            // The cast throws unless the value is a boxed double; e.g. 0.99875 shows 125.
            double dVal = (double)value;
            dVal = (1.0- dVal)*100000;
            return dVal.ToString("0");
        }

        public object ConvertBack(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {

             if (value == null)
              {
                 return Binding.DoNothing;
              }
             
            // The comma is swapped so "12,5" parses as 12.5 under the invariant culture, giving
            // 0.999875.
            double dVal = Double.Parse(value.ToString().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            dVal = 1.0 - dVal / 100000;
            return dVal;
        }

          #endregion

    }
}
