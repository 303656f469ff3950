/*
 * Turns C printf-style format text into .NET text. formatString walks the text, copies plain
 * characters, and passes each complete spec (from '%' to its type letter) to string.Format with
 * the next argument and a CAnsiCFormatProvider. That provider hands back a CAnsiCFormatter, whose
 * Format splits the spec into flags, width, precision and type and builds the padded text itself.
 * getNETFormatString is separate: it turns a fixed-point spec into a .NET custom pattern. No state
 * is kept between calls.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace IXRIRIO.CoreObjects
{
	/// <summary>
	/// Reached through CAnsiCFormatProvider; the format it receives is one printf spec, possibly
	/// with literal text in front of it.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CAnsiCFormatter : ICustomFormatter
	{
		/// <summary>
		/// Turns "%.3lf" into "0.000": it trims, requires a '%' at the start and a '.', deletes
		/// every 'l' and 'f', and reads what follows the dot as the digit count. Width digits
		/// before the dot are ignored, so "%5.2f" gives "0.00". When the remainder is not a number,
		/// as with "%.f" or "%.2e", iDigits stays 0 and the result is "0".
		/// </summary>
		public static string getNETFormatString(string a_strAnsiFormatString)
		{
			a_strAnsiFormatString = a_strAnsiFormatString.Trim();
			if (a_strAnsiFormatString.StartsWith("%") == false)
				throw new ArgumentException();
			if (a_strAnsiFormatString.Contains(".") == false)
				throw new ArgumentException();
			a_strAnsiFormatString = a_strAnsiFormatString.Replace("l", "");
			a_strAnsiFormatString = a_strAnsiFormatString.Replace("f", "");
			int iDot = a_strAnsiFormatString.IndexOf('.');
			int iDigits;
			int.TryParse(a_strAnsiFormatString.Substring(iDot + 1), out iDigits);
			string strNetFormat = "0";
			if (iDigits > 0)
				strNetFormat += "." + new string('0', iDigits);
			return strNetFormat;
		}

		/// <summary>
		/// bPercentFound marks an open spec that starts at iPercentIndex. Each type letter uses up
		/// one argument, left to right, so more specs than arguments throws
		/// IndexOutOfRangeException. An open spec that never reaches a type letter is not copied to
		/// the result.
		/// </summary>
		public static string formatString(string a_strFormat, params object[] a_args)
		{
			int i = 0;
			string strResult = "";
			bool bPercentFound = false;

			int iPercentIndex = 0, iArgIndex = 0;
			for (; i < a_strFormat.Length; i++)
			{
				char c = a_strFormat[i];
				if (bPercentFound)
				{
					// Flags, digits, '.', 'l' and 'h' are not in this list, so they keep the spec
					// open and "%-08.3lf" is passed on whole.
					switch (c)
					{
						case 'C':
						case 'E':
						case 'G':
						case 'S':
						case 'X':
						case 'c':
						case 'd':
						case 'e':
						case 'f':
						case 'g':
						case 'i':
						case 'n':
						case 'o':
						case 'p':
						case 's':
						case 'u':
						case 'x':
							// The spec becomes the custom format of item 0: "%5.2f" turns into
							// "{0:%5.2f}", and string.Format calls CAnsiCFormatter.Format with
							// "%5.2f" and the argument.
							strResult += string.Format(new CAnsiCFormatProvider(), "{0:" + a_strFormat.Substring(iPercentIndex, i - iPercentIndex + 1) + "}", a_args[iArgIndex]);
							iArgIndex++;
							bPercentFound = false;
							break;
						case '%':
							// Only a '%' directly after the opening one is a literal percent sign.
							// A later '%' inside an open spec is skipped and the spec stays open.
							if (i == iPercentIndex + 1)
							{
								strResult += "%";
								bPercentFound = false;
							}
							break;
						default:
							break;
					}
				}
				else
				{
					// A '%' seen here starts a new spec; "%%" is handled above as a literal
					// percent sign.
					if (c == '%')
					{
						iPercentIndex = i;
						bPercentFound = true;
					}
					else
					{
						strResult += c.ToString();
					}
				}
			}

			return strResult;
		}

		/// <summary>
		/// Reads the spec from the end. The last character is the type letter and length modifiers
		/// are cut off behind it. The part after the last '.' is the precision. Before it, digits
		/// form the width and every other character is a flag. Literal text before '%' is kept as
		/// strPrefix and put back in front at the end. A type letter with no case below, such as
		/// 'n' or 'p', yields only the prefix.
		/// </summary>
		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			string result = "";

			// handle prefixes after % character before formatting
			string strPrefix = "";
			if (format.StartsWith("%") == false)
			{
				// prefix
				int iIndex = format.IndexOf("%");
				if (iIndex < 0)
					throw new ArgumentException("Dieser Formatstring kann nicht verarbeitet werden: " + format);
				strPrefix = format.Substring(0, iIndex);
				format = format.Substring(iIndex);
			}

			// For a bare "%", arg.ToString() is returned and the prefix is dropped.
			if (format.Length < 2)
				return arg.ToString();

			// Each modifier suffix is removed at most once, in the order h, I32, I64, I, l, w. The
			// second 'l' of "%lld" is left over and lands in flags, where it changes nothing; only
			// '-', '+', ' ' and '#' are tested.
			char typeChar = format[format.Length - 1];
			format = format.Substring(0, format.Length - 1);

			// remove hex conversion
			if (format.EndsWith("h"))
			{
				format = format.Substring(0, format.Length - 1);
			}

			// remove extension I32/I64/I
			if (format.EndsWith("I32"))
			{
				format = format.Substring(0, format.Length - 3);
			}
			if (format.EndsWith("I64"))
			{
				format = format.Substring(0, format.Length - 3);
			}
			if (format.EndsWith("I"))
			{
				format = format.Substring(0, format.Length - 1);
			}

			// remove caracter flag l (char for long)
			if (format.EndsWith("l"))
			{
				format = format.Substring(0, format.Length - 1);
			}

			// remove caracter flag w (char for wchar_t), nur bei c und s in der form aber anwendbar
			if (format.EndsWith("w"))
			{
				format = format.Substring(0, format.Length - 1);
			}

			// catch numbers after dot
			int dotIndex = format.LastIndexOf(".");
			string decimalPlaces = "";
			if (dotIndex >= 0)
			{
				decimalPlaces = format.Substring(dotIndex + 1);
				if (decimalPlaces == "")
					decimalPlaces = "0";
				format = format.Substring(0, dotIndex);
			}

			// find length and extract flags
			string length = "";
			string flags = "";
			foreach (char c in format)
			{
				if (c != '%')
				{
					if (c >= '0' && c <= '9')
						length += c.ToString();
					else
						flags += c.ToString();
				}
			}
			switch (typeChar)
			{
				// An argument that is not an integer type prints "0". For 'u', signed values are
				// cast to the unsigned type of the same width, so Int32 -1 prints 4294967295 in
				// the default unchecked context. For 'd' and 'i', unsigned values are cast to
				// signed, so Byte 200 prints -56.
				case 'd':
				case 'i':
				case 'u':
					{
						result = "0";
						if (typeChar == 'u')
						{
							if (arg is SByte)
								result = ((Byte)((SByte)arg)).ToString("d" + decimalPlaces);
							if (arg is Int16)
								result = ((UInt16)((Int16)arg)).ToString("d" + decimalPlaces);
							if (arg is Int32)
								result = ((UInt32)((Int32)arg)).ToString("d" + decimalPlaces);
							if (arg is Int64)
								result = ((UInt64)((Int64)arg)).ToString("d" + decimalPlaces);
							if (arg is Byte)
								result = ((Byte)arg).ToString("d" + decimalPlaces);
							if (arg is UInt16)
								result = ((UInt16)arg).ToString("d" + decimalPlaces);
							if (arg is UInt32)
								result = ((UInt32)arg).ToString("d" + decimalPlaces);
							if (arg is UInt64)
								result = ((UInt64)arg).ToString("d" + decimalPlaces);
						}
						else
						{
							if (arg is SByte)
								result = ((SByte)arg).ToString("d" + decimalPlaces);
							if (arg is Int16)
								result = ((Int16)arg).ToString("d" + decimalPlaces);
							if (arg is Int32)
								result = ((Int32)arg).ToString("d" + decimalPlaces);
							if (arg is Int64)
								result = ((Int64)arg).ToString("d" + decimalPlaces);
							if (arg is Byte)
								result = ((SByte)((Byte)arg)).ToString("d" + decimalPlaces);
							if (arg is UInt16)
								result = ((Int16)((UInt16)arg)).ToString("d" + decimalPlaces);
							if (arg is UInt32)
								result = ((Int32)((UInt32)arg)).ToString("d" + decimalPlaces);
							if (arg is UInt64)
								result = ((Int64)((UInt64)arg)).ToString("d" + decimalPlaces);
						}

						// shift is the one leading sign character that zero fill must go after.
						// With '+', zero gets a space instead of a plus sign.
						bool isNegative = decimal.Parse(result) < 0;
						int shift = 0;
						if (isNegative == false)
						{
							if (flags.IndexOf(" ") >= 0)
							{
								// force space as +
								result = " " + result;
								shift = 1;
							}
							if (flags.IndexOf("+") >= 0)
							{
								shift = 1;
								if (decimal.Parse(result) == 0)
								{
									result = " " + result;
								}
								else
								{
									result = "+" + result;
								}
							}
						}
						else
						{
							shift = 1;
						}
						// Zero fill applies only when there is no precision. Otherwise spaces are
						// used and shift is reset, so the spaces go in front of the sign. Example
						// "%06d" with -42: "-42", shift 1, chars 3, giving "-00042". With '-' the
						// padding is added on the right.
						if (length != "")
						{
							char fillUp = ' ';
							if (length.StartsWith("0") && decimalPlaces == "")
								fillUp = '0';
							else
								shift = 0;
							// fill up to the left if needed
							int chars = int.Parse(length) - result.Length;
							if (chars > 0)
							{
								if (flags.IndexOf('-') >= 0)
								{
									// left aligned
									result += new string(' ', chars);
								}
								else
								{
									// right aligned
									result = result.Substring(0, shift) + new string(fillUp, chars) + result.Substring(shift);
								}
							}
						}
					}
					break;
				case 'o':
					throw new NotSupportedException("Octal Convertions are not supported.");
				// Double and Single are truncated to Int64 first, so 255.9 prints "ff"; other
				// non-integer types print "0". With '#' the prefix is "0x" or "0X", following the
				// case of the type letter.
				case 'X':
				case 'x':
					{
						string prefix = "";
						if (flags.IndexOf("#") >= 0)
							prefix = "0" + typeChar;
						result = "0";
						if (arg is Double)
							arg = (Int64)((Double)arg);
						if (arg is Single)
							arg = (Int64)((Single)arg);
						if (arg is SByte)
							result = ((SByte)arg).ToString(typeChar + decimalPlaces);
						if (arg is Byte)
							result = ((Byte)arg).ToString(typeChar + decimalPlaces);
						if (arg is Int16)
							result = ((Int16)arg).ToString(typeChar + decimalPlaces);
						if (arg is UInt16)
							result = ((UInt16)arg).ToString(typeChar + decimalPlaces);
						if (arg is Int32)
							result = ((Int32)arg).ToString(typeChar + decimalPlaces);
						if (arg is UInt32)
							result = ((UInt32)arg).ToString(typeChar + decimalPlaces);
						if (arg is Int64)
							result = ((Int64)arg).ToString(typeChar + decimalPlaces);
						if (arg is UInt64)
							result = ((UInt64)arg).ToString(typeChar + decimalPlaces);
						char fillUp = ' ';
						if (decimalPlaces == "" && length.StartsWith("0"))
							fillUp = '0';
						// The prefix counts toward the width, and zero fill goes after it. "%#06x"
						// with 255: "0xff", chars 2, giving "0x00ff". Space fill goes in front of
						// the prefix.
						result = prefix + result;
						if (length != "")
						{
							// fill up to the left if needed
							int chars = int.Parse(length) - result.Length;
							if (chars > 0)
							{
								if (flags.IndexOf('-') >= 0)
								{
									// left aligned
									result += new string(' ', chars);
								}
								else
								{
									if (fillUp == '0')
									{
										// prefix
										result = prefix + new string(fillUp, chars) + result.Substring(prefix.Length);
									}
									else
									{
										// prefix
										result = new string(fillUp, chars) + result;
									}
								}
							}
						}
					}
					break;
				// Any integer or floating argument is widened to double; other types format as 0.
				// Only 'f' gets a default precision of 6. The invariant culture makes the
				// separator '.'. With '#', a dot is forced in before any exponent.
				case 'E':
				case 'G':
				case 'e':
				case 'f':
				case 'g':
					{
						double val = 0;
						if (arg is Single)
							val = (Single)arg;
						if (arg is Double)
							val = (Double)arg;
						if (arg is Byte)
							val = (Byte)arg;
						if (arg is SByte)
							val = (SByte)arg;
						if (arg is Int16)
							val = (Int16)arg;
						if (arg is UInt16)
							val = (UInt16)arg;
						if (arg is Int32)
							val = (Int32)arg;
						if (arg is UInt32)
							val = (UInt32)arg;
						if (arg is Int64)
							val = (Int64)arg;
						if (arg is UInt64)
							val = (UInt64)arg;
						if (decimalPlaces == "" && typeChar == 'f')
							decimalPlaces = "6";
						result = val.ToString(typeChar + decimalPlaces, System.Globalization.NumberFormatInfo.InvariantInfo);
						if (flags.IndexOf("#") >= 0 && result.IndexOf(".") < 0)
						{
							// force decimal point
							int E = result.ToLowerInvariant().IndexOf("e");
							if (E < 0)
								result += ".";
							else
								result = result.Substring(0, E) + "." + result.Substring(E);
						}
						int shift = 0;
						if (val >= 0)
						{
							if (flags.IndexOf(" ") >= 0)
							{
								// force space as +
								result = " " + result;
								shift = 1;
							}
							if (flags.IndexOf("+") >= 0)
							{
								shift = 1;
								if (val == 0)
								{
									result = " " + result;
								}
								else
								{
									result = "+" + result;
								}
							}
						}
						else
						{
							shift = 1;
						}
						// Unlike integers, zero fill is allowed here with a precision. "%08.2f"
						// with -3.14159: "-3.14", shift 1, giving "-0003.14". "%+8.2f" with
						// 3.14159: "+3.14", then shift is reset, giving "   +3.14".
						if (length != "")
						{
							char fillUp = ' ';
							if (length.StartsWith("0"))
								fillUp = '0';
							else
								shift = 0;
							// fill up to the left if needed
							int chars = int.Parse(length) - result.Length;
							if (chars > 0)
							{
								if (flags.IndexOf('-') >= 0)
								{
									// left aligned
									result += new string(' ', chars);
								}
								else
								{
									// right aligned
									result = result.Substring(0, shift) + new string(fillUp, chars) + result.Substring(shift);
								}
							}
						}
					}
					break;
				// A null argument throws at arg.ToString(). Precision truncates only for 's' and
				// 'S', so "%.3s" on "abcdef" gives "abc". Padding is always spaces, so the '0'
				// flag has no effect.
				case 'C':
				case 'S':
				case 'c':
				case 's':
					{
						result = arg.ToString();
						if (typeChar == 's' || typeChar == 'S')
						{
							if (decimalPlaces != "")
							{
								int length2 = int.Parse(decimalPlaces);
								if (result.Length > length2)
								{
									result = result.Substring(0, length2);
								}
							}
						}

						if (length != "")
						{
							// fill up to the left if needed
							int chars = int.Parse(length) - result.Length;
							if (chars > 0)
							{
								if (flags.IndexOf("-") >= 0)
								{
									// left aligned
									result += new string(' ', chars);
								}
								else
								{
									// right aligned
									result = new string(' ', chars) + result;
								}
							}
						}
					}
					break;
				default:
					return strPrefix + result.ToString();
			}
			return strPrefix + result;
		}
	}

	/// <summary>
	/// Returns a new CAnsiCFormatter only when ICustomFormatter is requested; any other format type
	/// gets null.
	/// </summary>
	public class CAnsiCFormatProvider : IFormatProvider
	{
		public object GetFormat(Type formatType)
		{
			if (formatType == typeof(ICustomFormatter))
				return new CAnsiCFormatter();
			else
				return null;
		}
	}
}
