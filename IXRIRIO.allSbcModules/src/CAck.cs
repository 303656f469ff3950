/*
 * Holds an immutable pair of a stream index and a count of received packages being acknowledged
 * for that stream, as built by CAckManager.sendAck.
 */
namespace IXRIRIO.allSbcModules
{
    public class CAck
    {
        private int m_nStream;
        private int m_nUnsendCount;

        public CAck( int a_nStream, int a_nUnsendCount)
        {
            m_nStream = a_nStream;
            m_nUnsendCount = a_nUnsendCount;
        }

        public int stream
        {
            get
            {
                return m_nStream;
            }
        }

        public int unsendCount
        {
            get
            {
                return m_nUnsendCount;
            }
        }
    }
}
