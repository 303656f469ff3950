/*
 * Defines the shape of a frame formatter. Subclasses decode a frame with read, encode one with
 * write and create nodes with createNode, while the base holds the acknowledgements, stream type
 * and node collection they share.
 */
namespace IXRIRIO.allSbcModules
{
    public abstract class CFormatter
    {
        /// <summary>
        /// Starts as an empty array rather than null, so readers can loop over ack without a null
        /// check.
        /// </summary>
        private CAck[] m_Ack = new CAck[0];
        private CDataNodeCollection m_Objects = new CDataNodeCollection();
        private string m_strStreamType;

        public abstract void read(byte[] a_Frame);
        public abstract byte[] write();
        public abstract CDataNode createNode();

        public CAck[] ack
        {
            get
            {
                return m_Ack;
            }
            set
            {
                m_Ack = value;
            }
        }

        public string streamType
        {
            get
            {
                return m_strStreamType;
            }
            set
            {
                m_strStreamType = value;
            }
        }

        public CDataNodeCollection data
        {
            get
            {
                return m_Objects;
            }
            set
            {
                m_Objects = value;
            }
        }
    }
}
