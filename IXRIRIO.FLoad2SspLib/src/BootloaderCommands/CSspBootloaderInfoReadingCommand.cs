using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.BaseInterfacesAndTypes;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    ///<summary>
    ///represents SSP bootloader commands infrastructure can be used with one given SSP bootloader query action;
    ///it requests identification
    ///</summary>
    public class CSspBootloaderInfoReadingCommand : CSspBaseBootloaderCommand
    {
        /// <summary>
        /// Tag names under which the identity values are exposed; they are not the parameter ids
        /// sent to the bootloader.
        /// </summary>
        public const string SSP_DEVICE_TYPE_TAG = "SSPDeviceType";
        public const string DEVICE_MODEL_TAG = "DeviceModel";
        public const string CPU_TYPE_TAG = "CPUType";
        public const string DEVICE_TYPE_TAG = "DeviceType";
        public const string START_ADDRESS_TAG = "StartAddress";
        public const string END_ADDRESS_TAG = "EndAddress";
        public const string PAGE_SIZE_TAG = "PageSize";
        public const string SSP_DATA_LENGTH_TAG = "SSPDataLength";
        public const string ENCRYPTION_TAG = "Encryption";
        public const string CRC_ALGORITHM_TAG = "CRCAlgorithm";
        /// <summary>
        /// Each index is the position of that value in m_readWriteParameters, so the list below
        /// must keep exactly this order; moving an entry silently swaps the parsed fields.
        /// </summary>
        private const int CPU_TYPE_INDEX = 0;
        private const int CRC_ALGORITHM_INDEX = 1;
        private const int DEVICE_MODEL_INDEX = 2;
        private const int DEVICE_TYPE_INDEX = 3;
        private const int ENCRYPTION_INDEX = 4;
        private const int END_ADDRESS_INDEX = 5;
        private const int PAGE_SIZE_INDEX = 6;
        private const int SSP_DATA_LENGTH_INDEX = 7;
        private const int SSP_DEVICE_TYPE_INDEX = 8;
        private const int START_ADDRESS_INDEX = 9;

        /// <summary>
        /// Kept between executions and refilled with fresh objects each time, so no error or data
        /// from a previous read leaks into the next one.
        /// </summary>
        private List<CReadWriteParameter> m_readWriteParameters;


        public CSspBootloaderInfoReadingCommand(IBootloaderCommandActions a_bootloaderCommandActions) :
            base(a_bootloaderCommandActions)
        {
        }


        #region CSspBaseBootloaderCommand Members

        public override string actionInfoText
        {
            get { return CSspLibLanguageManager.getString("strBootloaderIdentificationAction"); }
        }


        public override string executedInfoText
        {
            get { return CSspLibLanguageManager.getString("strBootloaderIdentificationExecuted"); }
        }


        public override string executingInfoText
        {
            get { return CSspLibLanguageManager.getString("strBootloaderIdentificationExecuting"); }
        }


        public override string id
        {
            get { return "CSspBootloaderInfoReadingCommand"; }
        }


        /// <summary>
        /// Reads all identity parameters in one request and builds bootloaderInfo only when the
        /// device type came back without error and non-empty; otherwise bootloaderInfo stays null
        /// and no error is set here.
        /// </summary>
        protected override void execute()
        {
            #region Preconditions

            #endregion
            CTracer.traceMethodBegin("CSspBootloaderInfoReadingCommand.execute");
            try
            {
                // Cleared first so a failed or partial read never leaves the previous device's
                // info visible.
                bootloaderInfo = null;

                if (m_readWriteParameters == null)
                {
                    // The list order must match the *_INDEX constants above: CPU type at 0 through
                    // start address at 9.
                    m_readWriteParameters = new List<CReadWriteParameter>()
                    {
                        new CReadWriteParameter()
                        { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                            id = "$$BOOTLOADER_216_CPU_TYPE",
                        },
                        new CReadWriteParameter()
                        { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                            id = "$$BOOTLOADER_216_CRC_ALGORITHM",
                        },
                        new CReadWriteParameter()
                        { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                            id = "$$BOOTLOADER_216_DEVICE_MODEL",
                        },
                        new CReadWriteParameter()
                        { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                            id = "$$BOOTLOADER_216_DEVICE_TYPE",
                        },
                        new CReadWriteParameter()
                        { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                            id = "$$BOOTLOADER_216_ENCRYPTION",
                        },
                        new CReadWriteParameter()
                        { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                            id = "$$BOOTLOADER_216_END_ADDR",
                        },
                        new CReadWriteParameter()
                        { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                            id = "$$BOOTLOADER_216_PAGE_SIZE",
                        },
                        new CReadWriteParameter()
                        { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                            id = "$$BOOTLOADER_216_SSP_DATA_LENGTH",
                        },
                        new CReadWriteParameter()
                        { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                            id = "$$BOOTLOADER_216_SSP_DEVICE_TYPE",
                        },
                        new CReadWriteParameter()
                        { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                            id = "$$BOOTLOADER_216_START_ADDR",
                        },
                    };
                }
                else
                {
                    // Each slot is replaced, not cleared, so the error and data of the last read
                    // are discarded.
                    m_readWriteParameters[CPU_TYPE_INDEX] = new CReadWriteParameter()
                    { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                        id = "$$BOOTLOADER_216_CPU_TYPE",
                    };
                    m_readWriteParameters[CRC_ALGORITHM_INDEX] = new CReadWriteParameter()
                    { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                        id = "$$BOOTLOADER_216_CRC_ALGORITHM",
                    };
                    m_readWriteParameters[DEVICE_MODEL_INDEX] = new CReadWriteParameter()
                    { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                        id = "$$BOOTLOADER_216_DEVICE_MODEL",
                    };
                    m_readWriteParameters[DEVICE_TYPE_INDEX] = new CReadWriteParameter()
                    { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                        id = "$$BOOTLOADER_216_DEVICE_TYPE",
                    };
                    m_readWriteParameters[ENCRYPTION_INDEX] = new CReadWriteParameter()
                    { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                        id = "$$BOOTLOADER_216_ENCRYPTION",
                    };
                    m_readWriteParameters[END_ADDRESS_INDEX] = new CReadWriteParameter()
                    { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                        id = "$$BOOTLOADER_216_END_ADDR",
                    };
                    m_readWriteParameters[PAGE_SIZE_INDEX] = new CReadWriteParameter()
                    { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                        id = "$$BOOTLOADER_216_PAGE_SIZE",
                    };
                    m_readWriteParameters[SSP_DATA_LENGTH_INDEX] = new CReadWriteParameter()
                    { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                        id = "$$BOOTLOADER_216_SSP_DATA_LENGTH",
                    };
                    m_readWriteParameters[SSP_DEVICE_TYPE_INDEX] = new CReadWriteParameter()
                    { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                        id = "$$BOOTLOADER_216_SSP_DEVICE_TYPE",
                    };
                    m_readWriteParameters[START_ADDRESS_INDEX] = new CReadWriteParameter()
                    { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                        id = "$$BOOTLOADER_216_START_ADDR",
                    };
                }
                // One call fills data and error on every entry of the list in place.
                bootloaderCommandActions.readParameters(m_readWriteParameters);
                // Only the device type's error is checked; it serves as the sign that the whole
                // identity read succeeded.
                var parameter = m_readWriteParameters[DEVICE_TYPE_INDEX];
                if (parameter.error.errorEnum == RWParameterErrorEnum.NO_ERROR && !string.IsNullOrEmpty(parameter.data))
                {
                    // uint.Parse and int.Parse throw on empty or non-numeric data for the
                    // addresses, data length or page size, even when the device type was valid.
                    bootloaderInfo = new CSspBootloaderInfo(parameter.data,
                                                                 m_readWriteParameters[CPU_TYPE_INDEX].data,
                                                                 uint.Parse(m_readWriteParameters[START_ADDRESS_INDEX].data),
                                                                 uint.Parse(m_readWriteParameters[END_ADDRESS_INDEX].data),
                                                                 m_readWriteParameters[SSP_DEVICE_TYPE_INDEX].data,
                                                                 int.Parse(m_readWriteParameters[SSP_DATA_LENGTH_INDEX].data),
                                                                 int.Parse(m_readWriteParameters[PAGE_SIZE_INDEX].data),
                                                                 m_readWriteParameters[DEVICE_MODEL_INDEX].data,
                                                                 m_readWriteParameters[CRC_ALGORITHM_INDEX].data,
                                                                 m_readWriteParameters[ENCRYPTION_INDEX].data);
                }
            }
            finally
            {
                CTracer.traceMethodEnd("CSspBootloaderInfoReadingCommand.execute");
            }
        }
        #endregion


        public CSspBootloaderInfo bootloaderInfo
        {
            get;
            private set;
        }
    }
}
