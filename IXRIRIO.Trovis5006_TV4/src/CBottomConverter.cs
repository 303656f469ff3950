using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace IXRIRIO.Trovis5006_TV4
{	
	/// <summary>
	/// This one implements a converter to convert the Trovis5006 EBottom byte to a (translated) string typed EBottom property.
    ///
    /// IValueConverter is an interface to allow bindings on certain properties to convert values between source and target.
	/// </summary>
	public class CBottomConverter : IValueConverter 
	{
		/// <summary>
        /// This method is used to convert the Trovis5006 EBottom byte to a (translated) string typed EBottom property.
        /// </summary>
        /// <param name="value">A reference to the object to convert.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">An optional parameter for the converter.</param>
        /// <param name="culture">The culture to use.</param>
        /// <returns>A reference to the converted value.</returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null source leaves the target unchanged instead of showing the unknown text.
			if(value == null)
			{
				return Binding.DoNothing; 
			}

			// The cast needs a boxed int; a boxed byte or any other type throws
			// InvalidCastException here.
			int		number = (int)value;
			string	str;

			switch(number)
			{
				case 0:	str = CStaticLanguage.rm.getString("strBottom0"); break;
				case 1:	str = CStaticLanguage.rm.getString("strBottom1"); break;
				case 2:	str = CStaticLanguage.rm.getString("strBottom2"); break;
				case 3:	str = CStaticLanguage.rm.getString("strBottom3"); break;
				case 4:	str = CStaticLanguage.rm.getString("strBottom4"); break;
                // Any code outside 0 to 4 is shown with the single unknown text, so it cannot be
                // converted back to its original number.
                default:str = CStaticLanguage.rm.getString("strBottom?"); break;
			}

			return str;
		}


        //***********************************************************************************************************************

        /// <summary>
        /// This method is used to convert back the (translated) string typed EBottom property to the Trovis5006 EBottom byte.
        /// </summary>
        /// <param name="value">A reference to the object to convert.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">An optional parameter for the converter.</param>
        /// <param name="culture">The culture to use.</param>
        /// <returns>A reference to the converted value.</returns>
        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null target value leaves the source unchanged.
			if(value == null)
			{
				return Binding.DoNothing; 
			}

			string	str = (string)value;
			// Text matching none of the five translations, including the unknown text, converts
			// back to 0.
			int		nNumber = 0;

			// Each comparison uses the current translation, so it must give the same strings
			// Convert produced. If two translations are equal, the later check wins, e.g. equal
			// texts for codes 1 and 3 give 3.
			if (str == CStaticLanguage.rm.getString("strBottom0"))  nNumber = 0;
			if (str == CStaticLanguage.rm.getString("strBottom1"))  nNumber = 1;
			if (str == CStaticLanguage.rm.getString("strBottom2"))  nNumber = 2;
			if (str == CStaticLanguage.rm.getString("strBottom3"))  nNumber = 3;
			if (str == CStaticLanguage.rm.getString("strBottom4"))  nNumber = 4;

			return nNumber;
		}

	}//public class CBottomConverter : IValueConverter 

}//namespace IXRIRIO.Trovis5006_TV4
