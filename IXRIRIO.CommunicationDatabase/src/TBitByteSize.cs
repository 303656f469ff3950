using System.Diagnostics;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// A size of whole bytes and leftover bits, so that bit-coded parameters can share bytes;
    /// totalBytes rounds up to whole bytes. An int converts to and from it as a number of bits.
    /// </summary>
    [DebuggerDisplay("{m_nBits} Bits")]
    public struct TBitByteSize
    {
        private readonly int m_nBits;

        public TBitByteSize(int a_nBits)
        {
            m_nBits = a_nBits;
        }

        /// <summary>
        /// Whole bytes.
        /// </summary>
        public int bytes
        {
            get { return m_nBits / 8; }
        }

        /// <summary>
        /// Bits beyond the whole bytes (0..7).
        /// </summary>
        public int bits
        {
            get { return m_nBits % 8; }
        }

        public int totalBits
        {
            get { return m_nBits; }
        }

        public int totalBytes
        {
            get { return (m_nBits + 7) / 8; }
        }

        public static implicit operator TBitByteSize(int a_nBits)
        {
            return new TBitByteSize(a_nBits);
        }

        public static explicit operator int(TBitByteSize a_size)
        {
            return a_size.m_nBits;
        }

        public static TBitByteSize operator +(TBitByteSize a_size, int a_nBits)
        {
            return new TBitByteSize(a_size.m_nBits + a_nBits);
        }

        public override string ToString()
        {
            return (m_nBits % 8 == 0) ? totalBytes + " Bytes" : m_nBits + " Bits";
        }
    }
}
