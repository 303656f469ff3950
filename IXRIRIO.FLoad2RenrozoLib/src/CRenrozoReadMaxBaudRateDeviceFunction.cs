/*
 * Writes the requested baud rate to the bootloader and reads back the rate the device reports,
 * retrying the pair up to three times. The result is the rate read back, or 0 when the device
 * answers with no data or with "90". Only a failure after all retries sets an error.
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

    public class CRenrozoReadMaxBaudRateDeviceFunction : CBaseResultDeviceFunction<int>
    {
        /// <summary>
        /// Rate requested from the device, set by the constructor.
        /// </summary>
        private int m_nMaxBaudRate;

        internal override string currentActionDescription { get; set; } = string.Empty;

        internal override string executedActionDescription { get; } = string.Empty;

        internal override string executingActionDescription { get; } = string.Empty;

        public CRenrozoReadMaxBaudRateDeviceFunction(int a_nMaxBaudRate)
        {
            m_nMaxBaudRate = a_nMaxBaudRate;
        }

        public override string name
        {
            get
            {
                return "CRenrozoReadMaxBaudRateDeviceFunction";
            }
        }

        protected override void runInternal()
        {
            result = 0;

            statusInfo.progress = 50;

            CReadWriteParameter parameterInfo;
            int nNumRetries = 0x03;

            do
            {
                if (isCancelled == true)
                {
                    statusInfo.errorEnum = EDeviceFunctionErrorEnum.commandInterruptionErrorEnum;
                    return;
                }

                // The rate is sent as hex text of its four bytes in the machine's byte order. On a
                // little-endian machine, 115200 (0x0001C200) goes out as the bytes 00 C2 01 00.
                parameterInfo = new CReadWriteParameter 
                { id = "$$BOOTLOADER_21_BAUD_RATE", data = CHexEncoding.getString(BitConverter.GetBytes(m_nMaxBaudRate))}; 
                
                writeParams(new List<CReadWriteParameter> { parameterInfo });

                if (parameterInfo.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                {
                    // The same parameter id is read back, so the result is the device's answer,
                    // not the requested value.
                    parameterInfo = new CReadWriteParameter { id = "$$BOOTLOADER_21_BAUD_RATE" };
                    readParams(new List<CReadWriteParameter> { parameterInfo });

                    if (parameterInfo.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                    {
                        if (string.IsNullOrEmpty(parameterInfo.data) == false)
                        {
                            //if the processor firmware did not suppoort setting and reading the baud rates, RENROZO 
                            //returns true, but responds with string "90" for the parameter value
                            if (parameterInfo.data == "90")
                            {
                                // The result stays 0 and no error is set, so callers see 0 for
                                // firmware without this feature.
                                return;
                            }

                            result = BitConverter.ToInt32(CHexEncoding.getBytes(parameterInfo.data), 0);
                        }

                        return;
                    }
                }

                if (parameterInfo.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                {
                    --nNumRetries;
                }
            }
            while (parameterInfo.error.errorEnum != RWParameterErrorEnum.NO_ERROR && nNumRetries > 0);

            // Reached only after three failed attempts; WRITE_PROTECTED maps to a password error
            // and anything else to a communication error.
            statusInfo.errorEnum =
                (parameterInfo.error.errorEnum == RWParameterErrorEnum.WRITE_PROTECTED) ?
                EDeviceFunctionErrorEnum.passwordErrorEnum :
                EDeviceFunctionErrorEnum.communicationErrorEnum;

            statusInfo.errorText = string.IsNullOrEmpty(parameterInfo.error.errorText)
                ? parameterInfo.error.errorEnum.ToString() : parameterInfo.error.errorText;
        }
    }
}
