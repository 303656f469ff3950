using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace IXRIRIO.Common.Registry
{
    /// <summary>
    /// Helper class to support readable outputs for string arrays and expandable strings.
    /// </summary>
    internal static class CWeakRegistryExpandOrMultiStringHelper
    {
        /// <summary>
        /// Appends a character as hexadecimal number to the local string builder and evaluates the current line length.
        /// </summary>
        /// <param name="a_charAsHexValue">The character as hex value.</param>
        /// <param name="a_localStringBuilder">The local string builder for the current line.</param>
        /// <param name="a_mainStringBuilder">The main string builder.</param>
        [DebuggerStepThrough]
        internal static void appendStringToLocalStringBuilder(String a_charAsHexValue, ref StringBuilder a_localStringBuilder, StringBuilder a_mainStringBuilder)
        {
            // This overload always appends a trailing comma after the value.
            appendStringToLocalStringBuilder(a_charAsHexValue, ref a_localStringBuilder, a_mainStringBuilder, true);
        }

        /// <summary>
        /// Appends a character as hexadecimal number to the local string builder and evaluates the current line length. Optionally
        /// appends a comma; line breaks are inserted in order to create a readable output file string.
        /// </summary>
        /// <param name="a_stringValue">The string value.</param>
        /// <param name="a_localStringBuilder">The local string builder for the current line.</param>
        /// <param name="a_mainStringBuilder">The main string builder.</param>
        /// <param name="a_isColonIncluded">Specifies if a comma should be attached to the string.</param>
        internal static void appendStringToLocalStringBuilder(String a_stringValue, ref StringBuilder a_localStringBuilder, StringBuilder a_mainStringBuilder, bool a_isColonIncluded)
        {
            //3 delimiter chars = 80 maximum chars
            if (a_localStringBuilder.Length + 3 >= 80)
            {
                // Ends the current line with a backslash as a continuation marker once adding
                // three more characters would reach 80. For example, a 77-character line is
                // flushed before the next value is appended.
                a_mainStringBuilder.AppendLine(String.Format("{0}\\", a_localStringBuilder));
                // Continuation lines are indented by two spaces. The builder is replaced through
                // ref, so callers must keep using their own variable afterwards.
                a_localStringBuilder = new StringBuilder("  ");
            }

            // The length check runs before this append, so one long value can still push a line
            // past 80 characters.
            a_localStringBuilder.Append(a_stringValue);

            if (a_isColonIncluded)
            {
                // Callers pass false for the last element so that no trailing comma is written.
                a_localStringBuilder.Append(",");
            }
        }
    }
}
