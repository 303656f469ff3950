/*
 * Reads one status byte from the bootloader reporting the progress of a checksum calculation
 * started earlier. Each execute issues a single read and stores the parsed byte. Callers that need
 * the final result run it repeatedly until the status changes, as CSspChecksumCheckingCommand
 * does. A read error goes to the base class error handling and leaves crcStatus unchanged.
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
    ///it reads the checksum calculation status
    ///</summary>
    public class CSspChecksumCalculationStatusReadingCommand : CSspBaseBootloaderCommand
    {
        public CSspChecksumCalculationStatusReadingCommand(IBootloaderCommandActions a_bootloaderCommandActions) :
            base(a_bootloaderCommandActions)
        {
        }


        #region CSspBaseBootloaderCommand Members

        public override string actionInfoText
        {
            get { return CSspLibLanguageManager.getString("strChecksumCalculationStatusReadingAction");}
        }


        public override string executedInfoText
        {
            get { return CSspLibLanguageManager.getString("strChecksumCalculationStatusReadingExecuted"); }
        }


        public override string executingInfoText
        {
            get { return CSspLibLanguageManager.getString("strChecksumCalculationStatusReadingExecuting"); }
        }


        public override string id
        {
            get { return "CSspChecksumCalculationStatusReadingCommand"; }
        }


        protected override void execute()
        {
            #region Preconditions
            #endregion
            var parameter = new CReadWriteParameter()
            {
                id = "$$BOOTLOADER_219_CRC_STATUS",
            }
            ;
            bootloaderCommandActions.readParameters(new List<CReadWriteParameter>() {parameter});
            if (parameter.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
            {
                // byte.Parse expects decimal text from 0 to 255; anything else, or null data,
                // throws out of execute.
                crcStatus = byte.Parse(parameter.data);
            }
            else
            {
                handleParameterError(parameter);
            }
        }
        #endregion


        /// <summary>
        /// Last status read successfully, 0 on a new instance. CSspChecksumCheckingCommand treats 0
        /// as success, 1 as mismatch and 2 as in progress.
        /// </summary>
        public byte crcStatus
        {
            get;
            private set;
        }
    }
}
