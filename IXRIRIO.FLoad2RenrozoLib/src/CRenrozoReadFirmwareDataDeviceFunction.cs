/*
 * Reads a device memory range into a buffer in chunks of at most 120 bytes. For each chunk it
 * sends the start address and byte count and then reads the data back, retrying each chunk up to
 * three times. Once the whole range is read, it has the device compute a checksum over the same
 * range and compares it with a local checksum of the buffer. Only on a match does the result
 * become a hex data block at the start address. Cancellation is checked before each chunk.
 */
namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
    using BaseInterfacesAndTypes;
    using FLoad2BaseLib;
    using FLoad2BaseLib.DeviceFunctionsImplementation;
    using FLoad2BaseLib.HexDataComponents;
    using IXRIRIO.Common;
    using System;
    using System.Collections.Generic;

    public class CRenrozoReadFirmwareDataDeviceFunction : CBaseResultDeviceFunction<CHexDataBlock>
    {
        /// <summary>
        /// Largest chunk per request: 0x78, which is 120 bytes.
        /// </summary>
        private const byte MAX_BYTES_TO_READ = 0x78;

        /// <summary>
        /// Inclusive end of the range that is read.
        /// </summary>
        private uint m_nDeviceEndAddress;

        private uint m_nDeviceStartAddress;

        public CRenrozoReadFirmwareDataDeviceFunction(uint a_nDeviceStartAddress, uint a_nDeviceEndAddress)
        {
            m_nDeviceStartAddress = a_nDeviceStartAddress;
            m_nDeviceEndAddress = a_nDeviceEndAddress;
        }

        internal override string currentActionDescription { get; set; }

        internal override string executedActionDescription
        {
            get
            {
                return CRenrozoLibLanguageManager.getString("CRenrozoReadFirmwareDataDeviceFunctionSuccessText");
            }
        }

        internal override string executingActionDescription
        {
            get
            {
                return CRenrozoLibLanguageManager.getString("CRenrozoReadFirmwareDataDeviceFunctionActionText");
            }
        }

        public override string name
        {
            get
            {
                return "CRenrozoReadFirmwareDataDeviceFunction";
            }
        }

        protected override void runInternal()
        {
            currentActionDescription = executingActionDescription;
            statusInfo.progress = 0;

            result = null;

            if (isCancelled == true)
            {
                statusInfo.errorEnum = EDeviceFunctionErrorEnum.commandInterruptionErrorEnum;
                return;
            }

            // Start address + number of bytes to read
            int nLength = (int)(m_nDeviceEndAddress - m_nDeviceStartAddress) + 1;

            // Progress
            byte nPercentage = 0x00;
            // Progress steps are the number of full 120-byte chunks, counted by integer division.
            CProgressCalculator progressCalculator = new CProgressCalculator(nLength / MAX_BYTES_TO_READ, true);

            // The range is inclusive: start 0x1000 and end 0x10FF give 256 bytes, read as chunks
            // of 120, 120 and 16.
            byte[] byBuffer = new byte[nLength];

            CReadWriteParameter parameterInfo;

            int nBytesRead = 0x00;
            uint nCurrentTargetAddress = m_nDeviceStartAddress;

            while (nBytesRead < nLength)
            {
                if (isCancelled == true)
                {
                    statusInfo.errorEnum = EDeviceFunctionErrorEnum.commandInterruptionErrorEnum;
                    return;
                }

                // Each chunk is the smaller of 120 and the bytes left, so the cast to byte cannot
                // overflow.
                int a_nBytesLeft = nLength - nBytesRead;
                byte nBytesToRead;

                if (a_nBytesLeft > MAX_BYTES_TO_READ)
                {
                    nBytesToRead = MAX_BYTES_TO_READ;
                }
                else
                {
                    nBytesToRead = (byte)a_nBytesLeft;
                }

                // The retry count restarts for every chunk, so three failures in a row on one
                // chunk end the run.
                int nNumRetries = 0x03;

                do
                {
                    // The request data is the address bytes as hex text, followed by the byte
                    // count as hex text.
                    parameterInfo = new CReadWriteParameter
                    {
                        id = "$$BOOTLOADER_08_START_READ_FIRMWARE_DATA",
                        data = CHexEncoding.getString(BitConverter.GetBytes(nCurrentTargetAddress)) + String.Format("{0:X}", nBytesToRead)
                    };

                    writeParams(new List<CReadWriteParameter> { parameterInfo });

                    if (parameterInfo.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                    {
                        parameterInfo = new CReadWriteParameter { id = "$$BOOTLOADER_08_READ_FIRMWARE_DATA" };
                        readParams(new List<CReadWriteParameter> { parameterInfo });

                        if (parameterInfo.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                        {
                            //the first six bytes are the repeated address and lenght information
                            Array.Copy(CHexEncoding.getBytes(parameterInfo.data), 6, byBuffer, nCurrentTargetAddress - m_nDeviceStartAddress, nBytesToRead);
                            
                            // The reply data is copied from offset 6 into the buffer at the
                            // chunk's offset from the start address. Address and count advance
                            // only after a successful read, so a retry repeats the same chunk.
                            nBytesRead += nBytesToRead;

                            nCurrentTargetAddress += nBytesToRead;

                            // Progress
                            nPercentage = progressCalculator.calculateProgressOfIncreasedStep();
                            statusInfo.progress = nPercentage;
                        }
                    }

                    if (parameterInfo.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                    {
                        --nNumRetries;
                    }
                }
                while (parameterInfo.error.errorEnum != RWParameterErrorEnum.NO_ERROR && nNumRetries > 0);

                // After the retries run out, WRITE_PROTECTED becomes a password error and any
                // other failure a communication error. The device's error text is preferred over
                // the enum name.
                if (parameterInfo.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                {
                    statusInfo.errorEnum =
                        (parameterInfo.error.errorEnum == RWParameterErrorEnum.WRITE_PROTECTED) ? 
                        EDeviceFunctionErrorEnum.passwordErrorEnum :
                        EDeviceFunctionErrorEnum.communicationErrorEnum;

                    statusInfo.errorText = string.IsNullOrEmpty(parameterInfo.error.errorText)
                        ? parameterInfo.error.errorEnum.ToString() : parameterInfo.error.errorText;

                    return;
                }
            }

            // The device computes its checksum over the same inclusive range, so it can be
            // compared with the bytes just read.
            CRenrozoCalculateChecksumDeviceFunction calculateChecksumDeviceFunction =
                new CRenrozoCalculateChecksumDeviceFunction(m_nDeviceStartAddress, m_nDeviceEndAddress);

            if (runFunctionAndWait(calculateChecksumDeviceFunction) == true)
            {
                ushort nChecksum = CRenrozoChecksum.calculate(byBuffer);

                // A mismatch leaves result null and sets a checksum error.
                if (Convert.ToUInt16(calculateChecksumDeviceFunction.result) != nChecksum)
                {
                    statusInfo.errorEnum = EDeviceFunctionErrorEnum.checksumErrorEnum;
                    
                    return;
                }

                result = new CHexDataBlock(m_nDeviceStartAddress, byBuffer);

                currentActionDescription = executedActionDescription;
            }
            else
            {
                // Any failure of the checksum child is reported as a communication error, whatever
                // its own error was.
                statusInfo.errorEnum = EDeviceFunctionErrorEnum.communicationErrorEnum;
            }
        }
    }
}
