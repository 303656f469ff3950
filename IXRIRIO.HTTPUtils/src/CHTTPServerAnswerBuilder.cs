using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXRIRIO.HTTPUtils
{
	/// <summary>
	/// Builds the header lines of an HTTP answer, without the empty line that ends them.
	/// </summary>
	public class CHTTPServerAnswerBuilder
	{
		public bool HTTP1_1 { get; set; } = true;
		public int code { get; set; } = 200;
		public string codeReason { get; set; }
		public string mineType { get; set; }
		public int contentLength { get; set; }
		public bool dontCache { get; set; }
		public DateTime lastModified { get; set; } = DateTime.Now;
		/// <summary>
		/// null: no "Connection" header
		/// </summary>
		public CHTTPUtils.Connection? connection { get; set; }

		public string[] generate()
		{
			List<string> header = new List<string>();
			header.Add(CHTTPUtils.version(HTTP1_1) + " " + code.ToString(CultureInfo.InvariantCulture) + " " + codeReason);
			header.Add("Date: " + DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture));
			header.Add("Last-Modified: " + lastModified.ToUniversalTime().ToString("r", CultureInfo.InvariantCulture));
			if (dontCache)
			{
				header.Add("Cache-Control: no-cache");
				header.Add("Pragma: no-cache");
			}
			if (mineType != null)
				header.Add("Content-Type: " + mineType);
			header.Add("Content-Length: " + contentLength.ToString(CultureInfo.InvariantCulture));
			if (connection.HasValue)
				header.Add("Connection: " + CHTTPUtils.connectionText(connection.Value));
			return header.ToArray();
		}
	}
}
