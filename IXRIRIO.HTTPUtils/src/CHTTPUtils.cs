using System;
using System.Globalization;

namespace IXRIRIO.HTTPUtils
{
	/// <summary>
	/// Names and values shared by the HTTP header builders and parsers.
	/// </summary>
	public static class CHTTPUtils
	{
		/// <summary>
		/// Value of the "Connection" header
		/// </summary>
		public enum Connection
		{
			close,
			keepAlive
		}

		/// <summary>
		/// The request methods used
		/// </summary>
		public static class HTTPCommands
		{
			public const string strGET = "GET";
			public const string strPOST = "POST";
		}

		internal static string version(bool a_bHTTP1_1)
		{
			return a_bHTTP1_1 ? "HTTP/1.1" : "HTTP/1.0";
		}

		internal static string connectionText(Connection a_connection)
		{
			return a_connection == Connection.close ? "close" : "keep-alive";
		}

		/// <summary>
		/// Reads the header lines after the first line: Content-Length and Connection.
		/// </summary>
		internal static void parseFields(string[] a_strHeader, out int a_nContentLength, out Connection? a_connection)
		{
			a_nContentLength = 0;
			a_connection = null;
			for (int i = 1; i < a_strHeader.Length; i++)
			{
				int nPos = a_strHeader[i].IndexOf(':');
				if (nPos <= 0)
					continue;
				string strName = a_strHeader[i].Substring(0, nPos).Trim().ToLowerInvariant();
				string strValue = a_strHeader[i].Substring(nPos + 1).Trim();
				if (strName == "content-length")
					a_nContentLength = int.Parse(strValue, CultureInfo.InvariantCulture);
				else if (strName == "connection")
					a_connection = strValue.Equals("close", StringComparison.OrdinalIgnoreCase) ? Connection.close : Connection.keepAlive;
			}
		}
	}
}
