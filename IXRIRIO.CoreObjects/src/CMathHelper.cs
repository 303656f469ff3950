/*
 * Parsing helpers that return false with a zero output on bad input instead of throwing.
 * tryParseHex takes only bare uppercase hex, tryParseInt defers to Int32.TryParse, and
 * tryParseDouble accepts ',' or '.' as the decimal separator.
 */
using System;
using System.Globalization;

namespace IXRIRIO.CoreObjects
{
    public class CMathHelper
    {
        public static bool tryParseHex(string a_strValue, out Int64 a_nHex)
        {
            if (a_strValue == null || a_strValue == "")
            {
                a_nHex = 0;
                return false;
            }
            a_strValue = a_strValue.Trim();
            // After trimming, only digits and 'A' to 'F' pass, so "ff" or "0x1F" give false.
            // "FFFFFFFFFFFFFFFF" gives -1; longer values overflow, and the caught exception yields
            // false.
            foreach (Char c in a_strValue)
            {
                if (!Char.IsDigit(c))
                {
                    if (c != 'A' && c != 'B' && c != 'C' && c != 'D' && c != 'E' && c != 'F')
                    {
                        a_nHex = 0;
                        return false;
                    }
                }
            }
            try
            {
                a_nHex = Convert.ToInt64(a_strValue, 16);
            }
            catch (Exception)
            {
                a_nHex = 0;
                return false;
            }
            return true;
        }

        public static bool tryParseInt(string a_strValue, out Int32 a_nInt)
        {
            return (Int32.TryParse(a_strValue, out a_nInt));
        }

        public static bool tryParseDouble(string a_strValue, out double a_fDouble)
        {
            if (a_strValue == null || a_strValue.Length == 0)
            {
                a_fDouble = 0;
                return false;
            }
            a_strValue = a_strValue.Trim();
            if (a_strValue.Length == 0)
            {
                a_fDouble = 0;
                return false;
            }

            // Commas become dots and parsing is invariant, so "1,5" gives 1.5, while "1,000.5"
            // becomes "1.000.5" and fails.
            a_strValue = a_strValue.Replace(',', '.');
            return Double.TryParse(a_strValue, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out a_fDouble);
        }
    }
}
