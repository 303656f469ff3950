/*
 * Checks a bound input as a number in the inclusive range min to max, and returns a localized
 * message for each kind of failure.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5006_TV4
{
    public class CRangeValidationRule : ValidationRule
    {
        public double min { get; set; }
        public double max { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double newValue;

            // Commas become periods before invariant-culture parsing, so both "3,5" and "3.5" give
            // 3.5 whatever the system locale is.
            if (!double.TryParse(value.ToString().Replace(',', '.'),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture,
                    out newValue))
            {
                return new ValidationResult(false, CStaticLanguage.rm.getString("strNotANumber"));
            }

            // Both bounds are inclusive. If min and max are never set, both are 0, so only 0
            // passes.
            if ((newValue < min))
            {
                return new ValidationResult(false, CStaticLanguage.rm.getString("strErrorMin"));
            }

            if ((newValue > max))
            {
                return new ValidationResult(false, CStaticLanguage.rm.getString("strErrorMax"));
            }

            return new ValidationResult(true, null);
        }
    }
}
