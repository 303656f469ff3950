using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2SspLib.BootloaderCommands;
using IXRIRIO.LittleTools;
using IXRIRIO.LittleTools.Collections;

namespace IXRIRIO.FLoad2SspLib
{
    /// <summary>
    /// Device manager of the SSP bootloaders: it finds the bootloader on its connection, stores what
    /// it read from it and runs the bootloader commands one after the other on its command queue;
    /// the commands reach the bootloader through it (IBootloaderCommandActions).
    /// </summary>
    public class CSspBootloaderManager : CBaseDeviceManager, IBootloaderCommandActions
    {
        private const string GROUP_NAME = "CSspBootloaderManager";

        private readonly object m_dataLock = new object();
        private readonly object m_communicationLock = new object();
        private readonly CAsyncCommandsProcessingQueue m_commandQueue = new CAsyncCommandsProcessingQueue();
        private readonly CAsyncCommandsProcessingQueue m_eventQueue = new CAsyncCommandsProcessingQueue();
        private Dictionary<string, object> m_bootloaderData;
        private CSspBaseBootloaderCommand m_currentCommand;
        private CDeviceFunctionStatusInfo m_statusInfo;

        public bool isAutomaticModeEnabled { get; set; }

        /// <summary>
        /// How long a bootloader is looked for after a reboot request.
        /// </summary>
        public int bootloaderScanTimeAfterRebootingInSeconds { get; set; }

        public bool isBootloaderDataAvailable
        {
            get
            {
                lock (m_dataLock)
                {
                    return m_bootloaderData != null;
                }
            }
        }

        protected override string settingsPrefix
        {
            get { return "Ssp"; }
        }

        public CSspBootloaderManager()
        {
            bootloaderScanTimeAfterRebootingInSeconds = 8;
        }

        #region IBootloaderCommandActions

        public void readParameters(List<CReadWriteParameter> a_parameters)
        {
            transferParameters(a_parameters, false);
        }

        public void writeParameters(List<CReadWriteParameter> a_parameters)
        {
            transferParameters(a_parameters, true);
        }

        public void initBootloaderDataStorage(Dictionary<string, object> a_bootloaderData)
        {
            lock (m_dataLock)
            {
                m_bootloaderData = new Dictionary<string, object>(a_bootloaderData);
            }
        }

        public void resetBootloaderDataStorage()
        {
            lock (m_dataLock)
            {
                m_bootloaderData = null;
            }
        }

        public Dictionary<string, object> getBootloaderData(string[] a_strKeys)
        {
            lock (m_dataLock)
            {
                if (m_bootloaderData == null)
                {
                    return null;
                }
                return a_strKeys.Where(a_strKey => m_bootloaderData.ContainsKey(a_strKey)).ToDictionary(a_strKey => a_strKey, a_strKey => m_bootloaderData[a_strKey]);
            }
        }

        public void queueEvent(IAsyncProcessingQueueCommand a_event)
        {
            m_eventQueue.queueCommand(a_event);
        }

        #endregion

        /// <summary>
        /// Sends the parameters as one group and waits until the communication has answered them.
        /// </summary>
        private void transferParameters(List<CReadWriteParameter> a_parameters, bool a_bWrite)
        {
            IClientDeviceCommunication communication = clientDeviceCommunication;
            if (communication == null)
            {
                foreach (var parameter in a_parameters)
                {
                    parameter.error = TParameterErrorInfo.NOT_CONNECTED;
                }
                return;
            }
            lock (m_communicationLock)
            {
                if (a_bWrite)
                {
                    communication.writeGroupAsync(GROUP_NAME, a_parameters);
                }
                else
                {
                    communication.readGroupAsync(GROUP_NAME, a_parameters);
                }
                RWParameterErrorEnum error;
                byte nProgress;
                do
                {
                    communication.getAsyncGroupState(GROUP_NAME, out error, out nProgress);
                    if (nProgress < 100)
                    {
                        Thread.Sleep(10);
                    }
                } while (nProgress < 100 && error == RWParameterErrorEnum.NO_ERROR);
                communication.clearGroup(GROUP_NAME);
            }
        }

        /// <summary>
        /// A new connection has no bootloader data yet.
        /// </summary>
        protected override void onCommunicationChanged()
        {
            resetBootloaderDataStorage();
        }

        /// <summary>
        /// Looks for a bootloader until one is found.
        /// </summary>
        protected override void startBootloaderSearch()
        {
            queueIdentification(-1);
        }

        /// <summary>
        /// Asks the application to reboot into its bootloader and looks for the bootloader for
        /// bootloaderScanTimeAfterRebootingInSeconds.
        /// </summary>
        public override void startDeviceRebooting()
        {
            cancelCurrentCommand();
            resetBootloaderDataStorage();
            isBootloaderConnected = false;
            writeParameters(new List<CReadWriteParameter> { new CReadWriteParameter { id = "$$BOOTLOADER_220_REBOOT_DEVICE" } });
            queueIdentification(bootloaderScanTimeAfterRebootingInSeconds * 1000);
        }

