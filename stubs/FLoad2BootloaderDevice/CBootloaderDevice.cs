// Stand-in for the device being flashed: a plain bootloader that answers the SSP and Renrozo
// bootloader parameters from what it is sent (it stores the blocks written and returns them when
// read back). Connected through the connection "ReflectionLoad:FLoad2BootloaderDevice:CBootloaderDevice", alone or after the port;
// the serial devices' bootloader (stubs/SerialDevice) is one on a flash kept across the connections.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.FLoad2BootloaderDevice
{
    public class CBootloaderDevice : IClientDeviceCommunication
    {
        private readonly Dictionary<string, IList<CReadWriteParameter>> m_groups = new Dictionary<string, IList<CReadWriteParameter>>();
        private readonly Dictionary<string, RWParameterErrorEnum> m_groupErrors = new Dictionary<string, RWParameterErrorEnum>();
        private byte[] m_memory;
        private bool[] m_written;
        private uint m_nPointer;
        private int m_nSelectedArea = 1;
        private byte m_nCrcStatus;
        private uint m_nChecksum;
        private byte[] m_readRequest = new byte[0];

        /// <summary>
        /// Flash from startAddress to endAddress (inclusive), erased (0xFF) at the start.
        /// </summary>
        public uint startAddress { get; private set; }

        public uint endAddress { get; private set; }

        public int sspDataLength { get; set; } = 64;

        public int pageSize { get; set; } = 256;

        /// <summary>
        /// False: the application runs and only the reboot request is answered.
        /// </summary>
        public bool isInBootloader { get; set; } = true;

        /// <summary>
        /// Requests answered before the device falls silent; each later one ends with a timeout.
        /// </summary>
        public int remainingAnswers { get; set; } = int.MaxValue;

        public ushort firmwareVersion { get; set; }

        public ushort firmwareSubVersion { get; set; }

        public int requestsCount { get; private set; }

        public CBootloaderDevice() : this(0x8000, 0xFFFF)
        {
        }

        public CBootloaderDevice(string a_strConnection) : this()
        {
        }

        public CBootloaderDevice(uint a_nStartAddress, uint a_nEndAddress)
        {
            startAddress = a_nStartAddress;
            endAddress = a_nEndAddress;
            m_memory = new byte[a_nEndAddress - a_nStartAddress + 1];
            m_written = new bool[m_memory.Length];
            erase();
        }

        /// <summary>
        /// A bootloader on the flash of another: what one writes, the other reads.
        /// </summary>
        protected CBootloaderDevice(CBootloaderDevice a_flash)
        {
            startAddress = a_flash.startAddress;
            endAddress = a_flash.endAddress;
            m_memory = a_flash.m_memory;
            m_written = a_flash.m_written;
        }

        public byte[] read(uint a_nAddress, int a_nLength)
        {
            byte[] data = new byte[a_nLength];
            Array.Copy(m_memory, a_nAddress - startAddress, data, 0, a_nLength);
            return data;
        }

        public void write(uint a_nAddress, byte[] a_data)
        {
            if (a_nAddress < startAddress || a_nAddress + a_data.Length - 1 > endAddress)
            {
                throw new ArgumentOutOfRangeException("a_nAddress", "Address outside the flash!");
            }
            Array.Copy(a_data, 0, m_memory, a_nAddress - startAddress, a_data.Length);
            for (int i = 0; i < a_data.Length; i++)
            {
                m_written[a_nAddress - startAddress + i] = true;
            }
        }

        private void erase()
        {
            for (int i = 0; i < m_memory.Length; i++)
            {
                m_memory[i] = 0xFF;
                m_written[i] = false;
            }
        }

        #region IClientDeviceCommunication

        public string scmTypeName { get { return "BootloaderDevice"; } }

        public string moduleName { get { return "BootloaderDevice"; } }

        public bool isDeviceConnected { get { return remainingAnswers > 0; } }

        public void clearGroup(string a_strGroupName)
        {
            m_groups.Remove(a_strGroupName);
            m_groupErrors.Remove(a_strGroupName);
        }

        public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            process(a_strGroupName, a_Parameters, false);
        }

        public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            process(a_strGroupName, a_Parameters, true);
        }

        public void abortAsyncGroupAction(string a_strGroupName)
        {
        }

        /// <summary>
        /// Requests are answered at once, so a group is always complete.
        /// </summary>
        public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress)
        {
            a_Error = m_groupErrors.ContainsKey(a_strGroupName) ? m_groupErrors[a_strGroupName] : RWParameterErrorEnum.NO_ERROR;
            a_nProgress = 100;
        }

        public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            m_groups[a_strGroupName] = a_Parameters;
        }

        public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
        {
            return m_groups.ContainsKey(a_strGroupName) ? m_groups[a_strGroupName] : null;
        }

        #endregion

        private void process(string a_strGroupName, IList<CReadWriteParameter> a_parameters, bool a_bWrite)
        {
            lock (this)
            {
                m_groups[a_strGroupName] = a_parameters;
                RWParameterErrorEnum groupError = RWParameterErrorEnum.NO_ERROR;
                foreach (CReadWriteParameter parameter in a_parameters)
                {
                    requestsCount++;
                    TParameterErrorInfo error = TParameterErrorInfo.NO_ERROR;
                    if (remainingAnswers <= 0 || (!isInBootloader && parameter.id != "$$BOOTLOADER_220_REBOOT_DEVICE"))
                    {
                        error = TParameterErrorInfo.TIMEOUT;
                    }
                    else
                    {
                        remainingAnswers--;
                        try
                        {
                            if (a_bWrite)
                            {
                                write(parameter.id, parameter.data ?? string.Empty);
                            }
                            else
                            {
                                parameter.data = read(parameter.id);
                            }
                        }
                        catch (Exception exc)
                        {
                            error = new TParameterErrorInfo() { errorEnum = RWParameterErrorEnum.OTHER_ERROR, errorText = exc.Message };
                        }
                    }
                    parameter.error = error;
                    if (error.hasError)
                    {
                        groupError = error.errorEnum;
                    }
                }
                m_groupErrors[a_strGroupName] = groupError;
            }
        }

        private void write(string a_strId, string a_strData)
        {
            byte[] data = bytes(a_strData);
            switch (a_strId)
            {
                // SSP bootloader
                case "$$BOOTLOADER_220_REBOOT_DEVICE":
                    isInBootloader = true;
                    break;
                case "$$BOOTLOADER_215_START_APP":
                case "$$BOOTLOADER_07_START_APPLICATION":
                    isInBootloader = false;
                    break;
                case "$$BOOTLOADER_216_CLEAR_ALL":
                case "$$BOOTLOADER_01_START_CLEARING":
                    erase();
                    break;
                case "$$BOOTLOADER_217_FIRMWARE_INDEX":
                    m_nSelectedArea = int.Parse(a_strData);
                    break;
                case "$$BOOTLOADER_218_ADDR":
                    m_nPointer = uint.Parse(a_strData);
                    break;
                case "$$BOOTLOADER_218_RW_FIRMWARE_DATA":
                    write(m_nPointer, data);
                    break;
                case "$$BOOTLOADER_219_START_FIRMWARE_CRC":
                    // an area holds a valid firmware once data was written to it after the last erase
                    m_nCrcStatus = (byte)(m_written.Any(a_bWritten => a_bWritten) ? 0 : 1);
                    break;
                // Renrozo bootloader
                case "$$BOOTLOADER_00_START_DEVICE_DESCRIPTION":
                case "$$BOOTLOADER_03_START_VALIDATION":
                case "$$BOOTLOADER_04_START_BLANKNESS_CHECK":
                case "$$BOOTLOADER_20_START_FW_VERSION":
                case "$$BOOTLOADER_21_BAUD_RATE":
                case "$$BOOTLOADER_22_COMPATIBILITY_CODE":
                    break;
                case "$$BOOTLOADER_02_WRITE_FIRMWARE_DATA":
                    write(BitConverter.ToUInt32(data, 0), data.Skip(4).ToArray());
                    break;
                case "$$BOOTLOADER_05_START_CHECKSUM_CALCULATION":
                    m_nChecksum = 0;
                    break;
                case "$$BOOTLOADER_05_REQUEST_CHECKSUM_PORTION":
                    uint nIndex = BitConverter.ToUInt32(data, 0);
                    int nCount = (int)Math.Min(BitConverter.ToInt32(data, 4), endAddress - nIndex + 1);
                    foreach (byte nByte in read(nIndex, nCount))
                    {
                        m_nChecksum += nByte;
                    }
                    break;
                case "$$BOOTLOADER_08_START_READ_FIRMWARE_DATA":
                    m_readRequest = new byte[] { data[0], data[1], data[2], data[3], (byte)int.Parse(a_strData.Substring(8), NumberStyles.HexNumber), 0 };
                    break;
                case "$$BOOTLOADER_20_FW_VERSION":
                    firmwareVersion = BitConverter.ToUInt16(data, 0);
                    firmwareSubVersion = BitConverter.ToUInt16(data, 2);
                    break;
                default:
                    throw new InvalidOperationException("Unknown parameter " + a_strId);
            }
        }

        private string read(string a_strId)
        {
            switch (a_strId)
            {
                // SSP bootloader
                case "$$BOOTLOADER_216_CPU_TYPE": return "STM32";
                case "$$BOOTLOADER_216_CRC_ALGORITHM": return "CRC32";
                case "$$BOOTLOADER_216_DEVICE_MODEL": return "Stand-in";
                case "$$BOOTLOADER_216_DEVICE_TYPE": return "4711";
                case "$$BOOTLOADER_216_ENCRYPTION": return "none";
                case "$$BOOTLOADER_216_END_ADDR": return endAddress.ToString();
                case "$$BOOTLOADER_216_PAGE_SIZE": return pageSize.ToString();
                case "$$BOOTLOADER_216_SSP_DATA_LENGTH": return sspDataLength.ToString();
                case "$$BOOTLOADER_216_SSP_DEVICE_TYPE": return "1";
                case "$$BOOTLOADER_216_START_ADDR": return startAddress.ToString();
                case "$$BOOTLOADER_213_BOOTLOADER_VERSION": return "101";
                case "$$BOOTLOADER_221_TARGET_IDS": return "01";
                // one firmware area: the whole flash
                case "$$BOOTLOADER_217_AREAS_COUNT": return "1";
                case "$$BOOTLOADER_217_VERSION": return firmwareVersion.ToString();
                case "$$BOOTLOADER_217_START_ADDR": return startAddress.ToString();
                case "$$BOOTLOADER_217_LENGTH": return m_memory.Length.ToString();
                case "$$BOOTLOADER_217_CRC": return "00000000";
                case "$$BOOTLOADER_217_STATUS": return "0";
                case "$$BOOTLOADER_217_LAST_UPDATE": return uint.MaxValue.ToString();
                case "$$BOOTLOADER_217_UPDATE_COUNT": return "0";
                case "$$BOOTLOADER_218_RW_FIRMWARE_DATA":
                    return hex(read(m_nPointer, (int)Math.Min(sspDataLength, endAddress - m_nPointer + 1)));
                case "$$BOOTLOADER_219_CRC_STATUS": return m_nCrcStatus.ToString();
                // Renrozo bootloader
                case "$$BOOTLOADER_ACKNOWLEDGE_BYTE": return "06";
                case "$$BOOTLOADER_00_DEVICE_DESCRIPTION":
                    byte[] cpu = Encoding.ASCII.GetBytes("STM32");
                    byte[] bootloader = Encoding.ASCII.GetBytes("Stand-in");
                    return hex(new byte[] { 0 }.Concat(BitConverter.GetBytes(101)).Concat(new byte[] { (byte)cpu.Length }).Concat(cpu)
                        .Concat(new byte[] { (byte)bootloader.Length }).Concat(bootloader)
                        .Concat(BitConverter.GetBytes(startAddress)).Concat(BitConverter.GetBytes((uint)m_memory.Length)).ToArray());
                case "$$BOOTLOADER_04_BLANKNESS_CHECK_RESULT":
                    int nFirstUsed = Array.FindIndex(m_memory, a_nByte => a_nByte != 0xFF);
                    return nFirstUsed < 0 ? string.Empty : hex(BitConverter.GetBytes((uint)(startAddress + nFirstUsed)));
                case "$$BOOTLOADER_05_CHECKSUM_PORTION": return hex(BitConverter.GetBytes(m_nChecksum & 0xFFFF));
                case "$$BOOTLOADER_08_READ_FIRMWARE_DATA":
                    return hex(m_readRequest.Concat(read(BitConverter.ToUInt32(m_readRequest, 0), m_readRequest[4])).ToArray());
                case "$$BOOTLOADER_20_FW_VERSION":
                    return hex(BitConverter.GetBytes(firmwareVersion).Concat(BitConverter.GetBytes(firmwareSubVersion)).ToArray());
                default:
                    throw new InvalidOperationException("Unknown parameter " + a_strId);
            }
        }

        private static string hex(byte[] a_data)
        {
            return string.Concat(a_data.Select(a_nByte => a_nByte.ToString("X2")));
        }

        private static byte[] bytes(string a_strHex)
        {
            byte[] data = new byte[a_strHex.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                byte.TryParse(a_strHex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out data[i]);
            }
            return data;
        }
    }
}
