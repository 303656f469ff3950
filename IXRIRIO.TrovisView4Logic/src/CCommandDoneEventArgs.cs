/*
 * Immutable result of a finished command. It holds an error text, a refresh flag, the
 * communication result type, any exception and a caller-supplied tag. All of them are set only in
 * the constructor and exposed read-only.
 */
using System;

namespace IXRIRIO.TrovisView4Logic
{
    public class CCommandDoneEventArgs
    {
        public CCommandDoneEventArgs(string a_strError, bool a_bIsRefreshRequired, CommunicationResultType a_resultType, Exception a_exception, object a_tag)
        {
            m_strError = a_strError;
            m_bIsRefreshRequired = a_bIsRefreshRequired;
            resultType = a_resultType;
            exception = a_exception;
            tag = a_tag;
        }


        public CommunicationResultType resultType { get; private set; }

        public string error
        {
            get
            {
                return m_strError;
            }
        }

        public bool isRefreshRequired => m_bIsRefreshRequired;

        public Exception exception { get; private set; }

        public override string ToString()
        {
            // Prints the result type, the refresh flag and the quoted error text. The exception
            // and the tag are left out.
            return ("resultType=" + resultType.ToString()) + ", isRefreshRequired=" + isRefreshRequired.ToString() + ", error='" + m_strError + "'";
        }

        public object tag { get; private set; }

        private string m_strError;
        private bool m_bIsRefreshRequired;
    }
}
