/*
 * Accepts a text value only if it parses as a 32-bit integer under the invariant culture, and
 * otherwise fails with a message for the user.
 */
#define PORTABLE

using IXRIRIO; 
using System.ComponentModel; 
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;



namespace IXRIRIO.TWizard.Editor
{
    public class CIntValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            Int32 result;
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " -7"
            // passes, while "4.2", "1,000" and "3000000000" (beyond Int32) all fail.
            if (!Int32.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return new ValidationResult(false, "Bitte eine ganze Zahl eingeben.");
            }
            return new ValidationResult(true, null);
        }
    }
}
