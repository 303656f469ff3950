using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    ///<summary>
    ///represents SSP bootloader commands infrastructure can be used with one given SSP bootloader query action;
    ///it reads the description of one firmware area (1-based index)
    ///</summary>
    public class CSspFirmwareDescriptionReadingCommand : CSspBaseBootloaderCommand
    {
        private int m_nAreaIndex;

        public CSspFirmwareDescriptionReadingCommand(IBootloaderCommandActions a_bootloaderCommandActions, int a_nAreaIndex) :
            base(a_bootloaderCommandActions)
        {
            m_nAreaIndex = a_nAreaIndex;
        }

        public override string actionInfoText
        {
            get { return CSspLibLanguageManager.getString("strEntireFirmwareDescriptionsReadingAction"); }
        }

        public override string executedInfoText
        {
            get { return CSspLibLanguageManager.getString("strEntireFirmwareDescriptionsReadingExecuted"); }
        }

        public override string executingInfoText
        {
            get { return CSspLibLanguageManager.getString("strEntireFirmwareDescriptionsReadingExecuting"); }
        }

        public override int progressStepsCount
        {
            get { return 0; }
        }

        public override string id
        {
            get { return "CSspFirmwareDescriptionReadingCommand"; }
        }

        /// <summary>
        /// Selects the area by writing its index, then reads all fields of its description at once;
        /// readFirmwareDescription stays null on an error.
        /// </summary>
        protected override void execute()
        {
            CTracer.traceMethodBegin("CSspFirmwareDescriptionReadingCommand.execute");
            try
            {
                readFirmwareDescription = null;
                var parameter = new CReadWriteParameter()
                {
                    id = "$$BOOTLOADER_217_FIRMWARE_INDEX",
                    data = m_nAreaIndex.ToString(),
                };
                bootloaderCommandActions.writeParameters(new List<CReadWriteParameter>() { parameter });
                if (parameter.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                {
                    handleParameterError(parameter);
                    return;
                }
                var parameters = new List<CReadWriteParameter>();
                foreach (string strId in new string[] { "AREAS_COUNT", "VERSION", "START_ADDR", "LENGTH", "CRC", "STATUS", "LAST_UPDATE", "UPDATE_COUNT" })
                {
                    parameters.Add(new CReadWriteParameter() { id = "$$BOOTLOADER_217_" + strId });
                }
                bootloaderCommandActions.readParameters(parameters);
                foreach (var readParameter in parameters)
                {
                    if (readParameter.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
                    {
                        handleParameterError(readParameter);
                        return;
                    }
                }
                readFirmwareDescription = CSspFirmwareDescription.parse(parameters[0].data, parameters[1].data, parameters[2].data, parameters[3].data,
                                                                         parameters[4].data, parameters[5].data, parameters[6].data, parameters[7].data);
            }
            finally
            {
                CTracer.traceMethodEnd("CSspFirmwareDescriptionReadingCommand.execute");
            }
        }

        public CSspFirmwareDescription readFirmwareDescription
        {
            get;
            private set;
        }
    }
}
