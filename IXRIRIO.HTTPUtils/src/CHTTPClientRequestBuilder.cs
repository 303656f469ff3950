using System.Collections.Generic;
using System.Globalization;

namespace IXRIRIO.HTTPUtils
{
	/// <summary>
	/// Builds the header lines of an HTTP request, without the empty line that ends them.
	/// </summary>
	public class CHTTPClientRequestBuilder
	{
		public bool HTTP1_1 { get; set; } = true;
		public string HTTPCommand { get; set; } = CHTTPUtils.HTTPCommands.strGET;
		public string URI { get; set; }
		public string host { get; set; }
		public string[] acceptedMimeTypes { get; set; }
		public string mimeType { get; set; }
		public int contentLength { get; set; }
		/// <summary>
		/// null: no "Connection" header
		/// </summary>
		public CHTTPUtils.Connection? connection { get; set; }

		public string[] generate()
		{
			List<string> header = new List<string>();
			header.Add(HTTPCommand + " " + URI + " " + CHTTPUtils.version(HTTP1_1));
			if (host != null)
				header.Add("Host: " + host);
			if (acceptedMimeTypes != null && acceptedMimeTypes.Length > 0)
				header.Add("Accept: " + string.Join(", ", acceptedMimeTypes));
			if (mimeType != null)
				header.Add("Content-Type: " + mimeType);
			header.Add("Content-Length: " + contentLength.ToString(CultureInfo.InvariantCulture));
			if (connection.HasValue)
				header.Add("Connection: " + CHTTPUtils.connectionText(connection.Value));
			return header.ToArray();
		}
	}
}
