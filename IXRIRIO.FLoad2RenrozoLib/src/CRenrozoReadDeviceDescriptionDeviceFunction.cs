/*
 * Reads the bootloader's device description and turns it into a dictionary of bootloader string,
 * version, CPU text and start and end address, each value stored as a string. Each run first moves
 * through the password list if an earlier run found the firmware password protected. It then sends
 * the start command with the current password and reads the description reply. The password flag,
 * list and index persist across runs, so a caller re-runs the function to try the next password. A
 * timeout raises communicationErrorEvent and ends the run at once.
 */
namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
    using IXRIRIO.BaseInterfacesAndTypes;
    using IXRIRIO.FLoad2BaseLib;
    using IXRIRIO.Common;
    using IXRIRIO.Common.Diagnostics;
    using IXRIRIO.FLoad2BaseLib.DeviceFunctionsImplementation;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class CRenrozoReadDeviceDescriptionDeviceFunction : CBaseResultDeviceFunction<Dictionary<string, string>>
    {
        #region Public Constants

        /// <summary>
        /// Keys of the result dictionary; the version and both addresses are stored as decimal
        /// text.
        /// </summary>
        public const string BOOTLOADER_STRING_TAG = "BootloaderString";

        public const string BOOTLOADER_VERSION_TAG = "BootloaderVersion";

        public const string CPU_DESCRIPTION_TAG = "CPUDescription";

        public const string END_ADDRESS_TAG = "EndAddress";

        public const string START_ADDRESS_TAG = "StartAddress";

        #endregion

        #region Private Fields

        /// <summary>
        /// Set when a reply carries only one byte, meaning the firmware wants a password; cleared
        /// once a full description has been parsed.
        /// </summary>
        private bool m_bPasswordModeEnabled = false;

        /// <summary>
        /// Pairs set by setBootloaderPasswords; the Value is sent as the password and the Key is
        /// compared with the bootloader string the device returns.
        /// </summary>
        private List<KeyValuePair<string, string>> m_bootloaderPasswordsList = null;

        /// <summary>
        /// Index of the password in use; -1 means none, and it wraps back to -1 once the list is
        /// exhausted.
        /// </summary>
        private int m_nCurrentPasswordIndex = -1;

        private string m_strCurrentPassword = string.Empty;

        #endregion

        #region Public Events

        public event EventHandler communicationErrorEvent;

        #endregion

        #region Internal Properties

        internal override string currentActionDescription
        {
            get; set;
        } = string.Empty;

        internal override string executedActionDescription { get; } = string.Empty;

        internal override string executingActionDescription { get; } = string.Empty;

        #endregion

        #region Public Properties

        public override string name
        {
            get
            {
                return "CRenrozoReadDeviceDescriptionDeviceFunction";
            }
        }

        #endregion

        #region Private Methods

        private void onCommunicationErrorEvent()
        {
            if (communicationErrorEvent != null)
            {
                communicationErrorEvent(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Protected Methods

        protected override void runInternal()
        {
            statusInfo.progress = 50;
            result = null;

            // With password mode on, each run moves to the next list entry. After the last entry
            // the index returns to -1 and an empty password is sent, so the cycle starts again on
            // the following run. The password goes out as hex text of its ASCII bytes.
            if (m_bPasswordModeEnabled == true && m_bootloaderPasswordsList != null)
            {
                ++m_nCurrentPasswordIndex;

                if (m_nCurrentPasswordIndex < m_bootloaderPasswordsList.Count)
                {
                    m_strCurrentPassword = CHexEncoding.getString(new ASCIIEncoding().GetBytes(m_bootloaderPasswordsList[m_nCurrentPasswordIndex].Value));
                }
                else
                {
                    m_nCurrentPasswordIndex = -1;
                    m_strCurrentPassword = string.Empty;
                }
            }

            CReadWriteParameter parameterInfo;
            // Up to 30 attempts, and only errors other than NO_ERROR and WRITE_PROTECTED use one
            // up.
            int nNumRetries = 30;

            do
            {
                if (isCancelled == true)
                {
                    statusInfo.errorEnum = EDeviceFunctionErrorEnum.commandInterruptionErrorEnum;
                    return;
                }

                parameterInfo = new CReadWriteParameter { id = "$$BOOTLOADER_00_START_DEVICE_DESCRIPTION", data = m_strCurrentPassword };

                writeParams(new List<CReadWriteParameter> { parameterInfo });

                if (parameterInfo.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                {
                    parameterInfo = new CReadWriteParameter { id = "$$BOOTLOADER_00_DEVICE_DESCRIPTION" };
                    readParams(new List<CReadWriteParameter> { parameterInfo });

                    if (parameterInfo.error.errorEnum == RWParameterErrorEnum.NO_ERROR && string.IsNullOrEmpty(parameterInfo.data) == false)
                    {
                        // The dictionary is created before parsing, so a one-byte password reply
                        // or a bootloader mismatch still leaves a non-null, empty result.
                        result = new Dictionary<string, string>();

                        byte[] fullData = CHexEncoding.getBytes(parameterInfo.data);

                        //if only first byte is returned, this firmware is password protected
                        if (fullData.Length == 1)
                        {
                            m_bPasswordModeEnabled = true;
                        }
                        else
                        {
                            // After byte 0 the reply holds a 32-bit version at bytes 1-4, the CPU
                            // text length at byte 5 and then the CPU text, a length byte and the
                            // bootloader text, then a 32-bit start address and a 32-bit memory
                            // size, all in the machine's byte order. With a CPU length of 3 and a
                            // bootloader length of 4, the bootloader length sits at byte 9, its
                            // text at bytes 10-13, the start address at 14 and the size at 18.
                            int nBootloaderVersion = BitConverter.ToInt32(fullData, 1);

                            int nLengthOfCPUString = fullData[5];
                            string strCPU = new ASCIIEncoding().GetString(fullData, 6, nLengthOfCPUString);

                            int nLengthOfBootloaderString = fullData[6 + nLengthOfCPUString];
                            string strBootloader = new ASCIIEncoding().GetString(fullData, 7 + nLengthOfCPUString, nLengthOfBootloaderString);

                            //even if the password was not in our list, we have to update one of potentially many firmwares
                            if (m_bPasswordModeEnabled == true && m_bootloaderPasswordsList != null)
                            {
                                // When a password was needed, the bootloader string must match the
                                // Key of the password just sent. Otherwise the run ends with an
                                // empty result and the index kept, so the next run tries the next
                                // password.
                                if (m_bootloaderPasswordsList[m_nCurrentPasswordIndex].Key != strBootloader)
                                {
                                    return;
                                }
                            }

                            int startAddressPosition = 7 + nLengthOfCPUString + nLengthOfBootloaderString;
                            uint nDeviceStartAddress = BitConverter.ToUInt32(fullData, startAddressPosition);
                            uint nMemorySize = BitConverter.ToUInt32(fullData, startAddressPosition + 4);

                            result.Add(BOOTLOADER_STRING_TAG, strBootloader);
                            result.Add(BOOTLOADER_VERSION_TAG, nBootloaderVersion.ToString());
                            result.Add(CPU_DESCRIPTION_TAG, strCPU);
                            // The end address is the last byte of memory: start 0x1000 with size
                            // 0x800 gives 0x17FF, stored as "6143".
                            result.Add(END_ADDRESS_TAG, (nDeviceStartAddress + nMemorySize - 1).ToString());
                            result.Add(START_ADDRESS_TAG, nDeviceStartAddress.ToString());

                            m_bPasswordModeEnabled = false;
                        }
                    }
                }

                // Return if communication errors
                if (parameterInfo.error.errorEnum == RWParameterErrorEnum.TIMEOUT)
                {
                    // The error checked is from the last write or read made, so a timeout on
                    // either one raises the event.
                    onCommunicationErrorEvent();
                    return;
                }

                // WRITE_PROTECTED ends the loop through the loop condition without using a retry
                // and without a result.
                if (parameterInfo.error.errorEnum != RWParameterErrorEnum.NO_ERROR
                    && parameterInfo.error.errorEnum != RWParameterErrorEnum.WRITE_PROTECTED)
                {
                    --nNumRetries;

                    CTracer.traceError(parameterInfo.error.errorEnum.ToString() + "; Left Retries: " + nNumRetries.ToString(), 
                        "CRenrozoReadDeviceDescriptionDeviceFunction.runInternal");
                }

                // NO_ERROR also covers a successful read with empty data, which leaves result null
                // and still ends the loop.
                if (parameterInfo.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                {
                    break;
                }
            }
            while (parameterInfo.error.errorEnum != RWParameterErrorEnum.WRITE_PROTECTED && nNumRetries > 0);

            // When nothing was parsed, the password state resets, so the next run in password mode
            // starts from the first entry.
            if (result == null)
            {
                m_strCurrentPassword = string.Empty;
                m_nCurrentPasswordIndex = -1;
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Replacing the list also resets the index and the current password.
        /// </summary>
        internal void setBootloaderPasswords(List<KeyValuePair<string, string>> a_bootloaderPasswordsList)
        {
            m_bootloaderPasswordsList = a_bootloaderPasswordsList;
            m_strCurrentPassword = string.Empty;
            m_nCurrentPasswordIndex = -1;
        }

        #endregion
    }
}
