/*
 * Describes one report value by its start parameter ID and numeric type, and turns hex text into
 * that value. The type's size in bytes sets how many hex digits each value takes. extractData
 * returns any of the six types as text. extractInteger and extractByteArrayToListOfInteger return
 * integers and handle only the byte, word and signed 16/32-bit types. When swapping is requested,
 * the byte order of the hex text is reversed before parsing.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    public class CDataDescriptor
    {
        public enum ReportDataType
        {
            BYTE,
            WORD,
            INT16,
            DWORD,
            INT32,
            FLOAT32
        }

        public ReportDataType dataType { get; }
        /// <summary>
        /// Byte width per type; the hex text needs twice as many digits, which is how
        /// extractByteArrayToListOfInteger steps through a string.
        /// </summary>
        public int size
        {
            get
            {
                switch (dataType)
                {
                    case ReportDataType.BYTE: return 1;
                    case ReportDataType.WORD: return 2;
                    case ReportDataType.INT16: return 2;
                    case ReportDataType.DWORD: return 4;
                    case ReportDataType.INT32: return 4;
                    case ReportDataType.FLOAT32: return 4;
                }
                throw new NotImplementedException();
            }
        }

        public int parameterStartID { get; }

        public bool enabled { get; set; }

        public CDataDescriptor(int a_nParameterID, ReportDataType a_dataType)
        {
            parameterStartID = a_nParameterID;
            dataType = a_dataType;
            enabled = true;
        }

        /// <summary>
        /// A single byte has no order to reverse, so a_bSwap is not used here.
        /// </summary>
        public static byte extractDataToBYTE(string a_strData, bool a_bSwap) => Convert.ToByte(a_strData, 16);
        /// <summary>
        /// With swap the two byte pairs trade places: "3412" becomes "1234", which parses to 4660.
        /// Without swap the text is parsed as written, and swapping needs at least four characters.
        /// </summary>
        private static short extractDataToINT16(string a_strData, bool a_bSwap) => (!a_bSwap ? Convert.ToInt16(a_strData, 16) : Convert.ToInt16(a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16));
        private static ushort extractDataToWORD(string a_strData, bool a_bSwap) => (!a_bSwap ? Convert.ToUInt16(a_strData, 16) : Convert.ToUInt16(a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16));
        /// <summary>
        /// Swapping reverses all four byte pairs, so "78563412" is parsed as "12345678".
        /// </summary>
        private static int extractDataToINT32(string a_strData, bool a_bSwap) => (!a_bSwap ? Convert.ToInt32(a_strData, 16) : Convert.ToInt32(a_strData.Substring(6, 2) + a_strData.Substring(4, 2) + a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16));
        private static uint extractDataToDWORD(string a_strData, bool a_bSwap) => !a_bSwap ? Convert.ToUInt32(a_strData, 16) : Convert.ToUInt32(a_strData.Substring(6, 2) + a_strData.Substring(4, 2) + a_strData.Substring(2, 2) + a_strData.Substring(0, 2), 16);
        /// <summary>
        /// The float variant reads its hex text like DWORD and takes the result as the bits of the
        /// float.
        /// </summary>
        private static float extractDataToFLOAT32(string a_strData, bool a_bSwap) => BitConverter.ToSingle(BitConverter.GetBytes(extractDataToDWORD(a_strData, a_bSwap)), 0);


        /// <summary>
        /// Swap is on unless the caller turns it off. The float is formatted with "r" so the text
        /// parses back to the same value, and an unlisted type yields an empty string.
        /// </summary>
        public string extractData(string a_strData, bool a_bSwap = true)
        {
            switch (dataType)
            {
                case ReportDataType.BYTE: return extractDataToBYTE(a_strData, a_bSwap).ToString();
                case ReportDataType.WORD: return extractDataToWORD(a_strData, a_bSwap).ToString();
                case ReportDataType.INT16: return extractDataToINT16(a_strData, a_bSwap).ToString();
                case ReportDataType.INT32: return extractDataToINT32(a_strData, a_bSwap).ToString();
                case ReportDataType.DWORD: return extractDataToDWORD(a_strData, a_bSwap).ToString();
                case ReportDataType.FLOAT32: return extractDataToFLOAT32(a_strData, a_bSwap).ToString("r");
            }
            return "";
        }

        public List<int> extractByteArrayToListOfInteger(string a_strData, bool a_bSwap)
        {
            List<int> result = new List<int>();
            // Two hex digits per byte, so a WORD consumes four characters per value. The text
            // length must be a multiple of this, or Substring throws on the last chunk; empty text
            // gives an empty list.
            int nSize = size * 2;
            int idx = 0;
            while (idx < a_strData.Length)
            {
                string data = a_strData.Substring(idx, nSize);
                idx += nSize;
                result.Add(extractInteger(data, a_bSwap));
            }
            return result;
        }

        /// <summary>
        /// DWORD and FLOAT32 are not handled here and fall through to an InvalidOperationException.
        /// </summary>
        public int extractInteger(string a_strData, bool a_bSwap)
        {
            switch (dataType)
            {
                case ReportDataType.BYTE: return extractDataToBYTE(a_strData, a_bSwap);
                case ReportDataType.WORD: return extractDataToWORD(a_strData, a_bSwap);
                case ReportDataType.INT16: return extractDataToINT16(a_strData, a_bSwap);
                case ReportDataType.INT32: return extractDataToINT32(a_strData, a_bSwap);
            }
            throw new InvalidOperationException();
        }
    }
}
