using System;

namespace IXRIRIO.BaseInterfaces.Helper
{
    /// <summary>
    /// Reads and writes fields at bit positions of a byte array. Bit position 0 is the most
    /// significant bit of byte 0, so a field of whole bytes on a byte boundary is a plain copy.
    /// </summary>
    public static class CBitConverter
    {
        /// <summary>
        /// Returns a_nBitCount (at most 64) bits from a_nBitPos, the first bit as the highest.
        /// </summary>
        public static ulong readBits(byte[] a_data, int a_nBitPos, int a_nBitCount)
        {
            if (a_nBitCount > 64)
                throw new ArgumentOutOfRangeException("a_nBitCount");
            if (a_nBitPos < 0 || a_nBitPos + a_nBitCount > a_data.Length * 8)
                throw new ArgumentException("Zu wenig Daten: Bit " + a_nBitPos + " + " + a_nBitCount + " > " + a_data.Length * 8);
            ulong nValue = 0;
            for (int i = 0; i < a_nBitCount; i++)
            {
                int nBit = a_nBitPos + i;
                nValue = (nValue << 1) | (ulong)((a_data[nBit / 8] >> (7 - nBit % 8)) & 1);
            }
            return nValue;
        }

        /// <summary>
        /// Writes the lowest a_nBitCount bits of a_nValue at a_nBitPos; other bits stay as they are.
        /// </summary>
        public static void writeBits(byte[] a_data, int a_nBitPos, int a_nBitCount, ulong a_nValue)
        {
            if (a_nBitCount > 64)
                throw new ArgumentOutOfRangeException("a_nBitCount");
            if (a_nBitPos < 0 || a_nBitPos + a_nBitCount > a_data.Length * 8)
                throw new ArgumentException("Zu wenig Platz: Bit " + a_nBitPos + " + " + a_nBitCount + " > " + a_data.Length * 8);
            for (int i = a_nBitCount - 1; i >= 0; i--)
            {
                int nBit = a_nBitPos + i;
                byte nMask = (byte)(1 << (7 - nBit % 8));
                if ((a_nValue & 1) != 0)
                    a_data[nBit / 8] |= nMask;
                else
                    a_data[nBit / 8] &= (byte)~nMask;
                a_nValue >>= 1;
            }
        }

        /// <summary>
        /// a_nByteCount bytes from a_nBitPos (which need not be a byte boundary).
        /// </summary>
        public static byte[] readBytes(byte[] a_data, int a_nBitPos, int a_nByteCount)
        {
            byte[] result = new byte[a_nByteCount];
            for (int i = 0; i < a_nByteCount; i++)
                result[i] = (byte)readBits(a_data, a_nBitPos + 8 * i, 8);
            return result;
        }

        public static void writeBytes(byte[] a_data, int a_nBitPos, byte[] a_bytes)
        {
            for (int i = 0; i < a_bytes.Length; i++)
                writeBits(a_data, a_nBitPos + 8 * i, 8, a_bytes[i]);
        }
    }
}