        /// <summary>
        /// Updates the connected bootloader with the loaded files; firmwareUpdateFinishedEvent
        /// tells the end, getDeviceFunctionStatus the result.
        /// </summary>
        public override void startFirmwareUpdate()
        {
            cancelCurrentCommand();
            CSspFirmwareUpdateCommand updateCommand = loadedFirmwareFiles != null && loadedFirmwareFiles.Length > 0 &&
                CBootloaderProtocol.getProtocolTypeOfFile(loadedFirmwareFiles[0]) == CBootloaderProtocol.Variants.SSP_5_2
                ? new CSsp52FirmwareUpdateCommand(this, firmwareFileStorage)
                : new CSspFirmwareUpdateCommand(this);
            wasLastFirmwareUpdateSuccessful = false;
            startCommand(updateCommand, (a_sender, a_eventArgs) =>
            {
                wasLastFirmwareUpdateSuccessful = !updateCommand.isFailed && !updateCommand.isCancelled;
                if (wasLastFirmwareUpdateSuccessful)
                {
                    // the application runs now
                    resetBootloaderDataStorage();
                    isBootloaderConnected = false;
                }
                queueEvent(new CEventHandlerEvent(this, (a_eventSender, a_finishedEventArgs) => onFirmwareUpdateFinished(), "FirmwareUpdateFinished_EventHandlerEvent"));
            });
        }

        public override CDeviceFunctionStatusInfo getDeviceFunctionStatus()
        {
            lock (m_dataLock)
            {
                return m_statusInfo == null ? null : (CDeviceFunctionStatusInfo)m_statusInfo.Clone();
            }
        }

        private void queueIdentification(int a_nScanTimeInMs)
        {
            var identificationCommand = new CSspBootloaderIdentificationCommand(this) { scanTimeInMs = a_nScanTimeInMs };
            identificationCommand.BootloaderConnected += identificationCommand_BootloaderConnected;
            identificationCommand.BootloaderDisconnected += identificationCommand_BootloaderDisconnected;
            startCommand(identificationCommand, (a_sender, a_eventArgs) =>
            {
                // a scan that ends without a bootloader is an error
                if (!identificationCommand.isCancelled && !isBootloaderDataAvailable)
                {
                    setStatus(identificationCommand.executedInfoText, 100, EDeviceFunctionErrorEnum.BOOTLOADER_NOT_CONNECTED_ERROR, CSspLibLanguageManager.getString("strBootloaderNotConnected"));
                }
            });
        }

        private void identificationCommand_BootloaderConnected(object a_sender, EventArgs a_eventArgs)
        {
            isBootloaderConnected = true;
            Dictionary<string, object> bootloaderData = getBootloaderData(new string[] { CSspBootloaderIdentificationCommand.SSP_BOOTLOADER_INFO_TAG });
            CSspBootloaderInfo mainBootloaderInfo = bootloaderData == null ? null : ((CSspBootloaderInfo[])bootloaderData[CSspBootloaderIdentificationCommand.SSP_BOOTLOADER_INFO_TAG])[0];
            if (!ignoreWrongBootloaders && mainBootloaderInfo != null && loadedFirmwareFiles != null &&
                loadedFirmwareFiles.Any(a_file => a_file.range != null && (a_file.range.startAddress < mainBootloaderInfo.startAddress || a_file.range.endAddress > mainBootloaderInfo.endAddress)))
            {
                setStatus(string.Empty, 100, EDeviceFunctionErrorEnum.CONNECTED_BOOTLOADER_NOT_MATCHING, CSspLibLanguageManager.getString("strDeviceRangeViolation"));
                onDeviceChanged();
                return;
            }
            onDeviceChanged();
            // automatic mode: the files are written as soon as the bootloader is there
            if (isAutomaticModeEnabled && loadedFirmwareFiles != null && loadedFirmwareFiles.Length > 0)
            {
                startFirmwareUpdate();
            }
        }

        private void identificationCommand_BootloaderDisconnected(object a_sender, EventArgs a_eventArgs)
        {
            isBootloaderConnected = false;
            onDeviceChanged();
        }

        /// <summary>
        /// The command's status is kept for getDeviceFunctionStatus before a_executedHandler runs.
        /// </summary>
        private void startCommand(CSspBaseBootloaderCommand a_command, EventHandler a_executedHandler)
        {
            a_command.ProgressChanged += (a_sender, a_progressChangedEventArgs) =>
            {
                setStatus(a_progressChangedEventArgs.actionText, a_progressChangedEventArgs.progress, EDeviceFunctionErrorEnum.NO_ERROR, string.Empty);
            };
            a_command.Executed += (a_sender, a_eventArgs) =>
            {
                if (a_command.isFailed)
                {
                    setStatus(a_command.failedInfoText, 100, a_command.errorEnum == EDeviceFunctionErrorEnum.NO_ERROR ? EDeviceFunctionErrorEnum.ExecutionError : a_command.errorEnum, a_command.errorText);
                }
            };
            a_command.Executed += a_executedHandler;
            m_currentCommand = a_command;
            m_commandQueue.queueCommand(a_command);
        }

        private void setStatus(string a_strName, int a_nProgress, EDeviceFunctionErrorEnum a_errorEnum, string a_strErrorText)
        {
            lock (m_dataLock)
            {
                m_statusInfo = new CDeviceFunctionStatusInfo(a_strName, a_nProgress, a_errorEnum, a_strErrorText);
            }
        }

        private void cancelCurrentCommand()
        {
            CSspBaseBootloaderCommand currentCommand = m_currentCommand;
            if (currentCommand != null && !currentCommand.isExecuted)
            {
                currentCommand.isCancelled = true;
            }
            m_commandQueue.waitForEmptyQueue();
        }

        public override void Dispose()
        {
            CSspBaseBootloaderCommand currentCommand = m_currentCommand;
            if (currentCommand != null && !currentCommand.isExecuted)
            {
                currentCommand.isCancelled = true;
            }
            m_commandQueue.Dispose();
            m_eventQueue.Dispose();
        }
    }
}
