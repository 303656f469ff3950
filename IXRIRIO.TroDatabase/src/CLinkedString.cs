using System;

namespace IXRIRIO.TroDatabase
{
	/// <summary>
	/// Holds either a link or a translated string; isLink tells which field is in use and the other
	/// is ignored.
	/// </summary>
	public class CLinkedString : CTroDBObject
	{
		CLink		m_link;
		lstring		m_str;

		public override CTroDatabase database
		{
			get { return parent; }
		}

		// --------------------------------------------------

		public CLinkedString(CTroDatabase a_parent, lstring.Source a_source)
		{
			parent		= a_parent;
			m_str		= new lstring(a_parent._LANGUAGE, a_source);
		}

		public CLinkedString(string a_strToken, CLanguageTable a_LanguageTable, lstring.Source a_source, bool a_bInVersionTable=false)
		{
			parent = a_LanguageTable.parent;

			parse(a_strToken, a_LanguageTable, a_bInVersionTable, a_source);
		}

		public CLinkedString(CLinkedString a_linkedString)
		{
			isLink		= a_linkedString.isLink;

			if (isLink)
				m_link	= new CLink(a_linkedString.m_link);
			else
				m_str	= new lstring(a_linkedString.m_str);

			parent		= a_linkedString.parent;
		}

		// --------------------------------------------------

		public CTroDatabase				parent		{ get; }

		public bool						isLink		{ get; private set; }

		public CLink					link
		{
			get { return m_link; }
			// Setting one side switches isLink, so the value last set decides what is saved.
			set { m_link = value; isLink = true; }
		}

		public lstring					lstring
		{
			get { return m_str; }
			set { m_str = value; isLink = false; }
		}

		// --------------------------------------------------

		/**
		 * parse - will take a string token, which can be a link or a language string.
		 */
		private void parse(string a_strToken, CLanguageTable a_LanguageTable, bool a_bInVersionTable, lstring.Source a_source)
		{
			// The token is tried as a link first; only if it is not one is it looked up as
			// translated text.
			m_link = new CLink(a_strToken, parent, a_bInVersionTable);

			isLink = (m_link.target != CLink.TARGET.EMPTY);

			if (!isLink)
				m_str = a_LanguageTable.getLString(a_strToken, a_source);
		}

		/**
		 * ToString - returns the link token or our text.
		 */
		public override string ToString()
		{
			if (isLink)
				return m_link.ToString();

			return m_str.ToString();
		}

		/**
		 * saveTolken - returns the link token or the language token of our text.
		 */
		public string saveTolken(CLanguageTable a_LanguageTable)
		{
			if (isLink)
				return m_link.ToString();

			return a_LanguageTable.saveTolken(m_str);
		}

		/**
		 * equals - return true if a_strLinkedString is exactly equal to this
		 */
		public bool equals(CLinkedString a_strLinkedString)
		{
			if (a_strLinkedString.isLink != isLink)
				return false;

			// Links compare by token text, strings by lstring equality; a link never equals a
			// string.
			if (a_strLinkedString.isLink)
				return a_strLinkedString.link.ToString() == this.link.ToString();

			return a_strLinkedString.lstring.Equals(this.lstring);
		}

		/**
		 * getComment - returns the comment of the link or of the text
		 */
		public string getComment()
		{
			if (isLink)
				return link.getComment(parent._VERSION);

			return lstring.getComment();
		}

		internal string toStringWithIDs()
		{
			if (isLink)
				return m_link.ToString();

			return m_str.toStringWithIDs();
		}
	}
}
