/*
 * Describes one firmware area reported by the device: its address range, version, CRC, status,
 * update count and last update time. parse() turns the device's decimal string fields and hex CRC
 * into an instance.
 */
using System;
using System.Diagnostics;
using IXRIRIO.Common;

namespace IXRIRIO.FLoad2SspLib
{
    [DebuggerDisplay("{startAddressHexString}-{endAddressHexString}")]
    public class CSspFirmwareDescription
    {
        /// <summary>
        /// The base time for the minute count passed to parse().
        /// </summary>
        internal static readonly DateTime INITIAL_DATE_TIME = new DateTime(2000, 1, 1);

        public byte areasCount { get; private set; }

        public byte[] crc { get; private set; }

        /// <summary>
        /// Builds a new instance on every access. Its zero start address and length make isEmpty
        /// true.
        /// </summary>
        public static CSspFirmwareDescription Empty
        {
            get
            {
                return new CSspFirmwareDescription(0, 0, 0u, 0u, new byte[4], 0, DateTime.MinValue, 0);
            }
        }

        /// <summary>
        /// An inclusive end address. For example, start 0x1000 with length 0x100 gives 0x10FF.
        /// </summary>
        public uint endAddress
        {
            get
            {
                return startAddress + length - 1;
            }
        }

        public string endAddressHexString
        {
            get
            {
                return CHexEncoding.toHexString(endAddress);
            }
        }

        /// <summary>
        /// Only the combination of start 0 and length 0 counts as empty. A zero length at a nonzero
        /// address does not.
        /// </summary>
        public bool isEmpty
        {
            get
            {
                if (startAddress == 0)
                {
                    return length == 0;
                }
                return false;
            }
        }

        public uint length { get; private set; }

        public uint startAddress { get; private set; }

        public string startAddressHexString
        {
            get
            {
                return CHexEncoding.toHexString(startAddress);
            }
        }

        public byte status { get; private set; }

        public byte updateCount { get; internal set; }

        public ushort version { get; private set; }

        public DateTime lastUpdate { get; internal set; }

        /// <summary>
        /// The CRC must be exactly 4 bytes, or an ArgumentException is thrown. The passed array is
        /// kept by reference and reversed in place, so the caller's array changes its byte order
        /// too.
        /// </summary>
        public CSspFirmwareDescription(byte a_nAreasCount, ushort a_nVersion, uint a_nStartAddress, uint a_nLength, byte[] a_nCRC, byte a_nStatus, DateTime a_lastUpdate, byte a_nUpdateCount)
        {
            if (a_nCRC.Length != 4)
            {
                throw new ArgumentException("The crc must consists of 4 bytes!");
            }
            areasCount = a_nAreasCount;
            version = a_nVersion;
            startAddress = a_nStartAddress;
            length = a_nLength;
            crc = a_nCRC;
            status = a_nStatus;
            this.lastUpdate = a_lastUpdate;
            updateCount = a_nUpdateCount;
            Array.Reverse(crc);
        }

        /// <summary>
        /// All numeric fields use the .NET Parse methods, which throw on bad or out-of-range text.
        /// uint.MaxValue minutes means no update time and leaves lastUpdate at DateTime.MinValue.
        /// Otherwise the minutes are added to INITIAL_DATE_TIME, so 1440 gives one day later. The
        /// hex CRC must decode to 4 bytes.
        /// </summary>
        public static CSspFirmwareDescription parse(string a_strAreasCount, string a_strVersion, string a_strStartAddress, string a_strLength, string a_strCRC, string a_strStatus, string a_strMinutesSinceFirstOfJanuary2000, string a_strUpdateCount)
        {
            DateTime lastUpdateDateTime = DateTime.MinValue;
            uint nMinutes = uint.Parse(a_strMinutesSinceFirstOfJanuary2000);
            if (nMinutes != uint.MaxValue)
            {
                lastUpdateDateTime = INITIAL_DATE_TIME.AddMinutes(nMinutes);
            }
            return new CSspFirmwareDescription(byte.Parse(a_strAreasCount), ushort.Parse(a_strVersion), uint.Parse(a_strStartAddress), uint.Parse(a_strLength), CHexEncoding.getBytes(a_strCRC), byte.Parse(a_strStatus), lastUpdateDateTime, byte.Parse(a_strUpdateCount));
        }
    }
}
