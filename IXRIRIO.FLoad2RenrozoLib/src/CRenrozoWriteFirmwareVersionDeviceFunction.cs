/*
 * Sends a firmware version and sub-version to the device through a bootloader parameter, then
 * reads the same parameter back. The two ushorts form a 4-byte buffer, written with up to three
 * attempts, and each attempt checks for cancellation first. A clean read-back returns at once.
 * Progress is fixed at two steps: one is counted on entry and one in the finally block. The
 * finally block runs on every return path and sets the executed description, even after an error
 * or cancellation. A version of zero sends nothing and sets no error.
 */
using IXRIRIO.Common;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.BaseInterfacesAndTypes;
using System;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
    public class CRenrozoWriteFirmwareVersionDeviceFunction : CBaseDeviceFunction
    {
        ushort m_nFirmwareSubVersion;
        ushort m_nFirmwareVersion;

        public CRenrozoWriteFirmwareVersionDeviceFunction(
            ushort a_nFirmwareVersion,
            ushort a_nFirmwareSubVersion)
        {
            m_nFirmwareVersion = a_nFirmwareVersion;
            m_nFirmwareSubVersion = a_nFirmwareSubVersion;

            totalProgressStepsCount = 2;
        }

        internal override string currentActionDescription { get; set; }

        internal override string executedActionDescription
        {
            get { return CRenrozoLibLanguageManager.getString("CRenrozoWriteFirmwareVersionDeviceFunctionSuccessText"); }
        }

        internal override string executingActionDescription
        {
            get { return CRenrozoLibLanguageManager.getString("CRenrozoWriteFirmwareVersionDeviceFunctionActionText"); }
        }

        public override string name
        {
            get { return "CRenrozoWriteFirmwareVersionDeviceFunction"; }
        }

        protected override void runInternal()
        {
            currentActionDescription = executingActionDescription;
            // Progress jumps straight to halfway, matching the first of the two steps counted on
            // the next line.
            statusInfo.progress = 50;

            finishedProgressStepsCount++;

            try
            {
                if (m_nFirmwareVersion != 0)
                {
                    // Version bytes come first, then sub-version bytes, each two bytes in
                    // BitConverter's machine byte order, giving four bytes in all.
                    byte[] nVersionArray = BitConverter.GetBytes(m_nFirmwareVersion);
                    byte[] nSubVersionArray = BitConverter.GetBytes(m_nFirmwareSubVersion);
                    byte[] nVersionBuffer = new byte[nVersionArray.Length + nSubVersionArray.Length];

                    Array.Copy(nVersionArray, nVersionBuffer, nVersionArray.Length);
                    Array.Copy(nSubVersionArray, 0, nVersionBuffer, nVersionArray.Length, nSubVersionArray.Length);

                    CReadWriteParameter parameter;
                    int nNumberOfTries = 3;
                    do
                    {
                        // Cancellation is checked at the start of every attempt, so a retry can
                        // still be stopped.
                        if (isCancelled)
                        {
                            statusInfo.errorEnum = EDeviceFunctionErrorEnum.CanceledByUser;
                            return;
                        }

                        parameter = new CReadWriteParameter()
                        {
                            id = "$$BOOTLOADER_20_FW_VERSION",
                            data = CHexEncoding.getString(nVersionBuffer)
                        };
                        writeParams(new List<CReadWriteParameter>() { parameter });

                        if (parameter.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                        {
                            // The read-back uses the same id. Success is judged by its error
                            // status alone, not by comparing the returned data with what was
                            // written.
                            parameter = new CReadWriteParameter()
                            {
                                id = "$$BOOTLOADER_20_FW_VERSION"
                            };
                            readParams(new List<CReadWriteParameter>() { parameter });
                            if (parameter.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                            {
                                // This return still runs the finally block, which counts the
                                // second progress step.
                                return;
                            }
                        }

                        // A failed write or a failed read-back each cost one try.
                        if (parameter.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                            nNumberOfTries--;

                    } while (parameter.error.errorEnum != RWParameterErrorEnum.NO_ERROR && nNumberOfTries > 0);

                    // Reached only after all 3 attempts fail. OTHER_ERROR maps to a function
                    // failure, anything else to a communication error.
                    statusInfo.errorEnum = parameter.error.errorEnum == RWParameterErrorEnum.OTHER_ERROR ?
                        EDeviceFunctionErrorEnum.DeviceFunctionFailed : 
                        EDeviceFunctionErrorEnum.DeviceCommunicationError;
                    statusInfo.errorText = string.IsNullOrEmpty(parameter.error.errorText) ?
                        parameter.error.errorEnum.ToString() : parameter.error.errorText;
                }
            }
            finally
            {
                finishedProgressStepsCount++;
                currentActionDescription = executedActionDescription;
            }
        }
    }
}
