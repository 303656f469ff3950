/*
 * Sends the bootloader start-application parameter with writeParams, trying up to three times, and
 * maps the last failure onto statusInfo. The loop ends when a write succeeds, on cancellation, or
 * when no attempts remain. Only the path where all attempts fail reaches the error mapping and the
 * executed-action text.
 */
namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
    using BaseInterfacesAndTypes;
    using FLoad2BaseLib;
    using FLoad2BaseLib.DeviceFunctionsImplementation;
    using System.Collections.Generic;

    /// <summary>
    /// Sends the start-application command. No reply is read; a successful write ends the run.
    /// </summary>
    public class CRenrozoStartApplicationDeviceFunction : CBaseDeviceFunction
    {
        internal override string currentActionDescription { get; set; }

        internal override string executedActionDescription
        {
            get
            {
                return CRenrozoLibLanguageManager.getString("CRenrozoStartApplicationDeviceFunctionSuccessText");
            }
        }

        internal override string executingActionDescription
        {
            get
            {
                return CRenrozoLibLanguageManager.getString("CRenrozoStartApplicationDeviceFunctionActionText");
            }
        }

        public override string name
        {
            get
            {
                return "CRenrozoStartApplicationDeviceFunction";
            }
        }

        protected override void runInternal()
        {
            // The action text is shown while the attempts run.
            currentActionDescription = executingActionDescription;
            statusInfo.progress = 50;

            CReadWriteParameter parameterInfo;
            // Three attempts. Cancellation is checked before each one.
            int nNumRetries = 0x03;

            do
            {
                if (isCancelled == true)
                {
                    statusInfo.errorEnum = EDeviceFunctionErrorEnum.commandInterruptionErrorEnum;
                    // Returning here skips the error mapping below, so the status reports an
                    // interruption rather than a communication error.
                    return;
                }

                parameterInfo = new CReadWriteParameter { id = "$$BOOTLOADER_07_START_APPLICATION" };
                writeParams(new List<CReadWriteParameter> { parameterInfo });

                // A successful write returns at once, leaving statusInfo.errorEnum and errorText
                // unset by this run.
                if (parameterInfo.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                {
                    return;
                }

                if (parameterInfo.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                {
                    // Each failed write uses one attempt. After the third failure nNumRetries is 0
                    // and the loop ends with the failing parameter still in parameterInfo.
                    --nNumRetries;
                }
            }
            while (parameterInfo.error.errorEnum != RWParameterErrorEnum.NO_ERROR && nNumRetries > 0);

            // A password error is reported as such; every other failure counts as a communication
            // error.
            statusInfo.errorEnum =
                (parameterInfo.error.errorEnum == RWParameterErrorEnum.WRITE_PROTECTED) ?
                EDeviceFunctionErrorEnum.passwordErrorEnum :
                EDeviceFunctionErrorEnum.communicationErrorEnum;

            // errorText falls back to the enum name when the parameter carries no text of its own.
            statusInfo.errorText = string.IsNullOrEmpty(parameterInfo.error.errorText)
                ? parameterInfo.error.errorEnum.ToString() : parameterInfo.error.errorText;

            // Set only after the failure has been recorded.
            currentActionDescription = executedActionDescription;
        }
    }
}
