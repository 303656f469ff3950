using System;
using System.Diagnostics;
using System.Globalization;

namespace IXRIRIO.Common
{
  /// <summary>
  /// Provides convenient methods of converting between different data types
  /// to hex string. "0x" can optionally appear as prefix of the string.
  /// </summary>
  public static class CHexEncoding
  {
    /// <summary>
    /// Returns the HEX string value of a short value.
    /// </summary>
    public static string toHexString(short a_nValue)
    {
      // Negative values come out in two's complement, so -1 becomes 0xFFFF.
      return string.Format("0x{0}", a_nValue.ToString("X4"));
    }

    /// <summary>
    /// Returns the HEX string value of a int value.
    /// </summary>
    public static string toHexString(int a_nValue)
    {
      return string.Format("0x{0}", a_nValue.ToString("X8"));
    }

    /// <summary>
    /// Returns the HEX string value of a long value.
    /// </summary>
    public static string toHexString(long a_nValue)
    {
      return string.Format("0x{0}", a_nValue.ToString("X16"));
    }

    /// <summary>
    /// Returns the HEX string value of a unsigned short value.
    /// </summary>
    public static string toHexString(ushort a_nValue)
    {
      return string.Format("0x{0}", a_nValue.ToString("X4"));
    }

    /// <summary>
    /// Returns the HEX string value of a unsigned int value.
    /// </summary>
    public static string toHexString(uint a_nValue)
    {
      return string.Format("0x{0}", a_nValue.ToString("X8"));
    }

    /// <summary>
    /// Returns the HEX string value of a unsigned long value.
    /// </summary>
    public static string toHexString(ulong a_nValue)
    {
      return string.Format("0x{0}", a_nValue.ToString("X16"));
    }

    /// <summary>
    /// Returns a byte array from the specified hexadecimal string.
    /// </summary>
    public static byte[] getBytes(string a_strHexString)
    {
      if (string.IsNullOrEmpty(a_strHexString))
      {
        // Null and empty input both give an empty array, not an exception.
        return new byte[0];
      }

      removeLeading0xPrefix(ref a_strHexString);

      // An odd trailing hex digit is dropped: "ABC" gives one byte, 0xAB.
      byte[] nBytes = new byte[a_strHexString.Length / 2];

      for (int i = 0; i < nBytes.Length; i++)
      {
        nBytes[i] = byte.Parse(a_strHexString.Substring(i * 2, 2), NumberStyles.HexNumber);
      }

      return nBytes;
    }

    /// <summary>
    ///  Converts the numeric value of each element of a specified array of bytes to its equivalent hexadecimal string representation.
    /// </summary>
    [DebuggerStepThrough]
    public static string getString(byte[] a_nBytes)
    {
      return getString(a_nBytes, 0);
    }

    /// <summary>
    /// Converts a subset of an array of 8-bit unsigned integers to its equivalent string representation that is encoded with hex characters.
    /// </summary>
    public static string getString(byte[] a_nBytes, int a_nStartIndex)
    {
      // BitConverter separates bytes with '-', which is removed here, so {0x0A,0xFF} gives "0AFF".
      return BitConverter.ToString(a_nBytes, a_nStartIndex).Replace("-", string.Empty);
    }

    /// <summary>
    /// Converts a subset of an array of 8-bit unsigned integers to its equivalent string representation that is encoded with hex characters.
    /// </summary>
    public static string getString(byte[] a_nBytes, int a_nStartIndex, int a_nLength)
    {
      return BitConverter.ToString(a_nBytes, a_nStartIndex, a_nLength).Replace("-", string.Empty);
    }

