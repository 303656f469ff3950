/*
 * Maps a medium unit enum value to its display text for bindings. Any other input is passed
 * through unchanged.
 */
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using System;
using System.Globalization;
using System.Windows.Data;

namespace IXRIRIO.Trovis5007_TV4.Views.Converters
{
    public class EnumToUnitConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value is EMediumUnit)
            {
                EMediumUnit medium = (EMediumUnit)a_value;
                // The enum's integer value indexes CTrovis5007Constants.UNITS directly, so the
                // enum order must match the array order.
                return CTrovis5007Constants.UNITS[(int)medium]; 
            }

            return a_value;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Binding back from text to a unit is not supported.
            throw new NotSupportedException();
        }
    }
}
