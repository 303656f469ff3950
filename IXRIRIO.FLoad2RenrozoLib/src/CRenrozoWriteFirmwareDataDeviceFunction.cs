/*
 * Writes a hex firmware image to a device in chunks through bootloader parameters. runInternal
 * first checks that the image's address range fits inside the device's range. It then walks every
 * data block, splits it, and for each piece writes the address plus data and reads an acknowledge
 * parameter. A chunk counts as done only when both steps succeed. Each chunk gets up to three
 * attempts; a chunk that fails all of them, or a cancellation, ends the run with an error in
 * statusInfo.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using System;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
    public class CRenrozoWriteFirmwareDataDeviceFunction : CBaseDeviceFunction
    {
        /// <summary>
        /// Chunk size in bytes; it also sets the address step between chunks and the divisor for
        /// the progress step count.
        /// </summary>
        const int MAX_BYTES_TO_WRITE = 240;

        CBaseHexFile m_firmwareFile;
        uint m_nDeviceEndAddress;
        uint m_nDeviceStartAddress;

        public CRenrozoWriteFirmwareDataDeviceFunction(
            CBaseHexFile a_firmwareFile,
            uint a_nDeviceStartAddress,
            uint a_nDeviceEndAddress)
        {
            m_firmwareFile = a_firmwareFile;
            m_nDeviceStartAddress = a_nDeviceStartAddress;
            m_nDeviceEndAddress = a_nDeviceEndAddress;
            // One progress step for each full chunk, taken by integer division of the image's
            // total data byte count.
            totalProgressStepsCount = m_firmwareFile.getDataBytesCount() / MAX_BYTES_TO_WRITE;
        }

        internal override string currentActionDescription { get; set; }

        internal override string executedActionDescription
        {
            get { return CRenrozoLibLanguageManager.getString("CRenrozoWriteFirmwareDataDeviceFunctionSuccessText"); }
        }

        internal override string executingActionDescription
        {
            get { return CRenrozoLibLanguageManager.getString("CRenrozoWriteFirmwareDataDeviceFunctionActionText"); }
        }

        public override string name
        {
            get { return "CRenrozoWriteFirmwareDataDeviceFunction"; }
        }

        protected override void runInternal()
        {
            currentActionDescription = executingActionDescription;
            statusInfo.progress = 0;

            // The image must lie wholly within the device window. For a device range 0x1000 to
            // 0x1FFF, an image starting at 0x0800 or ending at 0x2100 is rejected with
            // WrongAddress before anything is sent.
            if (m_nDeviceStartAddress > m_firmwareFile.range.startAddress ||
                m_nDeviceEndAddress < m_firmwareFile.range.endAddress)
            {
                statusInfo.errorEnum = EDeviceFunctionErrorEnum.WrongAddress;
                return;
            }

            if (isCancelled)
            {
                statusInfo.errorEnum = EDeviceFunctionErrorEnum.CanceledByUser;
                return;
            }


            byte progress = 0;
            CProgressCalculator progressCalculator = new CProgressCalculator(totalProgressStepsCount, true);

            CReadWriteParameter parameter = new CReadWriteParameter();
            // Device address of the current chunk. It restarts at each data block's start and
            // advances by 240 (0xF0) only after an acknowledged write, so a retry resends the same
            // address. For a block at 0x2000 the chunks go to 0x2000, 0x20F0, 0x21E0.
            uint u;
            foreach (CHexDataBlock hexDataBlock in m_firmwareFile.hexDataBlocks)
            {
                u = hexDataBlock.startAddress;
                foreach (CHexDataBlock dataBlock in hexDataBlock.split(MAX_BYTES_TO_WRITE))
                {
                    // Cancellation is checked before each chunk, not between retries of the same
                    // chunk.
                    if (isCancelled)
                    {
                        statusInfo.errorEnum = EDeviceFunctionErrorEnum.CanceledByUser;
                        return;
                    }

                    // Each attempt builds fresh parameters, so the error state from a failed try
                    // does not carry into the next one.
                    int nNumberOfTries = 3;
                    do
                    {
                        parameter = new CReadWriteParameter()
                        {
                            id = "$$BOOTLOADER_02_WRITE_FIRMWARE_DATA",
                            data = CHexEncoding.getString(BitConverter.GetBytes(u)) +
                                   CHexEncoding.getString(dataBlock.data)
                        };
                        writeParams(new List<CReadWriteParameter>() { parameter });

                        // The acknowledge read is attempted only after the write reports no error.
                        // Because parameter is then replaced, the retry condition below reflects
                        // the read's result.
                        if (parameter.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                        {
                            parameter = new CReadWriteParameter()
                            {
                                id = "$$BOOTLOADER_ACKNOWLEDGE_BYTE"
                            };
                            readParams(new List<CReadWriteParameter>() { parameter });
                            if (parameter.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                            {
                                u += MAX_BYTES_TO_WRITE;
                                progress = progressCalculator.calculateProgressOfIncreasedStep();
                                finishedProgressStepsCount++;
                                statusInfo.progress = progress;
                            }
                        }

                        // Any failure, whether of the write or of the acknowledge read, uses up
                        // one of the three tries.
                        if (parameter.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                            nNumberOfTries--;


                    } while (parameter.error.errorEnum != RWParameterErrorEnum.NO_ERROR && nNumberOfTries > 0);

                    if (parameter.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                    {
                        // Only OTHER_ERROR counts as a device-side failure; every other error is
                        // reported as a communication error.
                        statusInfo.errorEnum = parameter.error.errorEnum == RWParameterErrorEnum.OTHER_ERROR ?
                            EDeviceFunctionErrorEnum.DeviceFunctionFailed :
                            EDeviceFunctionErrorEnum.DeviceCommunicationError;
                        statusInfo.errorText = string.IsNullOrEmpty(parameter.error.errorText) ?
                            parameter.error.errorEnum.ToString() : parameter.error.errorText;
                        CTracer.traceError("CRenrozoWriteFirmwareDataDeviceFunction.runInternal", "Device function failed! RWParameterErrorEnum: "
                            + parameter.error.errorEnum.ToString() + " Error Text: " + parameter.error.errorText);
                        return;
                    }
                }
            }

            // Reached only when every chunk of every block was acknowledged.
            currentActionDescription = executedActionDescription;
        }
    }
}
