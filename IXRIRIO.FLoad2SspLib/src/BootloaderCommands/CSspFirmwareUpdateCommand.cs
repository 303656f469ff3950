using System.Collections.Generic;
using System.Linq;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    ///<summary>
    ///represents SSP bootloader commands infrastructure can be used with one given SSP bootloader query action;
    ///it updates the firmware of the connected bootloader with the loaded firmware files:
    ///erases the chip, writes every file, checks the checksum of every file and starts the application
    ///</summary>
    public class CSspFirmwareUpdateCommand : CSspBaseBootloaderCommand
    {
        private List<CSspBaseBootloaderCommand> m_updateSteps;

        public CSspFirmwareUpdateCommand(IBootloaderCommandActions a_bootloaderCommandActions) :
            base(a_bootloaderCommandActions)
        {
        }

        public override string actionInfoText
        {
            get { return CSspLibLanguageManager.getString("strFirmwareUpdateAction"); }
        }

        public override string executedInfoText
        {
            get { return CSspLibLanguageManager.getString("strFirmwareUpdateExecuted"); }
        }

        public override string executingInfoText
        {
            get { return CSspLibLanguageManager.getString("strFirmwareUpdateExecuting"); }
        }

        /// <summary>
        /// The steps are the sub-commands' steps.
        /// </summary>
        public override int progressStepsCount
        {
            get { return 0; }
        }

        public override string id
        {
            get { return "CSspFirmwareUpdateCommand"; }
        }

        /// <summary>
        /// Runs the steps in turn; the first failing step's error becomes this command's error.
        /// </summary>
        protected override void execute()
        {
            CTracer.traceMethodBegin("CSspFirmwareUpdateCommand.execute");
            try
            {
                // a step that could not be initialized (e.g. a file outside the bootloader's range)
                // stops the update before anything is erased or written
                var failedStep = m_updateSteps.FirstOrDefault(a_step => a_step.isFailed);
                if (failedStep != null)
                {
                    errorEnum = failedStep.errorEnum;
                    setError(failedStep.errorText);
                    return;
                }
                foreach (var updateStep in m_updateSteps)
                {
                    if (isCancelled)
                    {
                        return;
                    }
                    currentSubCommand = updateStep;
                    updateStep.process();
                    if (updateStep.isFailed)
                    {
                        errorEnum = updateStep.errorEnum;
                        setError(updateStep.errorText);
                        return;
                    }
                }
                currentSubCommand = this;
            }
            finally
            {
                CTracer.traceMethodEnd("CSspFirmwareUpdateCommand.execute");
            }
        }

        /// <summary>
        /// Builds the steps for the files and the main bootloader target. A file's firmware index is
        /// its FW_DESC_INDEX, else its position (1-based). The chip is erased unless a file's flags
        /// forbid it.
        /// </summary>
        protected override void initialize()
        {
            var bootloaderDataDictionary = bootloaderCommandActions.getBootloaderData(new string[] { CSspBootloaderIdentificationCommand.SSP_BOOTLOADER_INFO_TAG });
            if (bootloaderDataDictionary == null)
            {
                errorEnum = EDeviceFunctionErrorEnum.BOOTLOADER_NOT_CONNECTED_ERROR;
                setError(CSspLibLanguageManager.getString("strBootloaderNotConnected"));
                return;
            }
            CBaseHexFile[] firmwareFiles = bootloaderCommandActions.loadedFirmwareFiles;
            if (firmwareFiles == null || firmwareFiles.Length == 0)
            {
                errorEnum = EDeviceFunctionErrorEnum.ExecutionError;
                setError(CSspLibLanguageManager.getString("strNoFirmwareFile"));
                return;
            }
            if (m_updateSteps != null)
            {
                return;
            }
            var bootloaderInfo = ((CSspBootloaderInfo[])bootloaderDataDictionary[CSspBootloaderIdentificationCommand.SSP_BOOTLOADER_INFO_TAG])[0];
            m_updateSteps = new List<CSspBaseBootloaderCommand>();
            if (firmwareFiles.All(a_file => a_file.metaDataDic == null || !a_file.metaDataDic.ContainsKey(CFlagsMetaDataItem.ITEM_KEY) ||
                                           ((CFlagsMetaDataItem)a_file.metaDataDic[CFlagsMetaDataItem.ITEM_KEY]).isChipEraseEnabled))
            {
                m_updateSteps.Add(new CSspChipErasingCommand(bootloaderCommandActions));
            }
            for (int i = 0; i < firmwareFiles.Length; i++)
            {
                m_updateSteps.Add(new CSspFirmwareDataWritingCommand(bootloaderCommandActions, bootloaderInfo, firmwareFiles[i], getFirmwareIndex(firmwareFiles[i], i), i + 1, firmwareFiles.Length));
            }
            for (int i = 0; i < firmwareFiles.Length; i++)
            {
                m_updateSteps.Add(new CSspChecksumCheckingCommand(bootloaderCommandActions, getFirmwareIndex(firmwareFiles[i], i), i + 1, firmwareFiles.Length));
            }
            m_updateSteps.Add(new CSspApplicationStartCommand(bootloaderCommandActions));
            foreach (var updateStep in m_updateSteps)
            {
                registerProgressAffectingSubCommand(updateStep);
            }
        }

        private static int getFirmwareIndex(CBaseHexFile a_firmwareFile, int a_nPosition)
        {
            if (a_firmwareFile.metaDataDic != null && a_firmwareFile.metaDataDic.ContainsKey(CFirmwareDescriptionIndexMetaDataItem.ITEM_KEY))
            {
                return ((CFirmwareDescriptionIndexMetaDataItem)a_firmwareFile.metaDataDic[CFirmwareDescriptionIndexMetaDataItem.ITEM_KEY]).value;
            }
            return a_nPosition + 1;
        }
    }
}
