/*
 * Reads back the content of every firmware area listed in the connected bootloader's description
 * repository and returns each area as a CHexDataBlock. initialize fetches that repository from the
 * bootloader data under the key SSPBootloaderInfo and fails when the bootloader data or the
 * repository is missing. execute then handles each area: it writes the current address and reads
 * one data chunk, repeating until the area's full length is collected. The chunk size is decided
 * by the device, so the progress step count stays at Int32.MaxValue until the first chunk arrives
 * and is then estimated from the total length. Cancellation or a parameter error ends execute and
 * leaves readHexDataBlocks as it was.
 */
using System;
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
    ///it reads the data of all firmware areas
    ///</summary>
    public class CSspFirmwareDataReadingCommand : CSspBaseBootloaderCommand
    {
        /// <summary>
        /// Set by initialize from the bootloader info; execute relies on initialize having assigned
        /// it.
        /// </summary>
        private CSspFirmwareDescriptionsRepository m_firmwareDescriptionsRepository;


        public CSspFirmwareDataReadingCommand(IBootloaderCommandActions a_bootloaderCommandActions ) :
            base(a_bootloaderCommandActions)
        {
        }


        #region CSspBaseBootloaderCommand Members

        public override string actionInfoText
        {
            get { return CSspLibLanguageManager.getString("strFirmwareDataReadingAction");}
        }


        public override string executedInfoText
        {
            get { return CSspLibLanguageManager.getString("strFirmwareDataReadingExecuted"); }
        }


        public override string executingInfoText
        {
            get { return CSspLibLanguageManager.getString("strFirmwareDataReadingExecuting"); }
        }


        public override int progressStepsCount
        {
            get
            {
                return m_nProgressStepsCount;
            }
        }
        /// <summary>
        /// Int32.MaxValue marks the step count as not yet known; execute replaces it once, after
        /// the first chunk.
        /// </summary>
        private int m_nProgressStepsCount = Int32.MaxValue;


        public override string id
        {
            get { return "CSspFirmwareDataReadingCommand"; }
        }


        protected override void execute()
        {
            #region Preconditions
            // An empty repository means there is nothing to read, so execute fails before any
            // device exchange.
            if (m_firmwareDescriptionsRepository.count == 0)
            {
                errorEnum = EDeviceFunctionErrorEnum.SSP_BOOTLOADER_NO_FIRMWARE_READOUT_ERROR;
                setError(CSspLibLanguageManager.getString("strNoFirmwareAvailable"));
                return;
            }
            #endregion
            // Sum of all area lengths in bytes, used only to estimate the progress step count;
            // each length is cast to int.
            int nTotalLength = 0;
            foreach (var firmwareDescription in m_firmwareDescriptionsRepository)
            {
                nTotalLength += (int)firmwareDescription.length;
            }
            var hexDataBlocks = new List<CHexDataBlock>(m_firmwareDescriptionsRepository.count);
            uint nAddress = 0;
            int nRemainingLength = 0;
            byte[] data = null;
            List<byte> allContent = null;
            foreach (var firmwareDescription in m_firmwareDescriptionsRepository)
            {
                // Each area starts at its own address, and allContent collects exactly length
                // bytes for it.
                nAddress = firmwareDescription.startAddress;
                nRemainingLength = (int)firmwareDescription.length;
                allContent = new List<byte>(nRemainingLength);
                while (nRemainingLength > 0)
                {
                    if (this.isCancelled)
                    {
                        return;
                    }
                    // Each chunk takes two exchanges: writing the address, then reading the data
                    // at that address. The read is issued only if the address write succeeded.
                    var parameter = new CReadWriteParameter()
                    { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                        id = "$$BOOTLOADER_218_ADDR",
                        data = nAddress.ToString(),
                    }
                    ;
                    bootloaderCommandActions.writeParameters(new List<CReadWriteParameter>() {parameter});
                    if (parameter.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                    {
                        parameter = new CReadWriteParameter()
                        { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                            id = "$$BOOTLOADER_218_RW_FIRMWARE_DATA",
                        }
                        ;
                        bootloaderCommandActions.readParameters(new List<CReadWriteParameter>() {parameter});
                    }
                    // parameter refers to whichever exchange ran last, so this catches a failed
                    // address write as well as a failed data read.
                    if (parameter.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                    {
                        handleParameterError(parameter);
                        return;
                    }
                    // Decodes the returned hex text into the chunk's bytes.
                    data = CHexEncoding.getBytes(parameter.data);
                    // The device may return more than is left in the area, so the chunk is cut to
                    // the remaining length; e.g. 64 bytes returned with 40 left keeps the first
                    // 40.
                    if (data.Length > nRemainingLength)
                    {
                        var returnData = new byte[nRemainingLength];
                        Array.Copy(data, 0, returnData, 0, nRemainingLength);
                        data = returnData;
                    }
                    allContent.AddRange(data);
                    // Address and remaining length advance by the bytes actually kept, so the next
                    // address write points just past this chunk.
                    nAddress = (uint)(nAddress + data.Length);
                    nRemainingLength -= data.Length;
                    if (this.progressStepsCount == Int32.MaxValue)
                    {
                        // Worked example: areas totalling 1000 bytes with a first chunk of 64 give
                        // 1000 / 64 = 15 steps by integer division. The base class totals are then
                        // recalculated with that value.
                        m_nProgressStepsCount = nTotalLength / data.Length; // we do not know if the first transferred package will be full;
                                                                            // and even if we were sure that it will be, we could have more than one firmware area;
                        recalculateProgressStepsIncludingSubCommandsCount();
                    }
                    finishedProgressStepsCount++; // even if we do not know how much is left, it is better to show that it is finished continuously
                }
                // Blocks are added in repository order, one per area, each starting at its area's
                // start address.
                hexDataBlocks.Add(new CHexDataBlock(firmwareDescription.startAddress, allContent.ToArray()));
            }
            // Assigned only after every area is read, so a cancelled or failed run leaves the
            // previous value.
            readHexDataBlocks = hexDataBlocks.ToArray();
        }


        protected override void initialize()
        {
            // A null dictionary is taken to mean no bootloader is connected.
            var bootloaderDataDictionary = bootloaderCommandActions.getBootloaderData(new string[]{"SSPBootloaderInfo"});
            if (bootloaderDataDictionary == null)
            {
                errorEnum = EDeviceFunctionErrorEnum.BOOTLOADER_NOT_CONNECTED_ERROR;
                setError(CSspLibLanguageManager.getString("strBootloaderNotConnected"));
                return;
            }
            // The value under SSPBootloaderInfo is cast to a CSspBootloaderInfo array, and only
            // its first element's repository is used.
            m_firmwareDescriptionsRepository = ((CSspBootloaderInfo[])bootloaderDataDictionary["SSPBootloaderInfo"])[0].firmwareDescriptionsRepository;
            // A null repository fails here; an empty one passes and is caught by the precondition
            // in execute.
            if (m_firmwareDescriptionsRepository == null)
            {
                errorEnum = EDeviceFunctionErrorEnum.SSP_BOOTLOADER_NO_FIRMWARE_READOUT_ERROR;
                setError(CSspLibLanguageManager.getString("strNoFirmwareToRead"));
                return;
            }
        }
        #endregion


        public CHexDataBlock[] readHexDataBlocks
        {
            get;
            private set;
        }
    }
}
