/*
 * Static routines that convert device values between a raw form and a displayed ("processed")
 * form, reading every parameter by position from a list of tree items. Most conversions come in
 * pairs: a ToProcessed method turns the stored value into display text, often with an icon index
 * carried in a TConvertInResult, and a ToRaw method works back from that text. Parameters sit at
 * fixed indexes or are walked with a running position through variable-length tables of mappings,
 * ranges, conditions or icons, so each pair must read the same list layout. The Dev variants share
 * convertFloatToInteger and formatValueWithDecimals for rounding and fixed-decimal text. Several
 * ToRaw methods only throw or return a fixed value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.StandardTrovisCommonTools3;

/// <summary>
/// All members are static and keep no state between calls, so each conversion depends only on its
/// argument list and, for status bytes, on the table file it reads.
/// </summary>
public class CConvert
{
  /// <summary>
  /// Layout: [0] four hex digits, [1] item whose iconIndex is the default, [2] format, [3] factor,
  /// [4] mapping count, then (raw value, text) pairs, then an icon count and (status key, icon
  /// text) pairs. The first byte is the value and the second the status, so "1903" with factor 0.5
  /// gives raw 25, status 3 and text 12.5. Values of any other length come back unchanged with the
  /// default icon.
  /// </summary>
  public static TConvertInResult ConvertBA2ToValueIconToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string value = a_data[0].Value;
    int iconIndex = a_data[1].iconIndex;
    string format = a_data[2].Value;
    double factor = a_data[3].doubleValue;
    int mappingCount = a_data[4].intValue;
    // This check covers only the header and the mapping pairs; the icon table is checked once its
    // count has been read.
    if (a_data.Count < 5 + 2 * mappingCount)
      throw new ArgumentException("Nicht genug Parameter!");
    if (value.Length == 4)
    {
      // Convert.ToByte with base 16 throws FormatException when the two characters are not hex
      // digits.
      int rawValue = Convert.ToByte(value.Substring(0, 2), 16);
      int statusValue = Convert.ToByte(value.Substring(2, 2), 16);
      // The format parameter is spliced into the composite format as the custom format of
      // placeholder 0 and rendered by CAnsiCFormatProvider.
      value = string.Format(new CAnsiCFormatProvider(), "{0:" + format + "}", factor * rawValue);
      for (int index = 0; index < mappingCount; ++index)
      {
        double mappedValue = a_data[5 + index * 2].doubleValue;
        string mappedText = a_data[6 + index * 2].Value;
        // Mappings compare the unscaled byte, not factor times it, and no loop break means the
        // last matching pair wins.
        if (Math.Abs((double) rawValue - mappedValue) < 1E-07)
          value = mappedText;
      }
      int position = 5 + mappingCount * 2;
      int iconCount = a_data[position].intValue;
      ++position;
      // The full length is header, mapping pairs, the icon count item and two items per icon
      // entry.
      if (a_data.Count < 5 + 2 * mappingCount + 1 + 2 * iconCount)
        throw new ArgumentException("Nicht genug Parameter!");
      for (int index = 0; index < iconCount; ++index)
      {
        int statusKey = a_data[position].intValue;
        ++position;
        string iconText = a_data[position].Value;
        ++position;
        // The first entry whose key equals the status byte and whose icon text is not blank wins;
        // blank entries act only as defaults on the raw side. int.Parse throws if the icon text is
        // not an integer.
        if (statusValue == statusKey && iconText.Trim() != "")
        {
          iconIndex = int.Parse(iconText);
          break;
        }
      }
    }
    return new TConvertInResult(value)
    {
      iconIndex = iconIndex
    };
  }

  /// <summary>
  /// Reverses ConvertBA2ToValueIconToProcessed on the same list layout and returns four hex digits:
  /// the value byte followed by a status byte chosen from the current icon of item [1]. A zero
  /// factor returns null before any text is parsed.
  /// </summary>
  public static string ConvertBA2ToValueIconToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string value = a_data[0].Value;
    ITreeItem iconItem = a_data[1];
    double factor = a_data[3].doubleValue;
    int mappingCount = a_data[4].intValue;
    if (a_data.Count < 5 + 2 * mappingCount)
      throw new ArgumentException("Nicht genug Parameter!");
    if (factor == 0.0)
      return null;
    int iconIndex = iconItem.iconIndex;
    string text = value;
    double rawValue = 0.0;
    bool mapped = false;
    // No break, so when several mappings share the text the last one supplies the value.
    for (int index = 0; index < mappingCount; ++index)
    {
      double mappedValue = a_data[5 + index * 2].doubleValue;
      string mappedText = a_data[6 + index * 2].Value;
      if (text == mappedText)
      {
        // The round trip through float stores the mapping value at single precision.
        rawValue = (double) (float) mappedValue;
        mapped = true;
      }
    }
    if (!mapped)
      rawValue = (double) (float) ((double) float.Parse(text) / factor);
    // The cast to byte keeps only a byte-sized raw value, e.g. 25.0 becomes "19". A mapped text
    // found above is used in place of the scaled value.
    value = ((byte) rawValue).ToString("X2");
    // "00" remains when no entry matches the icon and no blank default entry exists.
    string status = "00";
    int position = mappingCount * 2 + 5;
    int iconCount = a_data[position].intValue;
    ++position;
    if (a_data.Count < 5 + 2 * mappingCount + 1 + 2 * iconCount)
      throw new ArgumentException("Nicht genug Parameter!");
    int defaultStatus = -1;
    bool found = false;
    // A blank icon text marks its key as the default and is taken at once when the item has no
    // icon (negative index); otherwise the first entry whose number equals the icon wins, and the
    // last blank key is the fallback. With entries (1,"5"), (2,""), (4,"9"): icon 9 gives "04",
    // icon 3 gives "02", icon -1 gives "02".
    for (int index = 0; index < iconCount; ++index)
    {
      int statusKey = a_data[position].intValue;
      ++position;
      string iconText = a_data[position].Value;
      ++position;
      if (iconText.Trim() == "")
      {
        defaultStatus = statusKey;
        if (iconIndex < 0)
        {
          status = statusKey.ToString("X2");
          found = true;
          break;
        }
        continue;
      }
      if (iconIndex == int.Parse(iconText))
      {
        status = statusKey.ToString("X2");
        found = true;
        break;
      }
    }
    if (!found && defaultStatus >= 0)
      status = defaultStatus.ToString("X2");
    string result = value + status;
    return result;
  }

  /// <summary>
  /// Layout as for the BA2 conversion, but [0] must hold ten hex digits: eight for a
  /// single-precision float written most significant byte first, then two for the status byte. For
  /// example "3F80000001" reads as 1.0 with status 1, and the float times factor is formatted as
  /// the text.
  /// </summary>
  public static TConvertInResult ConvertBA5ToValueIconToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string value = a_data[0].Value;
    int iconIndex = a_data[1].iconIndex;
    string format = a_data[2].Value;
    double factor = a_data[3].doubleValue;
    int mappingCount = a_data[4].intValue;
    if (a_data.Count < 5 + 2 * mappingCount)
      throw new ArgumentException("Nicht genug Parameter!");
    if (value.Length == 10)
    {
      // The bytes are stored in reverse because BinaryReader.ReadSingle reads little-endian, while
      // the text lists the most significant byte first.
      byte[] buffer = new byte[4]
      {
        Convert.ToByte(value.Substring(6, 2), 16),
        Convert.ToByte(value.Substring(4, 2), 16),
        Convert.ToByte(value.Substring(2, 2), 16),
        Convert.ToByte(value.Substring(0, 2), 16)
      };
      int statusValue = Convert.ToByte(value.Substring(8, 2), 16);
      BinaryReader binaryReader = new BinaryReader(new MemoryStream(buffer));
      float rawValue = binaryReader.ReadSingle();
      binaryReader.Close();
      value = string.Format(new CAnsiCFormatProvider(), "{0:" + format + "}", factor * (double) rawValue);
      for (int index = 0; index < mappingCount; ++index)
      {
        double mappedValue = a_data[5 + index * 2].doubleValue;
        string mappedText = a_data[6 + index * 2].Value;
        // As in the BA2 case, the mapping test uses the unscaled float, widened to double for the
        // comparison.
        if (Math.Abs(rawValue - mappedValue) < 1E-07)
          value = mappedText;
      }
      int position = 5 + mappingCount * 2;
      int iconCount = a_data[position].intValue;
      ++position;
      if (a_data.Count < 5 + 2 * mappingCount + 1 + 2 * iconCount)
        throw new ArgumentException("Nicht genug Parameter!");
      for (int index = 0; index < iconCount; ++index)
      {
        int statusKey = a_data[position].intValue;
        ++position;
        string iconText = a_data[position].Value;
        ++position;
        if (statusValue == statusKey && iconText.Trim() != "")
        {
          iconIndex = int.Parse(iconText);
          break;
        }
      }
    }
    return new TConvertInResult(value)
    {
      iconIndex = iconIndex
    };
  }

  /// <summary>
  /// Reverses ConvertBA5ToValueIconToProcessed: the text or mapped value becomes a float, written
  /// as eight hex digits most significant first, followed by the status byte picked from the icon
  /// table exactly as in ConvertBA2ToValueIconToRaw. A zero factor returns null.
  /// </summary>
  public static string ConvertBA5ToValueIconToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string value = a_data[0].Value;
    ITreeItem iconItem = a_data[1];
    string format = a_data[2].Value;
    double factor = a_data[3].doubleValue;
    int mappingCount = a_data[4].intValue;
    if (a_data.Count < 5 + 2 * mappingCount)
      throw new ArgumentException("Nicht genug Parameter!");
    if (factor == 0.0)
      return null;
    string text = value;
    int iconIndex = iconItem.iconIndex;
    float rawValue = 0.0f;
    bool mapped = false;
    for (int index = 0; index < mappingCount; ++index)
    {
      double mappedValue = a_data[5 + index * 2].doubleValue;
      string mappedText = a_data[6 + index * 2].Value;
      if (text == mappedText)
      {
        rawValue = (float) mappedValue;
        mapped = true;
      }
    }
    if (!mapped)
      rawValue = (float) ((double) float.Parse(text) / factor);
    value = "";
    MemoryStream memoryStream = new MemoryStream(4);
    BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
    binaryWriter.Write(rawValue);
    binaryWriter.Flush();
    memoryStream.Flush();
    // GetBuffer returns the stream's backing array, whose first four bytes hold the float in
    // BinaryWriter's little-endian order; reading indexes 3 down to 0 gives the order the
    // processed side parses, so 1.0f becomes "3F800000".
    byte[] buffer = memoryStream.GetBuffer();
    binaryWriter.Close();
    value = buffer[3].ToString("X2") + buffer[2].ToString("X2") + buffer[1].ToString("X2") + buffer[0].ToString("X2");
    string status = "00";
    int position = mappingCount * 2 + 5;
    int iconCount = a_data[position].intValue;
    ++position;
    if (a_data.Count < 5 + 2 * mappingCount + 1 + 2 * iconCount)
      throw new ArgumentException("Nicht genug Parameter!");
    int defaultStatus = -1;
    bool found = false;
    for (int index = 0; index < iconCount; ++index)
    {
      int statusKey = a_data[position].intValue;
      ++position;
      string iconText = a_data[position].Value;
      ++position;
      if (iconText.Trim() == "")
      {
        defaultStatus = statusKey;
        if (iconIndex < 0)
        {
          status = statusKey.ToString("X2");
          found = true;
          break;
        }
        continue;
      }
      if (iconIndex == int.Parse(iconText))
      {
        status = statusKey.ToString("X2");
        found = true;
        break;
      }
    }
    if (!found && defaultStatus >= 0)
      status = defaultStatus.ToString("X2");
    string result = value + status;
    return result;
  }

  /// <summary>
  /// Edits a_data[0] in place and always reports success. [1] non-zero trims trailing fill
  /// characters; zero pads on the right up to length [2]. The fill character [3] is its first
  /// character, or, with a "0x" prefix, the character with that hex code, so "0x20" gives a space.
  /// </summary>
  public static CSimpleActionResult ConvertFilterSequence(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo,
    IList<IDelayedOperation> a_delayedOperations)
  {
    bool trim = a_data[1].intValue != 0;
    // An empty fill parameter makes Value[0] throw before the hex form is checked.
    char ch = a_data[3].Value[0];
    if (a_data[3].Value.ToLowerInvariant().StartsWith("0x"))
      ch = Convert.ToChar(Convert.ToInt16(a_data[3].Value, 16));
    if (trim)
    {
      a_data[0].Value = a_data[0].Value.TrimEnd(ch);
    }
    else
    {
      int length = a_data[2].intValue;
      // Text already at or past the length is left as is, never cut.
      if (a_data[0].Value.Length < length)
        a_data[0].Value = a_data[0].Value + new string(ch, length - a_data[0].Value.Length);
    }
    return (CSimpleActionResult) true;
  }

  /// <summary>
  /// Layout: [0] text, [2] fill character in the same plain or "0x" form as ConvertFilterSequence.
  /// TrimEnd removes every trailing fill character, so "AB  " with a space fill gives "AB", and a
  /// value that really ends in the fill character loses it as well.
  /// </summary>
  public static string ConvertFilterSequenceToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    char ch = a_data[2].Value[0];
    if (a_data[2].Value.ToLowerInvariant().StartsWith("0x"))
      ch = Convert.ToChar(Convert.ToInt16(a_data[2].Value, 16));
    return a_data[0].Value.TrimEnd(ch);
  }

  /// <summary>
  /// Pads [0] on the right to length [1] with the fill character from [2]: "AB" with length 5 and
  /// fill "_" gives "AB___". Longer text is returned unchanged.
  /// </summary>
  public static string ConvertFilterSequenceToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    char ch = a_data[2].Value[0];
    if (a_data[2].Value.ToLowerInvariant().StartsWith("0x"))
      ch = Convert.ToChar(Convert.ToInt16(a_data[2].Value, 16));
    int length = a_data[1].intValue;
    if (a_data[0].Value.Length < length)
      return a_data[0].Value + new string(ch, length - a_data[0].Value.Length);
    return a_data[0].Value;
  }

  /// <summary>
  /// Only three-letter codes are looked up through CISOSupport.getFromISO; any other length, or a
  /// failed lookup returning null, passes the input through. NativeName is the culture's name
  /// written in its own language.
  /// </summary>
  public static string convertISO639_2ToNativeToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    if (a_data[0].Value.Length != 3)
      return a_data[0].Value;
    CultureInfo fromIso = CISOSupport.getFromISO(a_data[0].Value);
    return fromIso == null ? a_data[0].Value : fromIso.NativeName;
  }

  /// <summary>
  /// Always throws; no raw form is produced from a native language name.
  /// </summary>
  public static string convertISO639_2ToNativeToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    throw new InvalidOperationException();
  }

  /// <summary>
  /// Computes slope [2] times value plus offset [3] and formats with [1]: value 10, slope 0.5 and
  /// offset 2 give 7.
  /// </summary>
  public static string ConvertLinearFunctionToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    double value = a_data[0].doubleValue;
    double slope = a_data[2].doubleValue;
    double offset = a_data[3].doubleValue;
    double result = slope * value + offset;
    return string.Format(new CAnsiCFormatProvider(), "{0:" + a_data[1].Value + "}", result);
  }

  /// <summary>
  /// Inverts the line: (7 - 2) / 0.5 gives 10. A zero slope returns null, and "r" with invariant
  /// formatting yields text that parses back to the same double.
  /// </summary>
  public static string ConvertLinearFunctionToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    double value = a_data[0].doubleValue;
    double slope = a_data[2].doubleValue;
    double offset = a_data[3].doubleValue;
    if (slope == 0.0)
      return null;
    double result = (value - offset) / slope;
    return result.ToString("r", NumberFormatInfo.InvariantInfo);
  }

  /// <summary>
  /// Slope and offset are integer numerators over the shared divisor [4], computed in float, and
  /// [1] is the number of decimals. Value 123, slope numerator 1, offset 0 and divisor 10 give 12.3
  /// and the text "12.3". A zero divisor does not throw; float division yields infinity or NaN.
  /// </summary>
  public static string convertLinearFunctionDevToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    int value = a_data[0].intValue;
    int slopeNumerator = a_data[2].intValue;
    int offsetNumerator = a_data[3].intValue;
    int divisor = a_data[4].intValue;
    float slope = (float) slopeNumerator / (float) divisor;
    float offset = (float) offsetNumerator / (float) divisor;
    return CConvert.formatValueWithDecimals((double) (slope * (float) value + offset), a_data[1].intValue);
  }

  /// <summary>
  /// Inverts convertLinearFunctionDevToProcessed and rounds half away from zero, so "12.3" with
  /// slope 1/10 gives "123". A zero slope returns an empty string here, not null.
  /// </summary>
  public static string convertLinearFunctionDevToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    float value = (float) a_data[0].doubleValue;
    int slopeNumerator = a_data[2].intValue;
    int offsetNumerator = a_data[3].intValue;
    int divisor = a_data[4].intValue;
    float slope = (float) slopeNumerator / (float) divisor;
    float offset = (float) offsetNumerator / (float) divisor;
    if (slope == 0.0f)
      return "";
    value = (value - offset) / slope;
    return CConvert.convertFloatToInteger((double) value).ToString();
  }

  /// <summary>
  /// Maps [rawMin, rawMax] linearly onto [scaledMin, scaledMax] without clamping: with 0..200 onto
  /// 0..100, raw 50 gives 25 and raw 300 gives 150. Equal raw limits return the input text
  /// unchanged, which avoids dividing by zero.
  /// </summary>
  public static string ConvertScaleToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string text = a_data[0].Value;
    string format = a_data[1].Value;
    double rawMin = a_data[2].doubleValue;
    double rawMax = a_data[3].doubleValue;
    double scaledMin = a_data[4].doubleValue;
    double scaledMax = a_data[5].doubleValue;
    double value = a_data[0].doubleValue;
    double rawValue = value;
    if (rawMax == rawMin)
      return a_data[0].Value;
    double result = (rawValue - rawMin) * (scaledMax - scaledMin) / (rawMax - rawMin) + scaledMin;
    return string.Format(new CAnsiCFormatProvider(), "{0:" + format + "}", result);
  }

  /// <summary>
  /// The inverse mapping: with the same limits, 25 gives 50. Equal scaled limits return the input
  /// unchanged.
  /// </summary>
  public static string ConvertScaleToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string text = a_data[0].Value;
    string format = a_data[1].Value;
    double rawMin = a_data[2].doubleValue;
    double rawMax = a_data[3].doubleValue;
    double scaledMin = a_data[4].doubleValue;
    double scaledMax = a_data[5].doubleValue;
    double value = a_data[0].doubleValue;
    double scaledValue = value;
    if (scaledMax == scaledMin)
      return a_data[0].Value;
    double result = (scaledValue - scaledMin) * (rawMax - rawMin) / (scaledMax - scaledMin) + rawMin;
    return result.ToString("r", CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// Same mapping as ConvertScaleToProcessed, but [1] is a decimal count passed to
  /// formatValueWithDecimals instead of a format string.
  /// </summary>
  public static string convertScaleDevToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    double rawMin = a_data[2].doubleValue;
    double rawMax = a_data[3].doubleValue;
    double scaledMin = a_data[4].doubleValue;
    double scaledMax = a_data[5].doubleValue;
    double value = a_data[0].doubleValue;
    if (rawMax == rawMin)
      return a_data[0].Value;
    double fValue = (value - rawMin) * (scaledMax - scaledMin) / (rawMax - rawMin) + scaledMin;
    return CConvert.formatValueWithDecimals(fValue, a_data[1].intValue);
  }

  /// <summary>
  /// Inverse of convertScaleDevToProcessed, rounded half away from zero to an integer.
  /// </summary>
  public static string convertScaleDevToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    double rawMin = a_data[2].doubleValue;
    double rawMax = a_data[3].doubleValue;
    double scaledMin = a_data[4].doubleValue;
    double scaledMax = a_data[5].doubleValue;
    double value = a_data[0].doubleValue;
    if (scaledMax == scaledMin)
      return a_data[0].Value;
    double a_fValue = (value - scaledMin) * (rawMax - rawMin) / (scaledMax - scaledMin) + rawMin;
    return CConvert.convertFloatToInteger(a_fValue).ToString();
  }

  /// <summary>
  /// [0] counts raw units, and [1] is a divisor used only when the list has exactly two items. The
  /// value is cut to a whole number before integer division, so 36615 with divisor 10 gives 3661
  /// seconds, shown as "01:01:01" with decimalPlaces 1 (floor of log10 10). A zero divisor throws
  /// DivideByZeroException; empty input gives an empty result.
  /// </summary>
  public static TConvertInResult ConvertSecondsToTimeToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    if (a_data[0].Value == "")
      return new TConvertInResult("");
    long divisor = 1;
    if (a_data.Count == 2)
      divisor = a_data[1].intValue;
    long seconds = (long) a_data[0].doubleValue / divisor;
    // A TimeSpan tick is 100 ns, so one second is 10,000,000 ticks.
    TimeSpan timeSpan = new TimeSpan(seconds * 10000000L);
    int decimalPlaces = (int) Math.Floor(Math.Log10((double) divisor));
    return new TConvertInResult()
    {
      Value = timeSpan.ToString(),
      decimalPlaces = (byte) decimalPlaces,
      iconIndex = -1,
      convertedValue = seconds
    };
  }

  /// <summary>
  /// TimeSpan.Parse uses the current culture, and whole seconds are multiplied back by the factor.
  /// "01:01:01" with factor 10 gives 36610, so the remainder dropped on the processed side is not
  /// recovered.
  /// </summary>
  public static string ConvertSecondsToTimeToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    if (a_data[0].Value == "")
      return "";
    long factor = 1;
    if (a_data.Count == 2)
      factor = a_data[1].intValue;
    TimeSpan timeSpan = TimeSpan.Parse(a_data[0].Value);
    long seconds = (long) timeSpan.TotalSeconds;
    long result = seconds * factor;
    return result.ToString();
  }

  /// <summary>
  /// Negative numbers give empty text; others are zero-padded to six digits, so 42 becomes
  /// "000042", and longer numbers are printed in full.
  /// </summary>
  public static string convertSSPSerialNumberToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    return a_data[0].intValue < 0 ? "" : a_data[0].intValue.ToString("000000");
  }

  /// <summary>
  /// Empty text maps to "-1", which the processed side shows again as empty.
  /// </summary>
  public static string convertSSPSerialNumberToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    return a_data[0].Value == "" ? "-1" : a_data[0].intValue.ToString();
  }

  /// <summary>
  /// Loads the XML file named by [1] from the "ModuleDirectory" application value on every call and
  /// reads table [2], whose rows hold BitMask and Code columns. With status 5 and masks 0x1 "A",
  /// 0x2 "B", 0x4 "C", the result is "A;C". Path.Combine throws if the directory value is missing
  /// or not a string.
  /// </summary>
  public static string ConvertStatusBytesToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    int statusBits = a_data[0].intValue;
    string moduleDirectory = a_applicationInfo.getAdditionalValue("ModuleDirectory") as string;
    string fileName = a_data[1].Value;
    string tableName = a_data[2].Value;
    string result = "";
    CTurboDataSet turboDataSet = new CTurboDataSet();
    turboDataSet.readXml(Path.Combine(moduleDirectory, fileName));
    CTurboDataTable table = turboDataSet.getTable(tableName);
    // Rows are visited after sorting on ID, so codes are joined in that order.
    table.sort("ID");
    for (int rowIndex = 0; rowIndex < table.rowCount; ++rowIndex)
    {
      string[] row = table.getRow(rowIndex);
      string bitMaskText = row[table.indexOfColumn("BitMask")];
      int bitMask = 0;
      // Masks may be written as "0x"-prefixed hex, which is stripped before the base-16 parse, or
      // as decimal.
      if (bitMaskText.ToLowerInvariant().StartsWith("0x"))
        bitMask = Convert.ToInt32(bitMaskText.Substring(2), 16);
      else
        bitMask = int.Parse(bitMaskText);
      string code = row[table.indexOfColumn("Code")];
      // A non-zero mask matches only when all its bits are set and appends its code after a ";". A
      // zero mask applies only when the status is zero and replaces the whole result, so for
      // status 0 the last such row wins.
      if (bitMask != 0)
      {
        if ((statusBits & bitMask) == bitMask)
        {
          if (result != "")
            result += ";";
          result += code;
        }
      }
      else if (statusBits == 0)
        result = code;
    }
    return result;
  }

  /// <summary>
  /// Returns the text unchanged; no bit value is rebuilt from codes.
  /// </summary>
  public static string ConvertStatusBytesToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    return a_data[0].Value;
  }

  /// <summary>
  /// Text [2] when none of the mask [1] bits are set in value [0], else text [3]: value 6 with mask
  /// 4 gives [3].
  /// </summary>
  public static string ConvertStatusToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    return (a_data[0].intValue & a_data[1].intValue) == 0 ? a_data[2].Value : a_data[3].Value;
  }

  /// <summary>
  /// Always gives an empty string regardless of the input.
  /// </summary>
  public static string ConvertStatusToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    return "";
  }

  /// <summary>
  /// Runs two conversions on one list: items 0 to 8 feed ConvertSubstractExtendToProcessed, and
  /// item 0 followed by items 9 onward forms the list for ConvertValueExFieldIconToProcessed. The
  /// extended text with the field icon is returned only when the extension altered the text and a
  /// field chose an icon; otherwise the field result is returned as a whole.
  /// </summary>
  public static TConvertInResult ConvertSubstractExtendExToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    ITreeItem[] inValues = new ITreeItem[9];
    for (int index = 0; index < 9; ++index)
      inValues[index] = a_data[index];
    // Slot 0 repeats item 0 and slots 1 onward hold items 9 onward, so a 17-item list yields 9
    // slots, and item 9 acts as the format.
    ITreeItem[] exFieldConversionValues = new ITreeItem[a_data.Count - 8];
    exFieldConversionValues[0] = a_data[0];
    for (int index = 9; index < a_data.Count; ++index)
      exFieldConversionValues[index - 8] = a_data[index];
    TConvertInResult extendResult = new TConvertInResult(CConvert.ConvertSubstractExtendToProcessed(inValues, a_applicationInfo));
    // Outside its two ranges the extend conversion returns the input text untouched, so a
    // difference here means one of the ranges applied.
    bool changed = extendResult.Value != a_data[0].Value;
    TConvertInResult iconResult = new TConvertInResult(CConvert.ConvertValueExFieldIconToProcessed(exFieldConversionValues, a_applicationInfo));
    if (iconResult.iconIndex < 0 || !changed)
      return iconResult;
    return new TConvertInResult(extendResult.Value)
    {
      iconIndex = iconResult.iconIndex
    };
  }

  public static string ConvertSubstractExtendExToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    // Always throws; this combined conversion has no raw direction.
    throw new NotSupportedException();
  }

  /// <summary>
  /// Layout: [1] format, [2] factor, [4] lower base, [5] lower offset, [7] upper base, [8] upper
  /// offset. A value in [lowerBase - lowerOffset, lowerBase] becomes -value - lowerOffset, one
  /// strictly inside (upperBase, upperBase + upperOffset) becomes value - upperOffset, both times
  /// factor. With base 100 and offset 10, 95 gives -105; with base 200 and offset 50, 230 gives
  /// 180. Other values return the raw text unformatted.
  /// </summary>
  public static string ConvertSubstractExtendToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string result = a_data[0].Value;
    string format = a_data[1].Value;
    double factor = a_data[2].doubleValue;
    double lowerLimit = a_data[3].doubleValue;
    double lowerBase = a_data[4].doubleValue;
    double lowerOffset = a_data[5].doubleValue;
    double upperLimit = a_data[6].doubleValue;
    double upperBase = a_data[7].doubleValue;
    double upperOffset = a_data[8].doubleValue;
    double value = a_data[0].doubleValue;
    if (lowerBase - lowerOffset <= value && value <= lowerBase)
    {
      double extended = -value - lowerOffset;
      result = string.Format(new CAnsiCFormatProvider(), "{0:" + format + "}", extended * factor);
    }
    // This test runs after the lower one, so where the two ranges overlap the upper result wins.
    if (upperBase < value && value < upperBase + upperOffset)
    {
      double extended = value - upperOffset;
      result = string.Format(new CAnsiCFormatProvider(), "{0:" + format + "}", extended * factor);
    }
    return result;
  }

  /// <summary>
  /// Reverses the extension using the limits [3] and [6] instead of the bases: below the lower
  /// limit, (-value - lowerOffset) / factor; above the upper limit, (value + upperOffset) / factor.
  /// With factor 1, -105 and offset 10 give 95, and 180 with offset 50 gives 230. A zero factor, or
  /// a value between the limits, returns the input text as is.
  /// </summary>
  public static string ConvertSubstractExtendToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string result = a_data[0].Value;
    string format = a_data[1].Value;
    double factor = a_data[2].doubleValue;
    double lowerLimit = a_data[3].doubleValue;
    double lowerBase = a_data[4].doubleValue;
    double lowerOffset = a_data[5].doubleValue;
    double upperLimit = a_data[6].doubleValue;
    double upperBase = a_data[7].doubleValue;
    double upperOffset = a_data[8].doubleValue;
    if (factor == 0.0)
      return a_data[0].Value;
    double value = a_data[0].doubleValue;
    if (value < lowerLimit)
      result = ((-value - lowerOffset) / factor).ToString("r", CultureInfo.InvariantCulture);
    if (value > upperLimit)
      result = ((value + upperOffset) / factor).ToString("r", CultureInfo.InvariantCulture);
    return result;
  }

  /// <summary>
  /// [0] is whole seconds since 1970-01-01. The base DateTime has Unspecified kind, which
  /// ToLocalTime treats as UTC, and the local time is formatted with the invariant culture.
  /// </summary>
  public static string ConvertUnixTimeToTimeToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    if (a_data[0].Value == "")
      return "";
    DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds((double) a_data[0].intValue);
    DateTime localTime = dateTime.ToLocalTime();
    return localTime.ToString(CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// Parses with the invariant culture; ToUniversalTime treats the parsed Unspecified time as
  /// local, reversing the processed conversion. TotalSeconds may carry a fraction and is printed in
  /// the current culture.
  /// </summary>
  public static string ConvertUnixTimeToTimeToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    if (a_data[0].Value == "")
      return "";
    return (DateTime.Parse(a_data[0].Value, CultureInfo.InvariantCulture).ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds.ToString();
  }

  /// <summary>
  /// Layout: [1] format, [2] factor, [3] field count, then groups of four (lower, upper, text,
  /// icon). The first field whose inclusive range holds the unscaled value sets text and icon, and
  /// an empty field text keeps the formatted value. Value 5, factor 2 and field (0, 10, "", 3) give
  /// "10" with icon 3; no match gives icon -1.
  /// </summary>
  public static TConvertInResult ConvertValueExFieldIconToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string result = a_data[0].Value;
    int iconIndex = -1;
    string format = a_data[1].Value;
    double factor = a_data[2].doubleValue;
    int fieldCount = a_data[3].intValue;
    double value = a_data[0].doubleValue;
    result = string.Format(new CAnsiCFormatProvider(), "{0:" + format + "}", value * factor);
    int position = 4;
    for (int field = 1; field <= fieldCount; ++field)
    {
      double lower = a_data[position].doubleValue;
      ++position;
      double upper = a_data[position].doubleValue;
      ++position;
      string text = a_data[position].Value;
      ++position;
      int fieldIcon = a_data[position].intValue;
      ++position;
      if (value >= lower && value <= upper)
      {
        if (text == "")
          text = result;
        iconIndex = fieldIcon;
        result = text;
        break;
      }
    }
    return new TConvertInResult(result)
    {
      iconIndex = iconIndex
    };
  }

  /// <summary>
  /// The text divided by factor is the raw value unless it equals a non-empty field text, in which
  /// case the midpoint of that field's range is used: field (0, 10) gives 5. Later matching fields
  /// override earlier ones, and a zero factor returns null.
  /// </summary>
  public static string ConvertValueExFieldIconToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string value = a_data[0].Value;
    string format = a_data[1].Value;
    double factor = a_data[2].doubleValue;
    int fieldCount = a_data[3].intValue;
    if (factor == 0.0)
      return null;
    // The doubleValue is taken before the field loop, so the conversion of mapped text here is
    // overridden by any text match.
    double rawValue = a_data[0].doubleValue / factor;
    int position = 4;
    for (int field = 1; field <= fieldCount; ++field)
    {
      double lower = a_data[position].doubleValue;
      ++position;
      double upper = a_data[position].doubleValue;
      ++position;
      string text = a_data[position].Value;
      ++position;
      int fieldIcon = a_data[position].intValue;
      ++position;
      if (text.Length != 0 && value == text)
        rawValue = (lower + upper) / 2.0;
    }
    value = rawValue.ToString("r", CultureInfo.InvariantCulture);
    return value;
  }

  /// <summary>
  /// Layout: [0] value, [1] status, [2] format, [3] factor, [4] field count, then (lower, upper,
  /// text) triples, then an icon count and (lower, upper, icon) triples. The text comes from the
  /// first field whose inclusive range holds the value, the icon from the first range holding the
  /// status, and defaults are factor times value and icon -1.
  /// </summary>
  public static TConvertInResult convertValueExFieldWithStatusIconToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    int position = 0;
    double value = a_data[position].doubleValue;
    ++position;
    double status = a_data[position].doubleValue;
    ++position;
    string format = a_data[position].Value;
    ++position;
    double factor = a_data[position].doubleValue;
    ++position;
    TConvertInResult result = new TConvertInResult(factor * value, format, -1);
    int fieldCount = a_data[position].intValue;
    ++position;
    // The icon table's start is computed up front because the field loop may break partway and
    // leave the position inside the field table.
    int iconListPosition = position + 3 * fieldCount;
    for (int field = 0; field < fieldCount; ++field)
    {
      double lower = a_data[position].doubleValue;
      ++position;
      double upper = a_data[position].doubleValue;
      ++position;
      string text = a_data[position].Value;
      ++position;
      if (value >= lower && value <= upper)
      {
        result.Value = text;
        break;
      }
    }
    position = iconListPosition;
    int iconCount = a_data[position].intValue;
    ++position;
    for (int icon = 0; icon < iconCount; ++icon)
    {
      double lower = a_data[position].doubleValue;
      ++position;
      double upper = a_data[position].doubleValue;
      ++position;
      int iconIndex = a_data[position].intValue;
      ++position;
      if (status >= lower && status <= upper)
      {
        result.iconIndex = iconIndex;
        break;
      }
    }
    return result;
  }

  /// <summary>
  /// Always throws; no raw form is produced for this conversion.
  /// </summary>
  public static string convertValueExFieldWithStatusIconToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    throw new InvalidOperationException();
  }

  /// <summary>
  /// Mappings are triples (value, text, icon) starting at [4]. The first whose value equals the raw
  /// value within 1e-7 returns its text and icon directly; otherwise factor times value is
  /// formatted with [1] and icon -1.
  /// </summary>
  public static TConvertInResult ConvertValueExIconToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string text = a_data[0].Value;
    string format = a_data[1].Value;
    double factor = a_data[2].doubleValue;
    int mappingCount = a_data[3].intValue;
    double value = a_data[0].doubleValue;
    for (int index = 0; index < mappingCount; ++index)
    {
      double mappedValue = a_data[4 + index * 3].doubleValue;
      string mappedText = a_data[5 + index * 3].Value;
      int mappedIcon = a_data[6 + index * 3].intValue;
      if (Math.Abs(value - mappedValue) < 1E-07)
        return new TConvertInResult(mappedText)
        {
          iconIndex = mappedIcon
        };
    }
    return new TConvertInResult(factor * value, format, -1);
  }

  /// <summary>
  /// A text equal to a mapping text gives that mapping's value, the last match winning; any other
  /// text is divided by the factor. A zero factor returns null before mappings are checked.
  /// </summary>
  public static string ConvertValueExIconToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string text = a_data[0].Value;
    double factor = a_data[2].doubleValue;
    int mappingCount = a_data[3].intValue;
    if (factor == 0.0)
      return null;
    double rawValue = a_data[0].doubleValue / factor;
    for (int index = 0; index < mappingCount; ++index)
    {
      double mappedValue = a_data[4 + index * 3].doubleValue;
      string mappedText = a_data[5 + index * 3].Value;
      if (text == mappedText)
        rawValue = mappedValue;
    }
    return rawValue.ToString("r", CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// After [3], each condition block is (condition value, lower, upper, mapping count, then mapping
  /// triples). Only blocks whose own condition value lies within their inclusive range search their
  /// mappings; the others are skipped by moving past their triples, which keeps the position
  /// aligned for the next block. The first match in any active block returns; otherwise factor
  /// times value with format [1].
  /// </summary>
  public static TConvertInResult ConvertValueExIconCondToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string format = a_data[1].Value;
    double factor = a_data[2].doubleValue;
    double value = a_data[0].doubleValue;
    int position = 3;
    int conditionCount = a_data[position].intValue;
    ++position;
    for (int condition = 0; condition < conditionCount; ++condition)
    {
      double conditionValue = a_data[position].doubleValue;
      ++position;
      double lower = a_data[position].doubleValue;
      ++position;
      double upper = a_data[position].doubleValue;
      ++position;
      int mappingCount = a_data[position].intValue;
      ++position;
      if (conditionValue >= lower && conditionValue <= upper)
      {
        for (int index = 0; index < mappingCount; ++index)
        {
          double mappedValue = a_data[position].doubleValue;
          ++position;
          string mappedText = a_data[position].Value;
          ++position;
          int mappedIcon = a_data[position].intValue;
          ++position;
          if (Math.Abs(value - mappedValue) < 1E-07)
            return new TConvertInResult(mappedText)
            {
              iconIndex = mappedIcon
            };
        }
      }
      else
        position += 3 * mappingCount;
    }
    return new TConvertInResult(factor * value, format, -1);
  }

  public static string ConvertValueExIconCondToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    // Always throws; this conditional conversion has no raw direction.
    throw new NotSupportedException();
  }

  /// <summary>
  /// Layout: [0] value, [1] power of ten dividing the value, [2] decimal places, [3] condition
  /// count, then blocks of (condition value, lower, upper, mapping count, mapping triples, default
  /// text, default icon). The first active block always returns, either a matching mapping or its
  /// default, so later blocks are never read.
  /// </summary>
  public static TConvertInResult convertValueWithConditionToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    int position = 0;
    double value = a_data[0].doubleValue;
    ++position;
    double factor = 1.0;
    int decimals = a_data[position].intValue;
    ++position;
    int decimalPlaces = a_data[position].intValue;
    ++position;
    // Divides by ten once per count: 2 gives 0.01, so 1234 becomes 12.34, while zero or a negative
    // count leaves the factor at 1.
    for (int index = 0; index < decimals; ++index)
      factor /= 10.0;
    int conditionCount = a_data[position].intValue;
    ++position;
    for (int condition = 0; condition < conditionCount; ++condition)
    {
      double conditionValue = a_data[position].doubleValue;
      ++position;
      double lower = a_data[position].doubleValue;
      ++position;
      double upper = a_data[position].doubleValue;
      ++position;
      int mappingCount = a_data[position].intValue;
      ++position;
      if (conditionValue >= lower && conditionValue <= upper)
      {
        for (int index = 0; index < mappingCount; ++index)
        {
          double mappedValue = a_data[position].doubleValue;
          ++position;
          string mappedText = a_data[position].Value;
          ++position;
          int mappedIcon = a_data[position].intValue;
          ++position;
          if (Math.Abs(value - mappedValue) < 1E-07)
            return new TConvertInResult(mappedText)
            {
              iconIndex = mappedIcon
            };
        }
        return new TConvertInResult(a_data[position].Value)
        {
          iconIndex = a_data[position + 1].intValue
        };
      }
      // Skipping an inactive block moves past its triples plus the two default items.
      position += 3 * mappingCount + 2;
    }
    // With no active block, the scaled value is returned with [2] decimal places and no icon.
    return new TConvertInResult(factor * value, (byte) decimalPlaces, -1);
  }

  /// <summary>
  /// Accepts either comma or dot as the decimal separator and divides by the same power of ten as
  /// the processed side, so "12.34" with [1] = 2 gives about 1234. Conditions are not reversed, and
  /// text that is not a number, such as a mapped label, throws FormatException.
  /// </summary>
  public static string convertValueWithConditionToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    int position = 0;
    string text = a_data[0].Value;
    ++position;
    double result;
    if (!double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
      throw new FormatException();
    double factor = 1.0;
    int decimals = a_data[position].intValue;
    ++position;
    for (int index = 0; index < decimals; ++index)
      factor /= 10.0;
    double rawValue = result / factor;
    return rawValue.ToString("r", CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// Formats factor times value with [1]; mapping pairs (value, text) from [4] compare the unscaled
  /// value within 1e-7, and the last match replaces the text.
  /// </summary>
  public static string ConvertValueExToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string result = a_data[0].Value;
    string format = a_data[1].Value;
    double factor = a_data[2].doubleValue;
    int mappingCount = a_data[3].intValue;
    double value = a_data[0].doubleValue;
    result = string.Format(new CAnsiCFormatProvider(), "{0:" + format + "}", factor * value);
    for (int index = 0; index < mappingCount; ++index)
    {
      double mappedValue = a_data[4 + index * 2].doubleValue;
      string mappedText = a_data[5 + index * 2].Value;
      if (Math.Abs(value - mappedValue) < 1E-07)
        result = mappedText;
    }
    return result;
  }

  /// <summary>
  /// The inverse: a text equal to a mapping text gives that mapping's value, otherwise the text
  /// divided by factor, with the last match winning. A zero factor returns null.
  /// </summary>
  public static string ConvertValueExToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string value = a_data[0].Value;
    string format = a_data[1].Value;
    double factor = a_data[2].doubleValue;
    int mappingCount = a_data[3].intValue;
    if (factor == 0.0)
      return null;
    double rawValue = a_data[0].doubleValue / factor;
    for (int index = 0; index < mappingCount; ++index)
    {
      double mappedValue = a_data[4 + index * 2].doubleValue;
      string mappedText = a_data[5 + index * 2].Value;
      if (value == mappedText)
        rawValue = mappedValue;
    }
    value = rawValue.ToString("r", CultureInfo.InvariantCulture);
    return value;
  }

  /// <summary>
  /// Pads [0] with leading zeros to length [1], then each following item is a group width counted
  /// from the right, with a dot inserted before each group. "10203" with length 6 and widths 2, 2
  /// gives "010203", then "0102.03", then "01.02.03". Widths adding up past the length make Insert
  /// throw ArgumentOutOfRangeException.
  /// </summary>
  public static string convertVersionNumberToProcessed(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    string version = a_data[0].Value;
    // The empty loop body is deliberate: the step clause alone adds one zero per pass.
    for (int minLength = a_data[1].intValue; version.Length < minLength; version = "0" + version)
    {
    }
    int position = version.Length;
    for (int index = 2; index < a_data.Count; ++index)
    {
      position -= a_data[index].intValue;
      version = version.Insert(position, ".");
    }
    return version;
  }

  public static string convertVersionNumberToRaw(
    IList<ITreeItem> a_data,
    IApplicationInfo a_applicationInfo)
  {
    // Always throws; version text is not turned back into a raw number.
    throw new InvalidOperationException();
  }

  /// <summary>
  /// Rounds half away from zero and then truncates: 2.5 gives 3, -2.5 gives -3, 2.4 gives 2. Zero
  /// takes the else branch, and -0.5 truncates back to 0.
  /// </summary>
  internal static int convertFloatToInteger(double a_fValue)
  {
    if (a_fValue > 0.0)
      a_fValue += 0.5;
    else
      a_fValue -= 0.5;
    return (int) a_fValue;
  }

  /// <summary>
  /// Scales by ten to the decimal count, rounds with convertFloatToInteger and puts the dot back
  /// into the digits, avoiding culture-dependent number formatting. 3.14159 with 2 decimals becomes
  /// 314 and then "3.14"; -0.05 becomes "-5", then "005", then "-0.05". A count of zero returns the
  /// rounded integer.
  /// </summary>
  internal static string formatValueWithDecimals(double a_fValue, int a_nDecimals)
  {
    a_fValue *= (double) (int) Math.Pow(10.0, (double) a_nDecimals);
    string str = CConvert.convertFloatToInteger(a_fValue).ToString();
    if (a_nDecimals <= 0)
      return str;
    bool negative = str.StartsWith("-");
    // The sign is removed during padding so the zeros go between the sign and the digits.
    if (negative)
      str = str.Substring(1);
    // Pads until at least one digit precedes the dot, so "5" with 2 decimals becomes "005" and
    // finally "0.05".
    while (str.Length <= a_nDecimals)
      str = "0" + str;
    str = str.Insert(str.Length - a_nDecimals, ".");
    if (negative)
      str = "-" + str;
    return str;
  }
}
