using System;
using System.Globalization;

namespace IXRIRIO.StandardTrovisCommonTools3;

/// <summary>
/// Helpers of the custom edit methods.
/// </summary>
public class CEdit
{
  /// <summary>
  /// Splits a conversion "&lt;n&gt;%&lt;format&gt;" into the factor 10^n by which stored values are
  /// multiplied for display and the printf format, e.g. "3%.2f" gives 1000 and "%.2f"; without a
  /// leading number the factor is 1.
  /// </summary>
  public static void splitConversion(string a_strConversion, out double a_fRangePower10, out string a_strFooter)
  {
    int nPercent = a_strConversion.IndexOf('%');
    string strExponent = nPercent < 0 ? a_strConversion : a_strConversion.Substring(0, nPercent);
    a_strFooter = nPercent < 0 ? "" : a_strConversion.Substring(nPercent);
    int nExponent;
    if (!int.TryParse(strExponent.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out nExponent))
      nExponent = 0;
    a_fRangePower10 = Math.Pow(10.0, nExponent);
  }

  /// <summary>
  /// Splits an error text into the message box's text, its first line, and the description, the
  /// lines after it; a text of one line has an empty description.
  /// </summary>
  public static void splitMessageBoxText(string a_strText, out string a_strFirst, out string a_strSecond)
  {
    string strText = a_strText ?? "";
    int nBreak = strText.IndexOf('\n');
    a_strFirst = (nBreak < 0 ? strText : strText.Substring(0, nBreak)).TrimEnd('\r');
    a_strSecond = nBreak < 0 ? "" : strText.Substring(nBreak + 1).Trim();
  }
}
