/*
 * Accepts any text that parses as a floating-point number with either comma or point as decimal
 * separator. Commas become points before an invariant-culture parse, so "1,5" passes but "1.000,5"
 * becomes "1.000.5" and fails, with no error message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace IXRIRIO.IGfWPF
{
    public class CFloatValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double fValue;
            if (!Double.TryParse(
                value.ToString().Replace(",", "."),
                NumberStyles.Float,
                CultureInfo.InvariantCulture,
                out fValue))
            {
                return new ValidationResult(false, null);
            }

            return ValidationResult.ValidResult;
        }
    }
}
