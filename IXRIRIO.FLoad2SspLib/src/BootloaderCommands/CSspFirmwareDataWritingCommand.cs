/*
 * Writes a firmware file to the device in pieces. initialize checks that bootloader data exists
 * and that the file's address range lies inside the bootloader's start and end addresses. It then
 * splits the file using the bootloader's data length and page size, with 0xff as the third
 * argument. execute sends each block as an address write followed by a data write, counting one
 * progress step per block. It stops on cancellation or at the first parameter error. The current
 * index and total count are passed to the base class for the index-of-count display texts.
 */
using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.BaseInterfacesAndTypes;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    ///<summary>
    ///represents SSP bootloader commands infrastructure can be used with one given SSP bootloader query action;
    ///it writes the data of a firmware file
    ///</summary>
    public class CSspFirmwareDataWritingCommand : CSspBaseIndexOfCountBootloaderCommand
    {
        /// <summary>
        /// Supplied by the caller, not taken from the bootloader data; initialize uses its
        /// addresses, data length and page size, and only checks that bootloader data exists at
        /// all.
        /// </summary>
        private CSspBootloaderInfo m_bootloaderInfo;
        private CBaseHexFile m_firmwareFile;
        /// <summary>
        /// Blocks produced by initialize; their count is the progress step count, and execute sends
        /// them in array order.
        /// </summary>
        private CHexDataBlock[] m_hexDataBlockPortions;
        private int m_nFirmwareIndex;

        public CSspFirmwareDataWritingCommand(IBootloaderCommandActions a_bootloaderCommandActions,
                                                    CSspBootloaderInfo a_affectedBootloaderInfo,
                                                    CBaseHexFile a_firmwareFile,
                                                    int a_nFirmwareIndex,
                                                    int a_nCurrentIndex,
                                                    int a_nTotalCount) :
            base(a_bootloaderCommandActions, a_nCurrentIndex, a_nTotalCount)
        {
            m_bootloaderInfo = a_affectedBootloaderInfo;
            m_firmwareFile = a_firmwareFile;
            m_nFirmwareIndex = a_nFirmwareIndex;
        }

        #region CSspBaseBootloaderCommand Members

        public override string indexOfCountActionInfoText
        {
            get { return CSspLibLanguageManager.getString("strFirmwareDataWritingAction"); }
        }


        public override string indexOfCountExecutedInfoText
        {
            get { return CSspLibLanguageManager.getString("strFirmwareDataWritingExecuted"); }
        }


        public override string indexOfCountExecutingInfoText
        {
            get { return CSspLibLanguageManager.getString("strFirmwareDataWritingExecuting"); }
        }


        public override int progressStepsCount
        {
            get
            {
                // Known once initialize has split the file; 0 before, or when initialize failed.
                return m_hexDataBlockPortions == null ? 0 : m_hexDataBlockPortions.Length;
            }
        }


        public override string id
        {
            get { return "CSspFirmwareDataWritingCommand"; }
        }


        protected override void execute()
        {
            #region Preconditions
            #endregion
            CTracer.traceMethodBegin("CSspFirmwareDataWritingCommand.execute");
            try 
            {
                // Early check so a command cancelled before it starts sends nothing; the loop
                // repeats the check before each block.
                if (this.isCancelled)
                {
                    return;
                }
                CReadWriteParameter parameter = null;
                foreach (var hexDataBlock in m_hexDataBlockPortions)
                {
                    if (this.isCancelled)
                    {
                        return;
                    }
                    // The block's start address is sent as decimal text; the data write that
                    // follows targets that address.
                    parameter = new CReadWriteParameter()
                    { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                        id = "$$BOOTLOADER_218_ADDR",
                        data = hexDataBlock.startAddress.ToString(),
                    }
                    ;
                    bootloaderCommandActions.writeParameters(new List<CReadWriteParameter>() {parameter});
                    if (parameter.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                    {
                        parameter = new CReadWriteParameter()
                        { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                            id = "$$BOOTLOADER_218_RW_FIRMWARE_DATA",
                            data = CHexEncoding.getString(hexDataBlock.data),
                        }
                        ;
                        bootloaderCommandActions.writeParameters(new List<CReadWriteParameter>() {parameter});
                    }
                    // parameter is the address parameter if that write failed, otherwise the data
                    // parameter, so either failure stops the transfer at this block.
                    if (parameter.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                    {
                        handleParameterError(parameter);
                        return;
                    }
                    // One step per block, matching progressStepsCount; e.g. 120 blocks advance the
                    // count from 0 to 120 when all succeed.
                    finishedProgressStepsCount++;
                }
            }
            finally
            {
                CTracer.traceMethodEnd("CSspFirmwareDataWritingCommand.execute");
            }
        }


        protected override void initialize()
        {
            // A null dictionary is taken to mean no bootloader is connected, and the file is not
            // split.
            var bootloaderDataDictionary = bootloaderCommandActions.getBootloaderData(new string[]{"SSPBootloaderInfo"});
            if (bootloaderDataDictionary == null)
            {
                errorEnum = EDeviceFunctionErrorEnum.BOOTLOADER_NOT_CONNECTED_ERROR;
                setError(CSspLibLanguageManager.getString("strBootloaderNotConnected"));
                return;
            }
            // Range trace: a bootloader range of 1000 to 5000 with a file range of 900 to 2000
            // fails because 1000 > 900. A file range of 1000 to 5000 passes, since both bounds are
            // inclusive.
            if ((m_bootloaderInfo.startAddress > m_firmwareFile.range.startAddress) ||
                (m_bootloaderInfo.endAddress < m_firmwareFile.range.endAddress))
            {
                errorEnum = EDeviceFunctionErrorEnum.DOWNLOADDATA_DEVICERANGE_VIOLATION_ERROR;
                setError(CSspLibLanguageManager.getString("strDeviceRangeViolation"));
                return;
            }
            // Reached only if both checks pass; otherwise m_hexDataBlockPortions stays null and
            // progressStepsCount reports 0.
            m_hexDataBlockPortions = m_firmwareFile.splitData(m_bootloaderInfo.sspDataLength, m_bootloaderInfo.pageSize, 0xff);
        }
        #endregion
    }
}
