/*
 * Asks the bootloader to start the device application by writing a single parameter through the
 * shared command actions. A write error is turned into the base command's failed state.
 */
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    public class CSspApplicationStartCommand : CSspBaseBootloaderCommand
    {
        public override string actionInfoText
        {
            get
            {
                return CSspLibLanguageManager.getString("strApplicationStartAction");
            }
        }

        public override string executedInfoText
        {
            get
            {
                return CSspLibLanguageManager.getString("strApplicationStartExecuted");
            }
        }

        public override string executingInfoText
        {
            get
            {
                return CSspLibLanguageManager.getString("strApplicationStartExecuting");
            }
        }

        public override string id
        {
            get
            {
                return "CSspApplicationStartCommand";
            }
        }

        public CSspApplicationStartCommand(IBootloaderCommandActions a_bootloaderCommandActions)
            : base(a_bootloaderCommandActions)
        {
        }

        /// <summary>
        /// No value is assigned to the parameter, so only its id is written. The base process
        /// method calls execute() only when initialization neither failed nor was cancelled.
        /// </summary>
        protected override void execute()
        {
            CReadWriteParameter cReadWriteParameter = new CReadWriteParameter
            {
                id = "$$BOOTLOADER_215_START_APP"
            };
            bootloaderCommandActions.writeParameters(new List<CReadWriteParameter>
            {
                cReadWriteParameter
            });
            // writeParameters reports problems through the parameter's error object rather than by
            // throwing. Without this check, a timeout or communication failure would end the
            // command as successfully executed.
            if (cReadWriteParameter.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
            {
                handleParameterError(cReadWriteParameter);
            }
        }
    }
}
