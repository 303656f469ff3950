/*
 * Erases the chip by writing a clear-all parameter to the bootloader with no data value. On
 * success it immediately runs CSspEntireFirmwareDescriptionsReadingCommand, so the firmware
 * descriptions are read again after erasing. A failed write goes to the base class error handling
 * and skips the re-read. Tracing brackets the whole execute in try/finally, so the end is logged
 * even when an exception escapes.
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
    ///it erases the chip
    ///</summary>
    public class CSspChipErasingCommand : CSspBaseBootloaderCommand
    {
        public CSspChipErasingCommand(IBootloaderCommandActions a_bootloaderCommandActions ) :
            base(a_bootloaderCommandActions)
        {
        }


        #region CSspBaseBootloaderCommand Members

        public override string actionInfoText
        {
            get { return CSspLibLanguageManager.getString("strChipErasingAction");}
        }


        public override string executedInfoText
        {
            get { return CSspLibLanguageManager.getString("strChipErasingExecuted"); }
        }


        public override string executingInfoText
        {
            get { return CSspLibLanguageManager.getString("strChipErasingExecuting"); }
        }


        public override string id
        {
            get { return "CSspChipErasingCommand"; }
        }


        protected override void execute()
        {
            #region Preconditions
            #endregion
            CTracer.traceMethodBegin("CSspChipErasingCommand.execute");
            try 
            {
                // Only the parameter id is set; the clear-all write carries no data.
                var parameter = new CReadWriteParameter()
                { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                    id = "$$BOOTLOADER_216_CLEAR_ALL",
                }
                ;
                bootloaderCommandActions.writeParameters(new List<CReadWriteParameter>() {parameter});
                if (parameter.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                {
                    // The sub-command's repository and outcome are discarded; this method does not
                    // check whether the re-read succeeded.
                    new CSspEntireFirmwareDescriptionsReadingCommand(bootloaderCommandActions).process(); // also deletes data from a bootloader info header;
                }
                else
                {
                    // On a failed erase the descriptions are not re-read, so any cached
                    // description data stays as it was.
                    handleParameterError(parameter);
                }

            }
            finally
            {
                CTracer.traceMethodEnd("CSspChipErasingCommand.execute");
            }
        }
        #endregion
    }
}
