/*
 * Reads the bootloader version from the device and exposes it as a 16-bit number. execute builds
 * one read parameter and passes it to readParameters in a one-element list. It then either parses
 * the returned text or hands the failed parameter to the base class error handling.
 * bootloaderVersion is only meaningful after a successful execute: a failed read leaves its
 * previous value, which is 0 on a new instance. Tracing brackets execute in try/finally, so the
 * end is logged even when parsing throws.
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
    ///it reads the bootloader version
    ///</summary>
    public class CSspBootloaderVersionReadingCommand : CSspBaseBootloaderCommand
    {
        public CSspBootloaderVersionReadingCommand(IBootloaderCommandActions a_bootloaderCommandActions ) :
            base(a_bootloaderCommandActions)
        {
        }


        #region CSspBaseBootloaderCommand Members

        public override string actionInfoText
        {
            get { return CSspLibLanguageManager.getString("strBootloaderVersionReadingAction");}
        }


        public override string executedInfoText
        {
            get { return CSspLibLanguageManager.getString("strBootloaderVersionReadingExecuted"); }
        }


        public override string executingInfoText
        {
            get { return CSspLibLanguageManager.getString("strBootloaderVersionReadingExecuting"); }
        }


        public override string id
        {
            get { return "CSspBootloaderVersionReadingCommand"; }
        }


        protected override void execute()
        {
            #region Preconditions
            #endregion
            CTracer.traceMethodBegin("CSspBootloaderVersionReadingCommand.execute");
            try 
            {
                var parameter = new CReadWriteParameter()
                { // had to be according to PSP SSP_DEVICE_INFO_cmd_info declaration
                    id = "$$BOOTLOADER_213_BOOTLOADER_VERSION",
                }
                ;
                bootloaderCommandActions.readParameters(new List<CReadWriteParameter>() {parameter});
                if (parameter.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
                {
                    // ushort.Parse accepts only decimal text from 0 to 65535; other text, or null
                    // data, throws out of execute after the finally block ends the trace.
                    bootloaderVersion = ushort.Parse(parameter.data);
                }
                else
                {
                    // The version property is left untouched on this path, so callers must check
                    // the command's failure state rather than the value.
                    handleParameterError(parameter);
                }

            }
            finally
            {
                CTracer.traceMethodEnd("CSspBootloaderVersionReadingCommand.execute");
            }
        }
        #endregion


        /// <summary>
        /// Written only by execute on a successful read; 0 until then.
        /// </summary>
        public ushort bootloaderVersion
        {
            get;
            private set;
        }
    }
}
