using System;
using System.Globalization;

namespace IXRIRIO.HTTPUtils
{
	/// <summary>
	/// Reads the header lines of an answer as the client receives them: "HTTP/x.y code reason" and fields.
	/// </summary>
	public class CHTTPClientResponseParser
	{
		public int code { get; private set; }
		public bool HTTP1_1 { get; private set; }
		public int contentLength { get; private set; }
		public CHTTPUtils.Connection? connection { get; private set; }

		public void parse(string[] a_strHeader)
		{
			string[] strStatus = a_strHeader.Length > 0 ? a_strHeader[0].Split(new char[] { ' ' }, 3) : new string[0];
			if (strStatus.Length < 2 || !strStatus[0].StartsWith("HTTP/"))
				throw new FormatException("No HTTP status line.");
			HTTP1_1 = strStatus[0] == "HTTP/1.1";
			code = int.Parse(strStatus[1], CultureInfo.InvariantCulture);
			int nContentLength;
			CHTTPUtils.Connection? con;
			CHTTPUtils.parseFields(a_strHeader, out nContentLength, out con);
			contentLength = nContentLength;
			connection = con;
		}
	}
}
