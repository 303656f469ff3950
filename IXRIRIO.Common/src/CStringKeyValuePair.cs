using System;
using System.Diagnostics;

namespace IXRIRIO.Common
{
	/// <summary>
	/// Represents a key/value pair encoded in a string.<br/>
	/// The key and the value may not contain the string which gets returned from <see cref="CStringKeyValuePair.SEPARATOR_TOKEN"/>!
	/// Example: The key/value pair: testKey=testValue<br/>
	/// </summary>
	[DebuggerDisplay("{key} = {value}")]
	public class CStringKeyValuePair
	{
		public const string SEPARATOR_TOKEN = @"=";

		/// <summary>
		/// An identification string to identify the representing <see cref="CStringKeyValuePair"/>.
		/// </summary>
		public string key
		{ get; private set; }
		/// <summary>
		/// The corresponding value for the <see cref="CStringKeyValuePair.key"/>. May also be <see cref="Nullable"/>.
		/// </summary>
		public string value
		{ get; set; }

		public CStringKeyValuePair(string a_key, string a_value)
		{
			if (a_key == null)
			{
				throw new ArgumentNullException(@"The key may not be null!");
			}

			key = a_key;
			value = a_value;
		}

		/// <summary>
		/// Splits at the first "=", so the value may contain more "=" characters, e.g. "a=b=c"
		/// gives key "a" and value "b=c". Key and value are trimmed, and an empty value is allowed.
		/// </summary>
		public static CStringKeyValuePair parse(string a_parseString)
		{
			if (String.IsNullOrEmpty(a_parseString) == true)
			{
				throw new ArgumentNullException(@"The parse string may not be null or empty!");
			}

			int nIndexOfSeparator = a_parseString.IndexOf(SEPARATOR_TOKEN);
			// IndexOf never returns more than the length, so only the missing separator triggers
			// here.
			if (nIndexOfSeparator < 0 || nIndexOfSeparator > a_parseString.Length)
			{
				throw new ArgumentException("Invalid key/value string '" + a_parseString + "'!");
			}

			string strKey = a_parseString.Substring(0, nIndexOfSeparator).Trim();
			// A string starting with "=", or whitespace before it, has no key.
			if (String.IsNullOrEmpty(strKey) == true)
			{
				throw new ArgumentException("The key may not be null or empty!");
			}
			string strValue = a_parseString.Substring(nIndexOfSeparator + 1, a_parseString.Length - (nIndexOfSeparator + 1)).Trim();
			return new CStringKeyValuePair(strKey, strValue);
		}

		/// <summary>
		/// Returns a string representation of this <see cref="CStringKeyValuePair"/>.
		/// </summary>
		/// <returns>Returns a string representation of this key/value pair.</returns>
		public override string ToString()
		{
			return key + SEPARATOR_TOKEN + value;
		}
	}
}
