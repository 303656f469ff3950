/*
 * Verifies the checksum of one firmware on the device by chaining two other commands. It starts
 * the calculation with CSspChecksumCalculationStartCommand, then polls
 * CSspChecksumCalculationStatusReadingCommand until the status is no longer in progress. The final
 * status decides the outcome: success sets no error, mismatch sets a checksum error, and any other
 * value sets an invalid-status error. Failure of either sub-command, or cancellation between
 * polls, ends execute early without this method setting an error. The current index and total
 * count go to the base class for the index-of-count display texts.
 */
using System.Threading;

using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.BaseInterfacesAndTypes;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    ///<summary>
    ///represents SSP bootloader commands infrastructure can be used with one given SSP bootloader query action;
    ///it checks the checksum of one firmware
    ///</summary>
    public class CSspChecksumCheckingCommand : CSspBaseIndexOfCountBootloaderCommand
    {
        /// <summary>
        /// Status values from the bootloader's CRC status parameter; only these three are
        /// recognized, and polling continues only while the status equals INPROGRESS.
        /// </summary>
        private const byte SSP_STM32_HID_BL_SUB_CHECKSUM_CHECKING_STATUS_SUCCESS = 0;
        private const byte SSP_STM32_HID_BL_SUB_CHECKSUM_CHECKING_STATUS_MISMATCH = 1;
        private const byte SSP_STM32_HID_BL_SUB_CHECKSUM_CHECKING_STATUS_INPROGRESS = 2;

        /// <summary>
        /// Firmware index passed on to the start command; it is not used for polling, because the
        /// status read carries no index.
        /// </summary>
        private int m_nFirmwareIndex;

        public CSspChecksumCheckingCommand(IBootloaderCommandActions a_bootloaderCommandActions,
                                               int a_nFirmwareIndex,
                                               int a_nCurrentIndex,
                                               int a_nTotalCount) :
            base(a_bootloaderCommandActions, a_nCurrentIndex, a_nTotalCount)
        {
            m_nFirmwareIndex = a_nFirmwareIndex;
        }


        #region CSspBaseBootloaderCommand Members

        public override string indexOfCountActionInfoText
        {
            get { return CSspLibLanguageManager.getString("strChecksumCheckingAction");}
        }


        public override string indexOfCountExecutedInfoText
        {
            get { return CSspLibLanguageManager.getString("strChecksumCheckingExecuted"); }
        }


        public override string indexOfCountExecutingInfoText
        {
            get { return CSspLibLanguageManager.getString("strChecksumCheckingExecuting"); }
        }


        public override string id
        {
            get { return "CSspChecksumCheckingCommand"; }
        }


        protected override void execute()
        {
            #region Preconditions
            #endregion
            var sspChecksumCalculationStartCommand = new CSspChecksumCalculationStartCommand(bootloaderCommandActions,
                                                                                                        m_nFirmwareIndex);
            sspChecksumCalculationStartCommand.process();
            // The start sub-command records its own failure; returning here skips polling because
            // no calculation was started.
            if (sspChecksumCalculationStartCommand.isFailed)
            {
                return;
            }
            // One status command instance is reused for every poll, so its crcStatus always holds
            // the latest value read.
            var sspChecksumCalculationStatusReadingCommand = new CSspChecksumCalculationStatusReadingCommand(bootloaderCommandActions);
            do
            {
                // Cancellation is checked before each read, so a cancel waits at most for one read
                // plus one 100 ms sleep.
                if (this.isCancelled)
                {
                    return;
                }
                sspChecksumCalculationStatusReadingCommand.process();
                // A failed read keeps the previous crcStatus, so returning here avoids judging a
                // stale status.
                if (sspChecksumCalculationStatusReadingCommand.isFailed)
                {
                    return;
                }
                // The sleep also follows the final read, so a finished calculation still costs one
                // extra 100 ms before the result is evaluated.
                Thread.Sleep(100);// we do not use CTimingSettings.SinglePolling, as we want to wait less if the process (checking flash contents hashing) is finished earlier;
            }
            while (sspChecksumCalculationStatusReadingCommand.crcStatus == SSP_STM32_HID_BL_SUB_CHECKSUM_CHECKING_STATUS_INPROGRESS);
            switch (sspChecksumCalculationStatusReadingCommand.crcStatus)
            {
            case SSP_STM32_HID_BL_SUB_CHECKSUM_CHECKING_STATUS_SUCCESS :
                break;
            case SSP_STM32_HID_BL_SUB_CHECKSUM_CHECKING_STATUS_MISMATCH :
                errorEnum = EDeviceFunctionErrorEnum.SSP_BOOTLOADER_CHECKSUM_ERROR;
                setError(CSspLibLanguageManager.getString("strChecksumError"));    
                break;
            // Any status other than 0, 1 or 2 lands here; e.g. a status of 3 leaves the loop at
            // once and is reported as an invalid status.
            default :
                errorEnum = EDeviceFunctionErrorEnum.SSP_BOOTLOADER_CHECKSUM_INVALID_STATUS_ERROR;
                setError(CSspLibLanguageManager.getString("strUnknownChecksumStatus"));    
                break;
            }
        }
        #endregion
    }
}