    /// <summary>
    /// Removes 0x prefix in a hex string.
    /// </summary>
    private static bool removeLeading0xPrefix(ref string a_strHexString)
    {
      // The prefix check ignores case, so both "0x" and "0X" are stripped.
      if (a_strHexString.ToLowerInvariant().StartsWith("0x"))
      {
        a_strHexString = a_strHexString.Remove(0, 2);

        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Converts the string representation of a number in base 16 equivalent to a 16-bit signed integer.
    /// </summary>
    public static short toInt16(string a_strHexString)
    {
      try
      {
        // Only a prefixed string is parsed as hex; without the prefix the text is read as a
        // decimal in the current culture, so "10" gives 10.
        if (CHexEncoding.removeLeading0xPrefix(ref a_strHexString))
        {
          return short.Parse(a_strHexString, NumberStyles.HexNumber);
        }
        else
        {
          return short.Parse(a_strHexString);
        }
      }
      catch (Exception e)
      {
        // The message shows the string after any prefix was stripped.
        throw new ArgumentException(string.Format("Could not convert \"{0}\" to Int16!", a_strHexString), e);
      }
    }

    /// <summary>
    /// Converts the string representation of a number in base 16 equivalent to a 32-bit signed integer.
    /// </summary>
    public static int toInt32(string a_strHexString)
    {
      try
      {
        if (CHexEncoding.removeLeading0xPrefix(ref a_strHexString))
        {
          // Hex parsing accepts two's complement, so "0xFFFFFFFF" gives -1.
          return int.Parse(a_strHexString, NumberStyles.HexNumber);
        }
        else
        {
          return int.Parse(a_strHexString);
        }
      }
      catch (Exception e)
      {
        throw new ArgumentException(string.Format("Could not convert \"{0}\" to Int32!", a_strHexString), e);
      }
    }

    /// <summary>
    /// Converts the string representation of a number in base 16 equivalent to a 64-bit signed integer.
    /// </summary>
    public static long toInt64(string a_strHexString)
    {
      try
      {
        if (CHexEncoding.removeLeading0xPrefix(ref a_strHexString))
        {
          return long.Parse(a_strHexString, NumberStyles.HexNumber);
        }
        else
        {
          return long.Parse(a_strHexString);
        }
      }
      catch (Exception e)
      {
        throw new ArgumentException(string.Format("Could not convert \"{0}\" to Int64!", a_strHexString), e);
      }
    }

    /// <summary>
    /// Converts the string representation of a number in base 16 equivalent to a 16-bit unsigned integer.
    /// </summary>
    public static ushort toUInt16(string a_strHexString)
    {
      try
      {
        if (CHexEncoding.removeLeading0xPrefix(ref a_strHexString))
        {
          return ushort.Parse(a_strHexString, NumberStyles.HexNumber);
        }
        else
        {
          return ushort.Parse(a_strHexString);
        }
      }
      catch (Exception e)
      {
        throw new ArgumentException(string.Format("Could not convert \"{0}\" to UInt16!", a_strHexString), e);
      }
    }

    /// <summary>
    /// Converts the string representation of a number in base 16 equivalent to a 32-bit unsigned integer.
    /// </summary>
    public static uint toUInt32(string a_strHexString)
    {
      try
      {
        if (CHexEncoding.removeLeading0xPrefix(ref a_strHexString))
        {
          return uint.Parse(a_strHexString, NumberStyles.HexNumber);
        }
        else
        {
          return uint.Parse(a_strHexString);
        }
      }
      catch (Exception e)
      {
        throw new ArgumentException(string.Format("Could not convert \"{0}\" to UInt32!", a_strHexString), e);
      }
    }

    /// <summary>
    /// Converts the string representation of a number in base 16 equivalent to a 64-bit unsigned integer.
    /// </summary>
    public static ulong toUInt64(string a_strHexString)
    {
      try
      {
        if (CHexEncoding.removeLeading0xPrefix(ref a_strHexString))
        {
          return ulong.Parse(a_strHexString, NumberStyles.HexNumber);
        }
        else
        {
          return ulong.Parse(a_strHexString);
        }
      }
      catch (Exception e)
      {
        throw new ArgumentException(string.Format("Could not convert \"{0}\" to UInt64!", a_strHexString), e);
      }
    }

    /// <summary>
    /// Tries to convert the string representation of a number in base 16 equivalent to a 16-bit signed integer.
    /// </summary>
    public static bool tryParseToInt16(string a_strHexString, out short a_nValue)
    {
      // Null or empty input goes to the decimal TryParse, which returns false.
      if (!string.IsNullOrEmpty(a_strHexString) && CHexEncoding.removeLeading0xPrefix(ref a_strHexString))
      {
        return short.TryParse(a_strHexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a_nValue);
      }
      else
      {
        return short.TryParse(a_strHexString, out a_nValue);
      }
    }

    /// <summary>
    /// Tries to convert the string representation of a number in base 16 equivalent to a 32-bit signed integer.
    /// </summary>
    public static bool tryParseToInt32(string a_strHexString, out int a_nValue)
    {
      if (!string.IsNullOrEmpty(a_strHexString) && CHexEncoding.removeLeading0xPrefix(ref a_strHexString))
      {
        return int.TryParse(a_strHexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a_nValue);
      }
      else
      {
        return int.TryParse(a_strHexString, out a_nValue);
      }
    }

    /// <summary>
    /// Tries to convert the string representation of a number in base 16 equivalent to a 64-bit signed integer.
    /// </summary>
    public static bool tryParseToInt64(string a_strHexString, out long a_nValue)
    {
      if (!string.IsNullOrEmpty(a_strHexString) && CHexEncoding.removeLeading0xPrefix(ref a_strHexString))
      {
        return long.TryParse(a_strHexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a_nValue);
      }
      else
      {
        return long.TryParse(a_strHexString, out a_nValue);
      }
    }

    /// <summary>
    /// Tries to convert the string representation of a number in base 16 equivalent to a 16-bit unsigned integer.
    /// </summary>
    public static bool tryParseToUInt16(string a_strHexString, out ushort a_nValue)
    {
      if (!string.IsNullOrEmpty(a_strHexString) && CHexEncoding.removeLeading0xPrefix(ref a_strHexString))
      {
        return ushort.TryParse(a_strHexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a_nValue);
      }
      else
      {
        return ushort.TryParse(a_strHexString, out a_nValue);
      }
    }

    /// <summary>
    /// Tries to convert the string representation of a number in base 16 equivalent to a 32-bit unsigned integer.
    /// </summary>
    public static bool tryParseToUInt32(string a_strHexString, out uint a_nValue)
    {
      if (!string.IsNullOrEmpty(a_strHexString) && CHexEncoding.removeLeading0xPrefix(ref a_strHexString))
      {
        return uint.TryParse(a_strHexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a_nValue);
      }
      else
      {
        return uint.TryParse(a_strHexString, out a_nValue);
      }
    }

    /// <summary>
    /// Tries to convert the string representation of a number in base 16 equivalent to a 64-bit unsigned integer.
    /// </summary>
    public static bool tryParseToUInt64(string a_strHexString, out ulong a_nValue)
    {
      if (!string.IsNullOrEmpty(a_strHexString) && CHexEncoding.removeLeading0xPrefix(ref a_strHexString))
      {
        return ulong.TryParse(a_strHexString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a_nValue);
      }
      else
      {
        return ulong.TryParse(a_strHexString, out a_nValue);
      }
    }
  }
}
