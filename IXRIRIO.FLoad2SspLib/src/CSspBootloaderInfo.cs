namespace IXRIRIO.FLoad2SspLib
{
    /// <summary>
    /// Identification of one SSP bootloader target. Two infos are equal when all identification
    /// values are; the descriptions and version read afterwards do not count.
    /// </summary>
    public class CSspBootloaderInfo
    {
        public string deviceType { get; private set; }

        public string cpuType { get; private set; }

        public uint startAddress { get; private set; }

        public uint endAddress { get; private set; }

        public string sspDeviceType { get; private set; }

        public int sspDataLength { get; private set; }

        public int pageSize { get; private set; }

        public string deviceModel { get; private set; }

        public string crcAlgorithm { get; private set; }

        public string encryption { get; private set; }

        public ushort bootloaderVersion { get; set; }

        public CSspFirmwareDescriptionsRepository firmwareDescriptionsRepository { get; set; }

        public CSspBootloaderInfo(string a_strDeviceType, string a_strCpuType, uint a_nStartAddress, uint a_nEndAddress, string a_strSspDeviceType,
                                  int a_nSspDataLength, int a_nPageSize, string a_strDeviceModel, string a_strCrcAlgorithm, string a_strEncryption)
        {
            deviceType = a_strDeviceType;
            cpuType = a_strCpuType;
            startAddress = a_nStartAddress;
            endAddress = a_nEndAddress;
            sspDeviceType = a_strSspDeviceType;
            sspDataLength = a_nSspDataLength;
            pageSize = a_nPageSize;
            deviceModel = a_strDeviceModel;
            crcAlgorithm = a_strCrcAlgorithm;
            encryption = a_strEncryption;
        }

        public override bool Equals(object a_obj)
        {
            CSspBootloaderInfo other = a_obj as CSspBootloaderInfo;

            return other != null && other.deviceType == deviceType && other.cpuType == cpuType && other.startAddress == startAddress &&
                   other.endAddress == endAddress && other.sspDeviceType == sspDeviceType && other.sspDataLength == sspDataLength &&
                   other.pageSize == pageSize && other.deviceModel == deviceModel && other.crcAlgorithm == crcAlgorithm && other.encryption == encryption;
        }

        public override int GetHashCode()
        {
            return (deviceType ?? string.Empty).GetHashCode() ^ startAddress.GetHashCode() ^ endAddress.GetHashCode();
        }
    }
}
