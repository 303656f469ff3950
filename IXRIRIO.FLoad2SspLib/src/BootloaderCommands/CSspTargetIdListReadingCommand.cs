using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    ///<summary>
    ///represents SSP bootloader commands infrastructure can be used with one given SSP bootloader query action;
    ///it reads the ids of the bootloader targets (1 is the main target)
    ///</summary>
    public class CSspTargetIdListReadingCommand : CSspBaseBootloaderCommand
    {
        public CSspTargetIdListReadingCommand(IBootloaderCommandActions a_bootloaderCommandActions) :
            base(a_bootloaderCommandActions)
        {
        }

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
            get { return "CSspTargetIdListReadingCommand"; }
        }

        /// <summary>
        /// The ids come as hex string, one byte each.
        /// </summary>
        protected override void execute()
        {
            var parameter = new CReadWriteParameter()
            {
                id = "$$BOOTLOADER_221_TARGET_IDS",
            };
            bootloaderCommandActions.readParameters(new List<CReadWriteParameter>() { parameter });
            if (parameter.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
            {
                targetIDs = CHexEncoding.getBytes(parameter.data ?? string.Empty);
            }
            else
            {
                handleParameterError(parameter);
            }
        }

        public byte[] targetIDs
        {
            get;
            private set;
        }
    }
}
