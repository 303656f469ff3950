/*
 * Asks the bootloader to validate the firmware by sending a start-validation command and then
 * reading an acknowledge byte, retrying the pair up to three times. Any read without error counts
 * as success; the byte's value is not inspected. After three failures the run sets a password
 * error for WRITE_PROTECTED and a communication error otherwise.
 */
namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
    using BaseInterfacesAndTypes;
    using FLoad2BaseLib;
    using FLoad2BaseLib.DeviceFunctionsImplementation;
    using System.Collections.Generic;

    public class CRenrozoValidateFirmwareDeviceFunction : CBaseDeviceFunction
    {
        public CRenrozoValidateFirmwareDeviceFunction()
        {
            // Two steps: one counted on entry and the other in the finally block. Both are counted
            // on success, failure and cancel alike, so a parent's combined progress moves past
            // this child.
            totalProgressStepsCount = 2;
        }

        internal override string currentActionDescription { get; set; }

        internal override string executedActionDescription
        {
            get
            {
                return CRenrozoLibLanguageManager.getString("CRenrozoValidateFirmwareDeviceFunctionSuccessText");
            }
        }

        internal override string executingActionDescription
        {
            get
            {
                return CRenrozoLibLanguageManager.getString("CRenrozoValidateFirmwareDeviceFunctionActionText");
            }
        }

        public override string name
        {
            get
            {
                return "CRenrozoValidateFirmwareDeviceFunction";
            }
        }

        protected override void runInternal()
        {
            currentActionDescription = executingActionDescription;
            statusInfo.progress = 50;
            ++finishedProgressStepsCount;

            try
            {
                CReadWriteParameter parameterInfo;
                int nNumRetries = 0x03;

                do
                {
                    if (isCancelled == true)
                    {
                        statusInfo.errorEnum = EDeviceFunctionErrorEnum.commandInterruptionErrorEnum;
                        return;
                    }

                    parameterInfo = new CReadWriteParameter { id = "$$BOOTLOADER_03_START_VALIDATION" };
                    writeParams(new List<CReadWriteParameter> { parameterInfo });

                    if (parameterInfo.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                    {
                        parameterInfo = new CReadWriteParameter { id = "$$BOOTLOADER_ACKNOWLEDGE_BYTE" };
                        readParams(new List<CReadWriteParameter> { parameterInfo });

                        // Returning here still runs the finally block, which counts the second
                        // step.
                        if (parameterInfo.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                        {
                            return;
                        }
                    }

                    if (parameterInfo.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                    {
                        --nNumRetries;
                    }
                }
                while (parameterInfo.error.errorEnum != RWParameterErrorEnum.NO_ERROR && nNumRetries > 0);

                statusInfo.errorEnum =
                    (parameterInfo.error.errorEnum == RWParameterErrorEnum.WRITE_PROTECTED) ?
                    EDeviceFunctionErrorEnum.passwordErrorEnum :
                    EDeviceFunctionErrorEnum.communicationErrorEnum;

                statusInfo.errorText = string.IsNullOrEmpty(parameterInfo.error.errorText)
                    ? parameterInfo.error.errorEnum.ToString() : parameterInfo.error.errorText;
            }
            finally
            {
                // Runs on every exit, so the finished text is set even when validation failed.
                ++finishedProgressStepsCount;
                currentActionDescription = executedActionDescription;
            }
        }
    }
}
