/*
 * Outcome of converting a value for display: text, number, decimal places and icon index.
 * Constructors build it from a number and a decimal count, from a number and a printf format run
 * through CAnsiCFormatter.formatString, or from text parsed with CMathHelper.tryParseDouble. The
 * implicit string conversion returns the text.
 */
using System.Globalization;

namespace IXRIRIO.CoreObjects
{
    public struct TConvertInResult
    {
        public string Value;
        /// <summary>
        /// Every constructor except the copy sets this, to -1 unless a value is passed;
        /// default(TConvertInResult) leaves it 0.
        /// </summary>
        public int iconIndex;
        public double convertedValue;
        public byte decimalPlaces;

        public TConvertInResult(TConvertInResult a_resultToCopy)
        {
            Value = a_resultToCopy.Value;
            iconIndex = a_resultToCopy.iconIndex;
            convertedValue = a_resultToCopy.convertedValue;
            decimalPlaces = a_resultToCopy.decimalPlaces;
        }

        public TConvertInResult(double a_fConvertedValue, byte a_nDecimalPlaces, int a_nIconIndex = -1)
        {
            // Uses a pattern with exactly that many decimals in the invariant culture: 3.14159
            // with 2 builds "0.00" and gives "3.14".
            Value = string.Format(CultureInfo.InvariantCulture, "{0:0." + new string('0', a_nDecimalPlaces) + "}", a_fConvertedValue);
            convertedValue = a_fConvertedValue;
            decimalPlaces = a_nDecimalPlaces;
            iconIndex = a_nIconIndex;
        }

        public TConvertInResult(double a_fConvertedValue, string a_strPrintfFormatString, int a_nIconIndex = -1)
        {
            // Only one argument is passed, so a format with a second spec throws.
            Value = CAnsiCFormatter.formatString(a_strPrintfFormatString, a_fConvertedValue);
            decimalPlaces = 0;

            // Only one digit after the first dot is read, so "%.12f" reports 1 decimal place, and
            // "%.f" reports 0.
            int iIndex = a_strPrintfFormatString.IndexOf('.');
            if (iIndex >= 0 && iIndex < (a_strPrintfFormatString.Length - 1) && char.IsDigit(a_strPrintfFormatString[iIndex + 1]))
            {
                decimalPlaces = byte.Parse(a_strPrintfFormatString[iIndex + 1].ToString());
            }
            convertedValue = a_fConvertedValue;
            iconIndex = a_nIconIndex;
        }

        public TConvertInResult(string a_strResult)
        {
            Value = a_strResult;
            iconIndex = -1;
            decimalPlaces = 0;

            // Parsable text gets as many decimal places as characters after its first ',' or '.':
            // "12,345" gives 12.345 and 3. Text that does not parse keeps itself as Value, with
            // NaN as the number.
            if (CMathHelper.tryParseDouble(a_strResult, out convertedValue) == true)
            {
                int index = a_strResult.Replace(",", ".").IndexOf('.');
                if (index >= 0)
                {
                    decimalPlaces = (byte)(a_strResult.Length - index - 1);
                    if (decimalPlaces < 0)
                    {
                        decimalPlaces = 0;
                        return;
                    }
                }
            }
            else
            {
                convertedValue = double.NaN;
            }
        }

        public static implicit operator string(TConvertInResult a_result)
        {
            return a_result.Value;
        }
    }
}
