/*
 * A list of links read from and written as comma-separated tokens. For example, "&120,&T40" parses
 * into two links, and ToString joins the non-empty tokens back with commas.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace IXRIRIO.TroDatabase
{
	public class CLinkCollection : List<CLink>
	{
		public CLinkCollection(CTroDatabase a_parent)
		{
			parent = a_parent;
		}

		public CTroDatabase		parent { get; private set; }

		public void parse(string a_strToken, CTroDatabase a_parent, bool a_bSpecialComboboxLink = false)
		{
			parent = a_parent;

			// Cleared first, so an empty string leaves an empty list.
			this.Clear();

			if (a_strToken.Length == 0)
				return;

			// Line breaks are removed so that tokens broken across lines still split cleanly on
			// commas.
			a_strToken = a_strToken.Replace("\r", "");
			a_strToken = a_strToken.Replace("\n", "");

			string[] parts = a_strToken.Split(',');
			foreach (string part in parts)
			{
				CLink theLink = new CLink(part, a_bSpecialComboboxLink, a_parent);
				// Any part that is not a link throws, while links already added stay in the list.
				if (theLink.target == CLink.TARGET.EMPTY)
					throw new Exception("Kein gültiger Verweis! Verweise sind z.B. &120 oder &T40. Problemstring: " + part);

				this.Add(theLink);
			}
		}

		public override string ToString()
		{
			StringBuilder keys = new StringBuilder();
			for (int i = 0; i < this.Count; i++)
			{
				string link = this[i].ToString();

				// EMPTY links render as "" and are skipped, so no empty entries or doubled commas
				// appear.
				if (link.Length > 0)
				{
					if (keys.Length > 0)
						keys.Append(',');
					keys.Append(link);
				}
			}
			return keys.ToString();
		}
	}
}
