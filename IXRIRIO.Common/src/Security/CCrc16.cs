using IXRIRIO.Common.Tools;
using System.IO;

namespace IXRIRIO.Common.Security
{
    /// <summary>
    ///     <para>
    ///         Provides the IXRIRIO implementation of the CRC16 algorithm.
    ///     </para>
    /// </summary>
    public static class CCrc16
    {
        /// <summary>
        ///     The reversed CRC16 polynomial.
        /// </summary>
        private const ushort POLYNOMIAL = 0xA001;

        /// <summary>
        ///     The initialization value where the checksum counter starts.
        /// </summary>
        private const ushort START_VALUE = 0xFFFF;

        /// <summary>
        ///     Calculates the checksum over an array of bytes.
        /// </summary>
        /// <param name="a_nDataBytes">
        ///     An array of bytes on which the checksum calculation shall be done.
        /// </param>
        /// <returns>
        ///     The 16-Bit-Checksum of the array of bytes passed to the routine.
        /// </returns>
        public static ushort calculateCrc(byte[] a_nDataBytes)
        {
            // Held in a uint so the shared routine can update it in place. Only the low 16 bits
            // are ever set, because the start value, the input bytes and the polynomial all fit in
            // 16 bits and each step shifts right.
            uint nChecksum = CCrc16.START_VALUE;
            CCrc16.calculateCrc(ref nChecksum, a_nDataBytes);
            // No final XOR is applied, so an empty array returns the start value 0xFFFF.
            return (ushort)nChecksum;
        }

        /// <summary>
        ///     Due to the internals of the 16-Bit CRC algorithm, the checksum calculation
        ///     can be processed sequentially over determined value chunks.
        ///     
        ///     Calculates a checksum for an array of bytes and refreshes
        ///     the specified variable with the new value.
        /// </summary>
        /// <param name="a_nChecksum">
        ///     16-Bit checksum variable, refreshed every time a new block of data
        ///     is processed.
        /// </param>
        /// <param name="a_nDataBytes">
        ///     A sized array of bytes for which the checksum shall be calculated.
        /// </param>
        private static void calculateCrc(ref uint a_nChecksum, byte[] a_nDataBytes)
        {
            // This is a reflected, LSB-first CRC with polynomial 0xA001 and start value 0xFFFF,
            // the CRC-16/MODBUS parameters. Calling this on consecutive chunks gives the same
            // result as one call over their concatenation, because all state is kept in
            // a_nChecksum.
            foreach (byte b in a_nDataBytes)
            {
                // Each byte is mixed into the low 8 bits, and the eight shift steps below then
                // consume it bit by bit.
                a_nChecksum = a_nChecksum ^ b;
                for (int nPin = 0; nPin < 8; nPin++)
                {
                    if ((a_nChecksum & 1) == 1)
                    {
                        a_nChecksum = (a_nChecksum >> 1) ^ POLYNOMIAL;
                    }
                    else
                    {
                        a_nChecksum = (a_nChecksum >> 1);
                    }
                }
            }
        }

        /// <summary>
        ///     Calculates the checksum for an entire file.
        /// </summary>
        /// <param name="a_strPath">
        ///     The absolute file path of the file for which the checksum should be calculated.
        /// </param>
        public static ushort calculateFileCrc(string a_strPath)
        {
            // FileMode.Open throws if the file does not exist.
            using (FileStream fileStream = new FileStream(a_strPath, FileMode.Open, FileAccess.Read))
            {
                uint nChecksum = CCrc16.START_VALUE;

                // The checksum accumulates across chunks through the captured variable, in the
                // order the buffers are delivered.
                CBufferTool.performBufferedAction(fileStream.Read, 256, delegate (byte[] a_nBuffer)
                {
                    CCrc16.calculateCrc(ref nChecksum, a_nBuffer);
                });

                return (ushort)nChecksum;
            }
        }
    }
}
