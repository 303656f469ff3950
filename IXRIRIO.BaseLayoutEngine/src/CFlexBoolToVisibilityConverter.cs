namespace IXRIRIO.BaseLayoutEngine
{
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;

  public class CFlexBoolToVisibilityConverter : IValueConverter
  {
    /// <summary>
    /// create a visibility converter so we can display controls for items
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The incoming value must be a boxed bool; null or another type throws.
      if ( (bool)value)
      {
        return Visibility.Visible;
      }
      else
      {
        // When false, the converter parameter is returned unchanged as the fallback, for example
        // Collapsed or Hidden; with no parameter this is null.
        return parameter;
      }
    }

    /// <summary>
    /// One-way only; any two-way binding that writes back will throw.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
