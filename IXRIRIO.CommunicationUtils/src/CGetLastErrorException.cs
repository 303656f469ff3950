using System;

namespace IXRIRIO.CommunicationUtils
{
	/// <summary>
	/// Base of the communication errors: the connection or module that raised it, and a text
	/// that callers show in their language.
	/// </summary>
	public class CGetLastErrorException : Exception
	{
		private object m_source;

		public CGetLastErrorException(object a_source, string a_strMessage)
			: base(a_strMessage)
		{
			m_source = a_source;
		}

		/// <summary>
		/// The object that raised the error
		/// </summary>
		public object source
		{
			get { return m_source; }
		}

		/// <summary>
		/// The error text; the texts exist in English only, so every language gets that.
		/// </summary>
		public virtual string ToString(string a_strLanguage)
		{
			return Message;
		}
	}
}
