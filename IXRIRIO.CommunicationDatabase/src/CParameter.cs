using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using IXRIRIO.BaseInterfaces.Helper;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// One value on the line: its data type (parsed from a type text such as "MOTOROLA WORD",
    /// "BYTE", "BIT:3", "ASCII STRING:32 FZ", "PACKED ASCII STRING:24 FS" or "BYTEARRAY:3"), its
    /// size in bits, and its current value. parameterValue is the value as the program sees it,
    /// parameterCommunicationValue the one on the line; they differ by the conversion factor
    /// (value = communication value * conversion). Numbers are written in the invariant culture,
    /// byte arrays as hex digits.
    /// </summary>
    [DebuggerDisplay("{m_strID} {typeToString()} = {m_strValue}")]
    public class CParameter<TReadCommand, TWriteCommand> : ICloneable
        where TReadCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
        where TWriteCommand : IReadWriteCommand<TReadCommand, TWriteCommand>, new()
    {
        /// <summary>
        /// Type names as the command table compares them.
        /// </summary>
        public static class EType
        {
            public const TParameterType VOID = TParameterType.Void;
        }

        private static readonly Encoding s_asciiEncoding = Encoding.GetEncoding(28591);

        private string m_strID;
        private string m_strValue;
        private string m_strCommunicationValue;
        private double m_dConversion = 1.0;

        public CParameter()
        {
        }

        /// <summary>
        /// a_strType: [INTEL|MOTOROLA] [ASCII|UTF8|PACKED ASCII] keyword[:size] [NZ|AZ|FZ|FS].
        /// </summary>
        public CParameter(string a_strID, string a_strType)
        {
            m_strID = a_strID;
            parseType(a_strType);
        }

        public string id
        {
            get { return m_strID; }
            set { m_strID = value; }
        }

        public string nameD { get; set; }

        public TParameterType type { get; set; }

        public TByteOrder byteOrder { get; set; }

        public TStringType stringType { get; set; }

        /// <summary>
        /// For a parameter that is not of fixed size, the size of its current value (see
        /// updateParameterSize).
        /// </summary>
        public TBitByteSize size { get; set; }

        public bool isFixedSize { get; set; }

        /// <summary>
        /// Whether the size of an answer is known before it is read.
        /// </summary>
        public bool isReadFixedSize
        {
            get { return isFixedSize; }
        }

        public double conversion
        {
            get { return m_dConversion; }
            set { m_dConversion = value; }
        }

        /// <summary>
        /// A field of a struct that no PARAM_TYPE row stands for (a type text in the struct table).
        /// </summary>
        public bool isDummyValue { get; set; }

        /// <summary>
        /// A dummy field with a fixed value ("type=value" in the struct table); reading keeps it.
        /// </summary>
        public bool isConstParameter { get; set; }

        /// <summary>
        /// Made by the program rather than loaded; such parameters are not saved.
        /// </summary>
        public bool isGenerated { get; set; }

        /// <summary>
        /// The structs that transfer this parameter.
        /// </summary>
        public List<CStruct<TReadCommand, TWriteCommand>> structs { get; set; }

        public string parameterValue
        {
            get { return m_strValue; }
            set
            {
                m_strValue = value;
                m_strCommunicationValue = toCommunicationValue(value);
            }
        }

        public string parameterCommunicationValue
        {
            get { return m_strCommunicationValue; }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        #region Type text

        private void parseType(string a_strType)
        {
            List<string> words = new List<string>(a_strType.Trim().ToUpperInvariant().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            if (words.Count == 0)
                throw new ArgumentException("Leerer Datentyp");
            string strOriginal = a_strType;

            byteOrder = TByteOrder.Intel;
            if (words[0] == "INTEL" || words[0] == "MOTOROLA")
            {
                byteOrder = (words[0] == "INTEL") ? TByteOrder.Intel : TByteOrder.Motorola;
                words.RemoveAt(0);
            }
            string strEncoding = "ASCII";
            if (words.Count > 1 && words[0] == "PACKED" && words[1] == "ASCII")
            {
                strEncoding = "PACKED";
                words.RemoveRange(0, 2);
            }
            else if (words.Count > 1 && (words[0] == "ASCII" || words[0] == "UTF8"))
            {
                strEncoding = words[0];
                words.RemoveAt(0);
            }
            stringType = TStringType.None;
            if (words.Count > 1)
            {
                switch (words[words.Count - 1])
                {
                    case "NZ": stringType = TStringType.NoZero; break;
                    case "AZ": stringType = TStringType.AppendZero; break;
                    case "FZ": stringType = TStringType.FillWithZero; break;
                    case "FS": stringType = TStringType.FillWithSpaces; break;
                    default: throw new ArgumentException("Unbekannter Datentyp: " + strOriginal);
                }
                words.RemoveAt(words.Count - 1);
            }
            if (words.Count != 1)
                throw new ArgumentException("Unbekannter Datentyp: " + strOriginal);

            string strKeyword = words[0];
            int nCount = -1;
            int nColon = strKeyword.IndexOf(':');
            if (nColon >= 0)
            {
                nCount = int.Parse(strKeyword.Substring(nColon + 1), CultureInfo.InvariantCulture);
                strKeyword = strKeyword.Substring(0, nColon);
            }

            isFixedSize = true;
            switch (strKeyword)
            {
                case "VOID": setType(TParameterType.Void, 0); break;
                case "BIT": setType(TParameterType.BitCoded, nCount < 0 ? 1 : nCount); break;
                case "BYTE": setType(TParameterType.Byte, 8); break;
                case "SBYTE": setType(TParameterType.SByte, 8); break;
                case "INT16": setType(TParameterType.Int16, 16); break;
                case "WORD":
                case "UINT16": setType(TParameterType.UInt16, 16); break;
                case "INT4":
                case "INT32": setType(TParameterType.Int32, 32); break;
                case "DWORD":
                case "UINT32": setType(TParameterType.UInt32, 32); break;
                case "FLOAT32": setType(TParameterType.Float32, 32); break;
                case "FLOAT64": setType(TParameterType.Float64, 64); break;
                case "STRING":
                    if (strEncoding == "PACKED")
                        type = TParameterType.PackedAsciiString;
                    else if (strEncoding == "UTF8")
                        type = TParameterType.UTF8String;
                    else
                        type = TParameterType.ASCIIString;
                    setByteCount(nCount);
                    break;
                case "BYTEARRAY":
                    type = TParameterType.ByteArray;
                    setByteCount(nCount);
                    break;
                default:
                    throw new ArgumentException("Unbekannter Datentyp: " + strOriginal);
            }
        }

        private void setType(TParameterType a_type, int a_nBits)
        {
            type = a_type;
            size = a_nBits;
        }

        private void setByteCount(int a_nCount)
        {
            isFixedSize = a_nCount >= 0;
            size = isFixedSize ? a_nCount * 8 : 0;
        }

        private bool isString
        {
            get { return type == TParameterType.ASCIIString || type == TParameterType.UTF8String || type == TParameterType.PackedAsciiString; }
        }

        /// <summary>
        /// The type text that the constructor reads back to the same type.
        /// </summary>
        public string typeToString()
        {
            string strOrder = (byteOrder == TByteOrder.Intel) ? "INTEL " : "MOTOROLA ";
            string strCount = isFixedSize ? ":" + size.totalBytes : "";
            string strSuffix = "";
            switch (stringType)
            {
                case TStringType.NoZero: strSuffix = " NZ"; break;
                case TStringType.AppendZero: strSuffix = " AZ"; break;
                case TStringType.FillWithZero: strSuffix = " FZ"; break;
                case TStringType.FillWithSpaces: strSuffix = " FS"; break;
            }
            switch (type)
            {
                case TParameterType.Void: return "VOID";
                case TParameterType.BitCoded: return "BIT:" + size.totalBits;
                case TParameterType.Byte: return "BYTE";
                case TParameterType.SByte: return "SBYTE";
                case TParameterType.Int16: return strOrder + "INT16";
                case TParameterType.UInt16: return strOrder + "WORD";
                case TParameterType.Int32: return strOrder + "INT32";
                case TParameterType.UInt32: return strOrder + "DWORD";
                case TParameterType.Float32: return strOrder + "FLOAT32";
                case TParameterType.Float64: return strOrder + "FLOAT64";
                case TParameterType.ASCIIString: return "ASCII STRING" + strCount + strSuffix;
                case TParameterType.UTF8String: return "UTF8 STRING" + strCount + strSuffix;
                case TParameterType.PackedAsciiString: return "PACKED ASCII STRING" + strCount + strSuffix;
                case TParameterType.ByteArray: return "BYTEARRAY" + strCount;
                default: throw new NotSupportedException(type.ToString());
            }
        }
        #endregion

        #region Value conversion

        private bool isInteger
        {
            get
            {
                switch (type)
                {
                    case TParameterType.BitCoded:
                    case TParameterType.Byte:
                    case TParameterType.SByte:
                    case TParameterType.Int16:
                    case TParameterType.UInt16:
                    case TParameterType.Int32:
                    case TParameterType.UInt32:
                        return true;
                }
                return false;
            }
        }

        private bool isNumber
        {
            get { return isInteger || type == TParameterType.Float32 || type == TParameterType.Float64; }
        }

        private string toCommunicationValue(string a_strValue)
        {
            if (!isNumber || m_dConversion == 1.0 || string.IsNullOrEmpty(a_strValue))
                return a_strValue;
            double dValue = double.Parse(a_strValue, NumberStyles.Float, CultureInfo.InvariantCulture) / m_dConversion;
            if (isInteger)
                return Math.Round(dValue).ToString(CultureInfo.InvariantCulture);
            return dValue.ToString("R", CultureInfo.InvariantCulture);
        }

        private void setCommunicationValue(string a_strCommunicationValue)
        {
            m_strCommunicationValue = a_strCommunicationValue;
            m_strValue = a_strCommunicationValue;
            if (isNumber && m_dConversion != 1.0)
            {
                double dValue = double.Parse(a_strCommunicationValue, NumberStyles.Float, CultureInfo.InvariantCulture) * m_dConversion;
                m_strValue = dValue.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The bytes of the current communication value; strings and byte arrays not yet cut or
        /// padded to a fixed size.
        /// </summary>
        private byte[] getValueBytes()
        {
            string strValue = m_strCommunicationValue ?? "";
            switch (type)
            {
                case TParameterType.ASCIIString:
                    return s_asciiEncoding.GetBytes(strValue);
                case TParameterType.UTF8String:
                    return Encoding.UTF8.GetBytes(strValue);
                case TParameterType.PackedAsciiString:
                    return packAscii(strValue);
                case TParameterType.ByteArray:
                    byte[] bytes = new byte[strValue.Length / 2];
                    for (int i = 0; i < bytes.Length; i++)
                        bytes[i] = Convert.ToByte(strValue.Substring(i * 2, 2), 16);
                    return bytes;
            }
            return new byte[0];
        }

        /// <summary>
        /// HART packed ASCII: six bits a character, four characters in three bytes.
        /// </summary>
        private static byte[] packAscii(string a_strValue)
        {
            string strValue = a_strValue.ToUpperInvariant();
            int nChars = (strValue.Length + 3) / 4 * 4;
            byte[] bytes = new byte[nChars * 6 / 8];
            for (int i = 0; i < nChars; i++)
            {
                char c = (i < strValue.Length) ? strValue[i] : ' ';
                CBitConverter.writeBits(bytes, i * 6, 6, (ulong)(c & 0x3F));
            }
            return bytes;
        }

        private static string unpackAscii(byte[] a_bytes)
        {
            StringBuilder sb = new StringBuilder();
            for (int nBit = 0; nBit + 6 <= a_bytes.Length * 8; nBit += 6)
            {
                int nChar = (int)CBitConverter.readBits(a_bytes, nBit, 6);
                // Codes 0x00..0x1F stand for 0x40..0x5F ('@'..'_'), the others for themselves.
                sb.Append((char)(nChar | ((~nChar & 0x20) << 1)));
            }
            return sb.ToString();
        }

        /// <summary>
        /// For a parameter that is not of fixed size, sets size to what its current value takes.
        /// </summary>
        public void updateParameterSize()
        {
            if (isFixedSize)
                return;
            int nBytes = getValueBytes().Length;
            if (stringType == TStringType.AppendZero && isString)
                nBytes++;
            size = nBytes * 8;
        }
        #endregion

        #region Byte array

        /// <summary>
        /// Reads the value at a_nBitPos and moves a_nBitPos past it. a_nBitEndPos is where the
        /// data ends; a parameter without fixed size that is the last one (a_bEndCheck) takes all
        /// up to there. A constant keeps its value.
        /// </summary>
        public void setValueFromByteArray(byte[] a_data, ref int a_nBitPos, int a_nBitEndPos, bool a_bEndCheck)
        {
            int nBits = size.totalBits;
            if (!isFixedSize)
            {
                if (a_bEndCheck)
                    nBits = a_nBitEndPos - a_nBitPos;
                else if (isString && stringType == TStringType.AppendZero)
                    nBits = findZero(a_data, a_nBitPos, a_nBitEndPos) - a_nBitPos;
                else
                    throw new ArgumentException("Die Größe des Parameters " + m_strID + " ist unbekannt.");
            }
            if (nBits < 0 || a_nBitPos + nBits > a_nBitEndPos)
                throw new ArgumentException("Zu wenig Daten für Parameter " + m_strID + " (" + typeToString() + ")");

            string strValue = readValue(a_data, a_nBitPos, nBits);
            a_nBitPos += nBits;
            if (!isFixedSize)
                size = nBits;
            if (!isConstParameter)
                setCommunicationValue(strValue);
        }

        /// <summary>
        /// Bit position after the first zero byte from a_nBitPos, or a_nBitEndPos.
        /// </summary>
        private static int findZero(byte[] a_data, int a_nBitPos, int a_nBitEndPos)
        {
            for (int nBit = a_nBitPos; nBit + 8 <= a_nBitEndPos; nBit += 8)
            {
                if (CBitConverter.readBits(a_data, nBit, 8) == 0)
                    return nBit + 8;
            }
            return a_nBitEndPos;
        }

        private string readValue(byte[] a_data, int a_nBitPos, int a_nBits)
        {
            if (type == TParameterType.Void)
                return "";
            if (type == TParameterType.BitCoded)
                return CBitConverter.readBits(a_data, a_nBitPos, a_nBits).ToString(CultureInfo.InvariantCulture);

            byte[] bytes = CBitConverter.readBytes(a_data, a_nBitPos, a_nBits / 8);
            if (isNumber)
            {
                // Numbers are taken most significant byte first.
                if (byteOrder == TByteOrder.Intel)
                    Array.Reverse(bytes);
                ulong nRaw = 0;
                foreach (byte b in bytes)
                    nRaw = (nRaw << 8) | b;
                switch (type)
                {
                    case TParameterType.Byte: return ((byte)nRaw).ToString(CultureInfo.InvariantCulture);
                    case TParameterType.SByte: return ((sbyte)nRaw).ToString(CultureInfo.InvariantCulture);
                    case TParameterType.Int16: return ((short)nRaw).ToString(CultureInfo.InvariantCulture);
                    case TParameterType.UInt16: return ((ushort)nRaw).ToString(CultureInfo.InvariantCulture);
                    case TParameterType.Int32: return ((int)nRaw).ToString(CultureInfo.InvariantCulture);
                    case TParameterType.UInt32: return ((uint)nRaw).ToString(CultureInfo.InvariantCulture);
                    case TParameterType.Float32: return BitConverter.ToSingle(BitConverter.GetBytes((uint)nRaw), 0).ToString("R", CultureInfo.InvariantCulture);
                    default: return BitConverter.Int64BitsToDouble((long)nRaw).ToString("R", CultureInfo.InvariantCulture);
                }
            }
            switch (type)
            {
                case TParameterType.ByteArray:
                    return BitConverter.ToString(bytes).Replace("-", "");
                case TParameterType.PackedAsciiString:
                    return cutString(unpackAscii(bytes));
                case TParameterType.UTF8String:
                    return cutString(Encoding.UTF8.GetString(bytes));
                default:
                    return cutString(s_asciiEncoding.GetString(bytes));
            }
        }

        /// <summary>
        /// Drops the fill: everything from the first zero, and trailing spaces of a space-filled
        /// string.
        /// </summary>
        private string cutString(string a_strValue)
        {
            int nZero = a_strValue.IndexOf('\0');
            if (nZero >= 0)
                a_strValue = a_strValue.Substring(0, nZero);
            if (stringType == TStringType.FillWithSpaces)
                a_strValue = a_strValue.TrimEnd(' ');
            return a_strValue;
        }

        /// <summary>
        /// Writes the value at the bit position a_nBitPos of a_data and moves a_nBitPos past it.
        /// An empty value writes zeros.
        /// </summary>
        public void getByteArrayFromValue(byte[] a_data, ref int a_nBitPos)
        {
            updateParameterSize();
            int nBits = size.totalBits;
            if (type == TParameterType.Void)
                return;
            if (type == TParameterType.BitCoded)
            {
                CBitConverter.writeBits(a_data, a_nBitPos, nBits, string.IsNullOrEmpty(m_strCommunicationValue) ? 0 : ulong.Parse(m_strCommunicationValue, CultureInfo.InvariantCulture));
                a_nBitPos += nBits;
                return;
            }

            byte[] bytes;
            if (isNumber)
                bytes = getNumberBytes();
            else if (type == TParameterType.PackedAsciiString)
            {
                // Packed strings are filled with spaces.
                int nChars = nBits / 6;
                string strValue = m_strCommunicationValue ?? "";
                bytes = packAscii(strValue.Length > nChars ? strValue.Substring(0, nChars) : strValue.PadRight(nChars));
                Array.Resize(ref bytes, nBits / 8);
            }
            else
            {
                byte[] value = getValueBytes();
                bytes = new byte[nBits / 8];
                byte nFill = (stringType == TStringType.FillWithSpaces) ? (byte)' ' : (byte)0;
                for (int i = 0; i < bytes.Length; i++)
                    bytes[i] = (i < value.Length) ? value[i] : nFill;
                // A fixed string that ends with a zero keeps room for it.
                if (isString && stringType == TStringType.AppendZero && bytes.Length > 0)
                    bytes[Math.Min(value.Length, bytes.Length - 1)] = 0;
            }
            CBitConverter.writeBytes(a_data, a_nBitPos, bytes);
            a_nBitPos += nBits;
        }

        private byte[] getNumberBytes()
        {
            string strValue = string.IsNullOrEmpty(m_strCommunicationValue) ? "0" : m_strCommunicationValue;
            ulong nRaw;
            switch (type)
            {
                case TParameterType.Float32:
                    nRaw = BitConverter.ToUInt32(BitConverter.GetBytes(float.Parse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture)), 0);
                    break;
                case TParameterType.Float64:
                    nRaw = (ulong)BitConverter.DoubleToInt64Bits(double.Parse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture));
                    break;
                case TParameterType.Byte: nRaw = byte.Parse(strValue, CultureInfo.InvariantCulture); break;
                case TParameterType.SByte: nRaw = (byte)sbyte.Parse(strValue, CultureInfo.InvariantCulture); break;
                case TParameterType.Int16: nRaw = (ushort)short.Parse(strValue, CultureInfo.InvariantCulture); break;
                case TParameterType.UInt16: nRaw = ushort.Parse(strValue, CultureInfo.InvariantCulture); break;
                case TParameterType.Int32: nRaw = (uint)int.Parse(strValue, CultureInfo.InvariantCulture); break;
                default: nRaw = uint.Parse(strValue, CultureInfo.InvariantCulture); break;
            }
            byte[] bytes = new byte[size.totalBytes];
            for (int i = bytes.Length - 1; i >= 0; i--)
            {
                bytes[i] = (byte)nRaw;
                nRaw >>= 8;
            }
            if (byteOrder == TByteOrder.Intel)
                Array.Reverse(bytes);
            return bytes;
        }
        #endregion
    }
}
