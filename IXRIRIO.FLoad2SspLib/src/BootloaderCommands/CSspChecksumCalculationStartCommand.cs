/*
 * Tells the bootloader to start computing the checksum of one firmware by writing the firmware
 * index to a single bootloader parameter. It only starts the calculation and does not wait for it;
 * the outcome is polled separately, as CSspChecksumCheckingCommand does with
 * CSspChecksumCalculationStatusReadingCommand. A write error is passed to the base class error
 * handling; otherwise the command yields no value.
 */
using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.BaseInterfacesAndTypes;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    ///<summary>
    ///represents SSP bootloader commands infrastructure can be used with one given SSP bootloader query action;
    ///it starts the checksum calculation of one firmware
    ///</summary>
    public class CSspChecksumCalculationStartCommand : CSspBaseBootloaderCommand
    {
        /// <summary>
        /// Index of the firmware whose checksum is requested, fixed at construction and sent
        /// unchanged on every execute.
        /// </summary>
        private int m_nFirmwareIndex;

        public CSspChecksumCalculationStartCommand(IBootloaderCommandActions a_bootloaderCommandActions, int a_nFirmwareIndex) :
            base(a_bootloaderCommandActions)
        {
            m_nFirmwareIndex = a_nFirmwareIndex;
        }


        #region CSspBaseBootloaderCommand Members

        public override string actionInfoText
        {
            get { return CSspLibLanguageManager.getString("strChecksumCalculationStartAction");}
        }


        public override string executedInfoText
        {
            get { return CSspLibLanguageManager.getString("strChecksumCalculationStartExecuted"); }
        }


        public override string executingInfoText
        {
            get { return CSspLibLanguageManager.getString("strChecksumCalculationStartExecuting"); }
        }


        public override string id
        {
            get { return "CSspChecksumCalculationStartCommand"; }
        }


        protected override void execute()
        {
            #region Preconditions
            #endregion
            var parameter = new CReadWriteParameter()
            { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                id = "$$BOOTLOADER_219_START_FIRMWARE_CRC",
                data = m_nFirmwareIndex.ToString(),
            }
            ;
            bootloaderCommandActions.writeParameters(new List<CReadWriteParameter>() {parameter});
            // Only the error state is checked, since a write returns no data to use.
            if (parameter.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
            {
                handleParameterError(parameter);
            }
        }
        #endregion
    }
}
