/*
 * Reads the firmware version from the bootloader as text by sending a start command and then
 * reading the version, retrying the pair up to three times. Once a read succeeds the run ends;
 * result stays null when the device reports no version. Only a failure after all retries sets an
 * error.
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

    public class CRenrozoReadFirmwareVersionDeviceFunction : CBaseResultDeviceFunction<string>
    {
        #region Internal Properties

        internal override string currentActionDescription { get; set; } = string.Empty;

        internal override string executedActionDescription { get; } = string.Empty;

        internal override string executingActionDescription { get; } = string.Empty;

        #endregion

        #region Public Properties

        public override string name
        {
            get
            {
                return "CRenrozoReadFirmwareVersionDeviceFunction";
            }
        }

        #endregion

        #region Protected Methods

        protected override void runInternal()
        {            
            statusInfo.progress = 50;
            result = null;

            CReadWriteParameter parameterInfo;
            // Three attempts, and only attempts that end in an error use one up.
            int nNumRetries = 0x03;

            do
            {
                if (isCancelled == true)
                {
                    statusInfo.errorEnum = EDeviceFunctionErrorEnum.commandInterruptionErrorEnum;
                    return;
                }

                parameterInfo = new CReadWriteParameter { id = "$$BOOTLOADER_20_START_FW_VERSION" };
                writeParams(new List<CReadWriteParameter> { parameterInfo });

                if (parameterInfo.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                {
                    parameterInfo = new CReadWriteParameter { id = "$$BOOTLOADER_20_FW_VERSION" };
                    readParams(new List<CReadWriteParameter> { parameterInfo });

                    if (parameterInfo.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                    {
                        //if the processor firmware did not suppoort reading the version, RENROZO 
                        //returns true, but responds with string "90" for the parameter value
                        if (string.IsNullOrEmpty(parameterInfo.data) == false && parameterInfo.data != "90")
                        {
                            // The major version is the first two bytes and the minor version the
                            // next two, in the machine's byte order. On a little-endian machine
                            // the bytes 01 00 02 00 give major 1 and minor 2.
                            byte[] versionDataBytes = CHexEncoding.getBytes(parameterInfo.data);

                            ushort nMajorVersion = BitConverter.ToUInt16(versionDataBytes, 0);
                            ushort nMinorVersion = BitConverter.ToUInt16(versionDataBytes, 2);                            

                            //QQ this is a workaround for an inconsistency in the RENROZO firmwares:
                            //The !MTB_UPDATE firmware returns the version as 0xFFFFFFFF but the 
                            //!HID_UPDATE firmware returns 0xFFFF.
                            if (nMajorVersion != 0xFFFF)
                            {
                                result = CVersionFormatter.getVersionText(nMajorVersion, nMinorVersion);
                            }
                        }

                        // A successful read ends the run with no error set, with or without a
                        // result. A null result here means the version is unknown, not that
                        // reading failed.
                        return;
                    }
                }

                if (parameterInfo.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                {
                    --nNumRetries;
                }
            }
            while (parameterInfo.error.errorEnum != RWParameterErrorEnum.NO_ERROR && nNumRetries > 0);

            // Reached only after the retries run out; WRITE_PROTECTED becomes a password error and
            // anything else a communication error.
            statusInfo.errorEnum =
                (parameterInfo.error.errorEnum == RWParameterErrorEnum.WRITE_PROTECTED) ?
                EDeviceFunctionErrorEnum.passwordErrorEnum :
                EDeviceFunctionErrorEnum.communicationErrorEnum;

            statusInfo.errorText = string.IsNullOrEmpty(parameterInfo.error.errorText)
                ? parameterInfo.error.errorEnum.ToString() : parameterInfo.error.errorText;
        }
        #endregion
    }
}
