using IXRIRIO.View4.LorraVia.ViewModels;

using System;
using System.Globalization;
using System.Windows.Data;

namespace IXRIRIO.View4.LorraVia.Converters {
  public class EnumMatchToBooleanConverter : IValueConverter {
    #region Methods

    /// <summary>
    /// Returns true when the bound value's text equals the parameter's text, ignoring case, so an
    /// enum value can drive a radio button. A null value or parameter gives false.
    /// </summary>
    public Object Convert(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture) {
      if(a_value == null || a_parameter == null)
        return false;

      String v_valueStr = a_value.ToString();
      String v_parameterStr = a_parameter.ToString();

      return v_valueStr.Equals(v_parameterStr, StringComparison.InvariantCultureIgnoreCase);
    }
    /// <summary>
    /// Returns the enum member named by the parameter when the value is true, Binding.DoNothing when
    /// it is false, or null when either input is null.
    /// </summary>
    public Object ConvertBack(Object a_value, Type a_targetType, Object a_parameter, CultureInfo a_culture) {
      if(a_value == null || a_parameter == null)
        return null;

      Boolean v_boolValue = (Boolean)a_value;
      if(!v_boolValue)
        return Binding.DoNothing;
      String v_parameterStr = a_parameter.ToString();

      return Enum.Parse(a_targetType, v_parameterStr);
    }

    #endregion
  }
}
