using System;
using IXRIRIO.StandardTrovisCommonSIF.EventLogging;

namespace IXRIRIO.CommunicationUtilities
{
    /// <summary>
    /// Splits the hex text a device answers with into values of one event logging data type.
    /// </summary>
    public static class CEventLoggingDataExtractor
    {
        /// <summary>The size of a value in bytes.</summary>
        public static int getSize(CEventLoggingField.DataType a_type)
        {
            switch (a_type)
            {
                case CEventLoggingField.DataType.BYTE:
                    return 1;
                case CEventLoggingField.DataType.WORD:
                case CEventLoggingField.DataType.INT16:
                    return 2;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// The values of a_strHex, e.g. "01000200" as Intel WORDs gives 1 and 2, as Motorola WORDs
        /// 256 and 512.
        /// </summary>
        public static int[] extract(string a_strHex, CEventLoggingField.DataType a_type, bool a_bMotorola)
        {
            int nSize = getSize(a_type);
            if (a_strHex.Length % (nSize * 2) != 0)
                throw new FormatException("Length of \"" + a_strHex + "\" is no multiple of " + nSize + " bytes.");
            int[] values = new int[a_strHex.Length / (nSize * 2)];
            for (int i = 0; i < values.Length; i++)
            {
                byte[] bytes = new byte[4];
                for (int b = 0; b < nSize; b++)
                    bytes[b] = Convert.ToByte(a_strHex.Substring((i * nSize + b) * 2, 2), 16);
                if (a_bMotorola)
                    Array.Reverse(bytes, 0, nSize);
                switch (a_type)
                {
                    case CEventLoggingField.DataType.INT16:
                        values[i] = BitConverter.ToInt16(bytes, 0);
                        break;
                    default:
                        // BYTE, WORD, DWORD and INT32 read as unsigned or as int32 from the little-endian bytes
                        values[i] = BitConverter.ToInt32(bytes, 0);
                        break;
                }
            }
            return values;
        }
    }
}
