using System;

namespace IXRIRIO.HTTPUtils
{
	/// <summary>
	/// Reads the header lines of a request as the server receives them: "METHOD URI HTTP/x.y" and fields.
	/// </summary>
	public class CHTTPServerHeaderParser
	{
		public string HTTPCommand { get; private set; }
		public string URI { get; private set; }
		public bool HTTP1_1 { get; private set; }
		public int contentLength { get; private set; }
		public CHTTPUtils.Connection? connection { get; private set; }

		public void parse(string[] a_strHeader)
		{
			string[] strRequest = a_strHeader.Length > 0 ? a_strHeader[0].Split(' ') : new string[0];
			if (strRequest.Length != 3)
				throw new FormatException("No HTTP request line.");
			HTTPCommand = strRequest[0];
			URI = strRequest[1];
			HTTP1_1 = strRequest[2] == "HTTP/1.1";
			int nContentLength;
			CHTTPUtils.Connection? con;
			CHTTPUtils.parseFields(a_strHeader, out nContentLength, out con);
			contentLength = nContentLength;
			connection = con;
		}
	}
}
