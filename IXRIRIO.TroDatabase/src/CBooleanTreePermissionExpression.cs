using System.Collections.Generic;
using System.Text;

namespace IXRIRIO.TroDatabase
{
	/// <summary>
	/// A permission of a tree node written as a boolean expression over links and the user level,
	/// e.g. "&amp;0x12>0 &amp;&amp; &amp;UserLevel>=2". The parts are the expression's text pieces,
	/// its links (CLink) and the user level (CUserLevelLink), in order.
	/// </summary>
	public class CBooleanTreePermissionExpression : CTroDBObject
	{
		private List<object> m_parts = new List<object>();

		public CBooleanTreePermissionExpression(string a_strToken, CTroDatabase a_parent)
		{
			parent = a_parent;
			parse(a_strToken);
		}

		public CBooleanTreePermissionExpression(CBooleanTreePermissionExpression a_ExpressionToCopy)
		{
			parent = a_ExpressionToCopy.parent;
			parse(a_ExpressionToCopy.ToString());
		}

		public CTroDatabase parent { get; private set; }

		public override CTroDatabase database
		{
			get { return parent; }
		}

		public object[] getParts()
		{
			return m_parts.ToArray();
		}

		private static bool isLinkChar(char a_c)
		{
			return char.IsLetterOrDigit(a_c) || (a_c == '.') || (a_c == '[') || (a_c == ']') || (a_c == '_');
		}

		/// <summary>
		/// "&amp;&amp;" is the operator; "&amp;UserLevel" the user level; any other "&amp;" starts a
		/// link that runs to the first character that no link holds.
		/// </summary>
		private void parse(string a_strToken)
		{
			m_parts.Clear();
			StringBuilder text = new StringBuilder();
			int i = 0;
			while (i < a_strToken.Length)
			{
				if ((a_strToken[i] == '&') && (i + 1 < a_strToken.Length) && (a_strToken[i + 1] == '&'))
				{
					text.Append("&&");
					i += 2;
					continue;
				}
				if (a_strToken[i] != '&')
				{
					text.Append(a_strToken[i]);
					i++;
					continue;
				}
				if (text.Length > 0)
				{
					m_parts.Add(text.ToString());
					text.Length = 0;
				}
				int nEnd = i + 1;
				while ((nEnd < a_strToken.Length) && isLinkChar(a_strToken[nEnd]))
				{
					nEnd++;
				}
				string strLink = a_strToken.Substring(i, nEnd - i);
				if (strLink == "&UserLevel")
				{
					m_parts.Add(new CUserLevelLink(this));
				}
				else
				{
					m_parts.Add(new CLink(strLink, parent));
				}
				i = nEnd;
			}
			if (text.Length > 0)
			{
				m_parts.Add(text.ToString());
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (object part in m_parts)
			{
				sb.Append(part.ToString());
			}
			return sb.ToString();
		}
	}
}
