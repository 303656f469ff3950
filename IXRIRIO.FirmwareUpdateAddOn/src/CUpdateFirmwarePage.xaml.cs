/*
 * Runs a firmware update as a wizard page: once the user confirms, it suspends the application's
 * event system, can raise the user level, opens a timestamped log and walks a fixed sequence of
 * steps. processNextStep moves m_currentAction on by one enum member and dispatches to a start
 * method. Each start method either skips straight to the next step or starts asynchronous work
 * (parameter reads and writes, DispatcherTimer delays, bootloader flashing through
 * CFLoad2ControlManager) whose callback calls processNextStep again. The run ends in moveFinish on
 * success, in processError on a failure that should show the finish page, or in close(), which
 * closes the owning window. cleanup releases the log, timer, manager, user level, event suspension
 * and device connection, and the window Closing handler guards against closing mid-update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2Logic;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.FirmwareUpdateAddOn {
    public partial class CUpdateFirmwarePage : CWizardPage {

        #region ** private attributes **

        private CWPFLanguageResourceManager m_rm;
        private IBaseDatabase m_database;
        private IMessageBoxProvider m_messageBoxProvider;
        private CFinishPage m_finishPage;
        private CWPFInvokeWrapper m_invoker;
        /// <summary>
        /// Holds the flashing manager for the current image. The enter handler creates it for
        /// fileName, it is disposed and nulled after the first image finishes, startPostUpdateDelay
        /// recreates it for fileName2, and cleanup disposes it if it is still set.
        /// </summary>
        private CFLoad2ControlManager m_manager;
        private IApplicationRemoteControl m_applicationRemoteControl;
        /// <summary>
        /// Position in the step sequence. It starts at Start (0) and only processNextStep moves it
        /// forward, except that startResetDelay rewinds it to repeat the reset loop.
        /// </summary>
        private CurrentAction m_currentAction;
        /// <summary>
        /// Shared progress timer for both flashing phases. It is started by the flashing start
        /// methods and by deviceChangedEvent, and stopped on errors, completion, close and cleanup.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// True while this page holds suspendEventSystem, so cleanup resumes the event system
        /// exactly once.
        /// </summary>
        private bool m_bEventSystemSuspended;
        private StreamWriter m_logWriter;
        private DateTime m_startTime;
        /// <summary>
        /// Set only when the Closing handler lets a close go ahead; processNextStep then does
        /// nothing, so late callbacks and timers cannot start new steps.
        /// </summary>
        private bool m_bClosed;
        /// <summary>
        /// True between startDeviceRebooting and the bootloader connecting. It lets m_timer_Tick
        /// treat CONNECTED_BOOTLOADER_NOT_MATCHING as a question to the user rather than as a
        /// failure.
        /// </summary>
        private bool m_bRestartCommand;
        /// <summary>
        /// Index into the parallel reset arrays resetParameter, resetValue and resetDuration; only
        /// startResetDelay advances it.
        /// </summary>
        private int m_nResetParameterIndex;
        /// <summary>
        /// One-based counter for the non-version-checked writes: a value of n means node n-1 is
        /// being written.
        /// </summary>
        private int m_nNonVersionWriteTreeNodeIndex;
        /// <summary>
        /// True while the connection opened with m_connectGuid is open, so cleanup disconnects it
        /// if the sequence ends early.
        /// </summary>
        private bool m_bConnected;
        /// <summary>
        /// Set by close() so that the Closing handler lets a programmatic close pass without asking
        /// the user.
        /// </summary>
        private bool m_bAllowClose;
        /// <summary>
        /// True only while the Closing handler runs; close() checks it so that Window.Close is not
        /// called from inside that handler.
        /// </summary>
        private bool m_bInClosing;
        /// <summary>
        /// Set when close() is requested during the Closing handler, so the handler lets the close
        /// through even if the user chose to continue.
        /// </summary>
        private bool m_bForceCloseInClosing;
        /// <summary>
        /// One id for every connect and disconnect this page makes through the application remote
        /// control, so each disconnect names the connection this page opened.
        /// </summary>
        private Guid m_connectGuid = Guid.NewGuid();
        private List<IBaseTreeNode> m_NonVersionWriteTreeNodes = new List<IBaseTreeNode>();
        /// <summary>
        /// Message box provider to put back after the restore write; it is non-null only between
        /// the restore connect and the write callback.
        /// </summary>
        private IMessageBoxProvider m_defaultProvider;
        /// <summary>
        /// User level that cleanup restores; -1 means the page never changed it.
        /// </summary>
        private int m_nOldUserLevel = -1;

        #endregion
        #region ** public attributes **

        /// <summary>
        /// Optional user level for the duration of the update; a negative value leaves the
        /// database's level alone.
        /// </summary>
        public int userLevel { get; set; } = -1;

        /// <summary>
        /// Target version for startConvertVersion; -1 skips the conversion.
        /// </summary>
        public int updatedVERVersion { get; set; } = -1;

        /// <summary>
        /// Wait after each flashing phase before the next step; one second unless a caller sets it.
        /// </summary>
        public TimeSpan postUpdateDelay { get; set; } = new TimeSpan(0, 0, 0, 1);

        #endregion

        /// <summary>
        /// Reads its message box provider and remote control from the database's additional values,
        /// so both must be registered before the page is built. Navigation stays disabled until
        /// processError or moveFinish enables it, and the finish page is linked as the next page.
        /// needsDataBackup and resetParameter default to off, so the backup, restore and reset
        /// steps are skipped unless a caller sets them.
        /// </summary>
        public CUpdateFirmwarePage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database) {
            InitializeComponent();
            logoImageSource = FindResource("firmwareUpdateImage") as System.Windows.Media.ImageSource;
            m_rm = a_rm;
            m_rm.translateControl(this);
            m_database = a_database;
            // The provider is captured here, so later swaps of the registered MessageBoxProvider
            // leave the page's own dialogs unchanged.
            m_messageBoxProvider = m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
            m_applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            allowMoveNext = false;
            allowMovePrev = false;
            enterPageEvent += CUpdateFirmwarePage_enterPageEvent;
            leavePageEvent += CUpdateFirmwarePage_leavePageEvent;

            m_finishPage = new CFinishPage(m_rm, m_database);
            nextPage = m_finishPage;

            // The page itself serves as the invoke wrapper through which device-manager event
            // handlers and communication results are run with invoke and beginInvoke.
            m_invoker = (CWPFInvokeWrapper)this;

            needsDataBackup = false;
            resetParameter = null;

            m_ctrlProgressBar.IsIndeterminate = true;
        }

        /// <summary>
        /// Removes the Closing guard when the wizard leaves the page, so the window can afterwards
        /// close without the update prompt.
        /// </summary>
        private void CUpdateFirmwarePage_leavePageEvent(object sender, EventArgs e) {
            // UnRegister
            ((System.Windows.Window)this.getLogicalParentByType(typeof(System.Windows.Window))).Closing -= CUpdateFirmwarePage_Closing;
        }

        /// <summary>
        /// Starts the update only if the user picks the first button; any other answer closes the
        /// window at once. The Closing handler is registered only after this check, so this early
        /// close runs no cleanup, and nothing has been allocated yet.
        /// </summary>
        private void CUpdateFirmwarePage_enterPageEvent(object sender, EventArgs e) {
            //if button leave with cancel
            if (m_messageBoxProvider.Show(m_rm.getString("strUpdateNowMsg"), m_rm.getString("strUpdateNowMsgDesc"), m_rm.getString("strWarning"), new string[] { m_rm.getString("strUpdateNowButton"), m_rm.getString("strCancel") }, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button2) != ProviderMessageBoxResultEx.Button1) {
                close();
                return;
            }
            //Register
            ((System.Windows.Window)this.getLogicalParentByType(typeof(System.Windows.Window))).Closing += CUpdateFirmwarePage_Closing;

            // Calls fireEvents(true) before suspending the event system for the whole update;
            // m_bEventSystemSuspended tells cleanup to resume it.
            m_applicationRemoteControl.fireEvents(true);
            m_applicationRemoteControl.suspendEventSystem();
            m_bEventSystemSuspended = true;

            // A userLevel below 0 keeps the current level and leaves m_nOldUserLevel at -1, so
            // resetUserLevel then does nothing.
            if (userLevel >= 0) {
                m_nOldUserLevel = m_database.userLevel;
                m_database.userLevel = userLevel;
            }

            // Builds the manager for the first image with the initial connection FAKE1;
            // startFirmwareUpdate later switches it to the configured connection. From here on,
            // the three device events drive the flashing phase.
            m_manager = new CFLoad2ControlManager();
            m_manager.initialConnection = "FAKE1";
            m_manager.loadFirmwareFiles(new string[] { fileName });
            m_manager.currentDeviceManager.ignoreWrongBootloaders = true;
            m_manager.currentDeviceManager.communicationErrorEvent += currentDeviceManager_communicationErrorEvent;
            m_manager.currentDeviceManager.deviceChangedEvent += currentDeviceManager_deviceChangedEvent;
            m_manager.currentDeviceManager.firmwareUpdateFinishedEvent += currentDeviceManager_firmwareUpdateFinishedEvent;

            // The log goes to the application's local module files folder.
            string logFileName = Path.Combine(getUserFolderPath(), getDefaultFileName());
            // The log stays open until cleanup; writeLogLine skips writing once cleanup set it
            // to null.
            m_logWriter = new StreamWriter(logFileName);
            
            // Log timestamps are milliseconds since this start time, so it must be set before the
            // first writeLogLine.
            m_startTime = DateTime.Now;
            writeSettingLog();

            // This first call moves m_currentAction from Start to CheckPreUpdate.
            processNextStep();
        }

        private string getUserFolderPath() {
            return m_applicationRemoteControl.localModuleFilesPath;
        }

        /// <summary>
        /// Builds a name such as Module_v3_firmwareUpdate_&lt;timestamp&gt;.log from the module
        /// name, the current version number and the time in yyyyMMddhhmmss form.
        /// </summary>
        private string getDefaultFileName() {
            return m_database.moduleName + "_v" + m_database.versionTable.currentVersionNr.ToString() + "_firmwareUpdate_" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".log";
        }

        /// <summary>
        /// Handles every close of the owning window while the page is entered. Unless close() set
        /// m_bAllowClose, the close is cancelled and the user is asked; choosing the second button
        /// lets it go ahead. Once a close is allowed, m_bClosed stops further steps and cleanup
        /// runs.
        /// </summary>
        private void CUpdateFirmwarePage_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            m_bInClosing = true;

            if (!m_bAllowClose) {
                e.Cancel = true;

                if (m_messageBoxProvider.Show(m_rm.getString("strNotClosingMsg"), m_rm.getString("strNotClosingMsgDesc"), m_rm.getString("strWarning"), new string[] { m_rm.getString("strContinueButton"), m_rm.getString("strAbortUpdateButton") }, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1) == ProviderMessageBoxResultEx.Button2) {
                    e.Cancel = false;
                }

                // A close() requested while this handler was still running, for example by a
                // callback handled while the modal message box was open, overrides a continue
                // answer.
                if (m_bForceCloseInClosing) {
                    e.Cancel = false;
                }
            }

            if (!e.Cancel) {
                m_bClosed = true;
                cleanup();
            }

            m_bInClosing = false;
        }

        /// <summary>
        /// Each line is prefixed with the elapsed milliseconds; a step started 1500 ms after the
        /// start logs as 1500:Update-CurrentAction:ReadingBackup.
        /// </summary>
        private void writeLogLine(String a_strLogEntry) {
            if (m_logWriter == null) { return; }
            m_logWriter.WriteLine(((int)(DateTime.Now - m_startTime).TotalMilliseconds).ToString() + ":" + a_strLogEntry);
        }

        /// <summary>
        /// Steps through CurrentAction in declaration order. Incrementing the enum and switching on
        /// it is the only way forward, so the enum order is the update order. Each start method
        /// either calls back here at once when its step does not apply, or arranges for a callback
        /// or timer to do so. A call after MoveToFinishPage reaches no case and throws.
        /// </summary>
        private void processNextStep() {
            // After an allowed window close, late callbacks and timers stop here instead of
            // starting new work.
            if (m_bClosed) {
                return;
            }

            m_currentAction++;
            writeLogLine("Update-CurrentAction:" + m_currentAction.ToString());

            switch (m_currentAction) {
                case CurrentAction.CheckPreUpdate:
                    startPreUpdateCheck();
                    break;
                case CurrentAction.ReadingBackup:
                    startReadAllParametersForBackup();
                    break;
                case CurrentAction.PreUpdateWriteParameter:
                    startPreUpdateWriteParameter();
                    break;
                case CurrentAction.PostPreUpdateWriteParameterDelay:
                    startPostPreUpdateWriteParameterDelay(false);
                    break;
                case CurrentAction.PreBootloaderRestart:
                    startPreBootloaderRestart();
                    break;
                case CurrentAction.FirmwareUpdate:
                    startFirmwareUpdate();
                    break;
                case CurrentAction.PostUpdateDelay:
                    startPostUpdateDelay(false);
                    break;
                case CurrentAction.PostRestartWriteParameter:
                    startPostRestartWriteParameter();
                    break;
                case CurrentAction.PostUpdateRestartFinishCheck:
                    startRestartFinishCheck(false);
                    break;
                case CurrentAction.PreUpdate2WriteParameter:
                    startPreUpdate2WriteParameter();
                    break;
                case CurrentAction.PostPreUpdate2WriteParameterDelay:
                    startPostPreUpdateWriteParameterDelay(true);
                    break;
                case CurrentAction.FirmwareUpdate2Message:
                    showFirmwareUpdate2Message();
                    break;
                case CurrentAction.PreBootloaderRestart2:
                    startPreBootloaderRestart2();
                    break;
                case CurrentAction.FirmwareUpdate2:
                    startFirmwareUpdate2();
                    break;
                case CurrentAction.ConvertVersion:
                    startConvertVersion();
                    break;
                case CurrentAction.PostUpdate2Delay:
                    startPostUpdateDelay(true);
                    break;
                case CurrentAction.PostRestart2WriteParameter:
                    startPostRestartWriteParameter();
                    break;
                case CurrentAction.PostUpdate2RestartFinishCheck:
                    startRestartFinishCheck(true);
                    break;
                case CurrentAction.Reset:
                    startWriteResetParameter();
                    break;
                case CurrentAction.ResetDelay:
                    startResetDelay();
                    break;
                case CurrentAction.PostResetRestart:
                    startPostResetRestart();
                    break;
                case CurrentAction.PostResetRestartDelay:
                    startPostResetRestartDelay();
                    break;
                case CurrentAction.PostResetRestartWriteParameter:
                    startPostRestartWriteParameter();
                    break;
                case CurrentAction.PostResetRestartFinishCheck:
                    startRestartFinishCheck(true);
                    break;
                case CurrentAction.NonVersionCheckedWriteParameters:
                    startNonVersionCheckedWriteParameters();
                    break;
                case CurrentAction.PostNonVersionCheckWriteParametersDelay:
                    startPostNonVersionCheckWriteParametersDelay();
                    break;
                case CurrentAction.RestoreBackup:
                    startWriteAllParametersForRestore();
                    break;
                case CurrentAction.PostBackupRestart:
                    startPostBackupRestart();
                    break;
                case CurrentAction.MoveToFinishPage:
                    moveFinish();
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        private void startPreUpdateCheck() {
            if (preUpdateCheckParameter != null) {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartPreUpdateCheck");
                
                // Uses the first readable tree node of the parameter; if none is found it throws
                // rather than skipping the check.
                IBaseTreeNode tn = m_database.currentTreeTable.getParameterTreeNodes(preUpdateCheckParameter).FirstOrDefault(node => node.isItemReadable);
                if (tn == null) {
                    throw new Exception("Unable to read Parameter:" + preUpdateCheckParameter.id.ToString());
                }
                
                m_applicationRemoteControl.beginReadTreeNodes(new IBaseTreeNode[] { tn }, false, false, true, false,  preUpdateCheckParameterCallback, null);
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// The check passes when the read value lies within preUpdateMinValue..preUpdateMaxValue
        /// inclusive. With 20 and 100, a value of 19.5 fails and shows preUpdateCheckErrorMessage,
        /// while 20 and 100 pass. A failed check or failed read closes the window instead of moving
        /// to the finish page.
        /// </summary>
        private void preUpdateCheckParameterCallback(AsyncCommResult a_result, Boolean a_bVersionConverted, Object a_tag) {
            if (a_result == AsyncCommResult.Finished) {
                if (preUpdateCheckParameter.doubleValue > preUpdateMaxValue || preUpdateCheckParameter.doubleValue < preUpdateMinValue) {
                    m_messageBoxProvider.Show(m_rm.getString("strPreUpdateCheckFailed"), preUpdateCheckErrorMessage, m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                    writeLogLine("preUpdateCheckFailed.");
                    close();
                    return;
                }

                processNextStep();
            }
            else {
                writeLogLine("preUpdateCheckFailed (a_result==" + a_result.ToString() + ")");
                close();
            }
        }

        /// <summary>
        /// Reads the whole device only when needsDataBackup is set; the same flag decides whether
        /// RestoreBackup writes it back later.
        /// </summary>
        private void startReadAllParametersForBackup() {
            if (needsDataBackup) {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartReadAllParametersForBackup");
                
                m_applicationRemoteControl.beginReadCompleteDevice(readAllParametersForBackupCallback, null);
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// Names the backup after the application's current file, with a timestamp inserted before
        /// the extension, so dev.tro becomes dev_&lt;timestamp&gt;.tro. With no current file it
        /// falls back to module name, version and timestamp with a .tro extension.
        /// </summary>
        private String getTroFileName() {
            String strFileName = Path.GetFileName(m_applicationRemoteControl.fileName);
            if (string.IsNullOrEmpty(strFileName)) {
                strFileName = m_database.moduleName + "_v" + m_database.versionTable.currentVersionNr.ToString() + "_firmwareUpdate_" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".tro";
            }
            else {
                strFileName = Path.GetFileNameWithoutExtension(strFileName) + "_" + DateTime.Now.ToString("yyyyMMddhhmmss") + Path.GetExtension(strFileName);
            }

            return strFileName;
        }

        /// <summary>
        /// Abort and Error close the window. Only Finished saves the backup; any other result is
        /// logged and also closes the window.
        /// </summary>
        private void readAllParametersForBackupCallback(AsyncCommResult a_result, Boolean a_bVersionConverted, Object a_tag) {
            if (a_result == AsyncCommResult.Abort || a_result == AsyncCommResult.Error) {
                writeLogLine("readAllParametersForBackup: Abort by user.");
                close();
                return;
            }
            if (a_result == AsyncCommResult.Finished) {
                string strFileName = Path.Combine(getUserFolderPath(), getTroFileName());
                writeLogLine("write backup file:" + strFileName);
                // The save under the backup name is followed by restoring the previous file name,
                // so the application keeps the file name it had before the backup.
                var strSavedFileName = m_applicationRemoteControl.fileName;
                m_applicationRemoteControl.saveFileAs(strFileName, m_database.currentTreeTable.rootNode);
                m_applicationRemoteControl.fileName = strSavedFileName;

                processNextStep();
            }
            else {
                writeLogLine("readAllParametersForBackup: a_result==" + a_result.ToString());
                close();
            }
        }

        /// <summary>
        /// Writes preUpdateWriteParameter through writeParameterToDevice, whose result event
        /// continues the sequence; the step is skipped when the parameter is null.
        /// </summary>
        private void startPreUpdateWriteParameter() {
            if (preUpdateWriteParameter != null) {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartNonVersionCheckedWriteParameters");
                writeParameterToDevice(preUpdateWriteParameter.communicationItem, preUpdateWriteValue);
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// Shared by both pre-update delays: a_bSecond picks postPreUpdate2WriteParameterDelay,
        /// otherwise postPreUpdateWriteParameterDelay is used. A zero or negative span skips the
        /// wait. The delay runs whether or not the step before wrote a parameter.
        /// </summary>
        private void startPostPreUpdateWriteParameterDelay(Boolean a_bSecond) {
            m_ctrlProgressBar.IsIndeterminate = true;
            var delayTimeSpan = a_bSecond ? postPreUpdate2WriteParameterDelay : postPreUpdateWriteParameterDelay;
            if (delayTimeSpan.TotalSeconds > 0)
            {
                // A fresh one-shot DispatcherTimer per delay, stopped on its first tick, keeps
                // these waits separate from m_timer, which drives progress during flashing.
                var timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = delayTimeSpan;
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    processNextStep();
                };
                timer.Start();
            }
            else
            {
                processNextStep();
            }
        }

        /// <summary>
        /// Restarts only when restartParameter is set and restartConditions contains
        /// PRE_BOOTLOADER. For example, restartConditions 3 (PRE_BOOTLOADER | POST_RESET) gives 3
        /// &amp; 1 = 1 and restarts, while 4 gives 0 and skips.
        /// </summary>
        private void startPreBootloaderRestart() {
            if (restartParameter != null && (restartConditions & RestartConditions.PRE_BOOTLOADER) == RestartConditions.PRE_BOOTLOADER) {
                startRestartDevice();
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// Switches the manager to the configured connection and asks the device to reboot;
        /// m_bRestartCommand marks this phase for m_timer_Tick. If either call throws, the update
        /// ends through processError. The flash itself starts in deviceChangedEvent once the
        /// bootloader is connected, and firmwareUpdateFinishedEvent continues the sequence.
        /// </summary>
        private void startFirmwareUpdate() {
            try {
                m_manager.currentDeviceManager.changeCommunication(connection);
                m_bRestartCommand = true;
                m_manager.currentDeviceManager.startDeviceRebooting();
            } catch (Exception ex) {
                processError(ex.Message);
                return;
            }

            // Polls the device status once per second to drive the progress bar and catch errors.
            m_timer.Interval = TimeSpan.FromSeconds(1);
            m_timer.Tick += m_timer_Tick;
            m_timer.Start();
            m_ctrlProgressBar.IsIndeterminate = false;
        }

        /// <summary>
        /// Each tick reads the manager's function status; with no manager or no status yet it waits
        /// for the next tick. Any error stops the timer and normally ends in processError with the
        /// device's error text.
        /// </summary>
        private void m_timer_Tick(object sender, EventArgs e) {
            if (m_manager.currentDeviceManager == null) { return; }

            CDeviceFunctionStatusInfo functionInfo = m_manager.currentDeviceManager.getDeviceFunctionStatus();
            if (functionInfo == null) { return; }

            if (functionInfo.errorEnum != EDeviceFunctionErrorEnum.NO_ERROR) {
                m_timer.Stop();
                // A bootloader mismatch right after the reboot command asks the user. No aborts
                // with strUserAbort. Yes returns with the timer stopped until deviceChangedEvent
                // starts it again.
                if (m_bRestartCommand && functionInfo.errorEnum == EDeviceFunctionErrorEnum.CONNECTED_BOOTLOADER_NOT_MATCHING) {
                    if (m_messageBoxProvider.Show(m_rm.getString("strRestartMsg"), m_rm.getString("strRestartMsgDesc"), m_rm.getString("strInformation"), ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button1) == ProviderMessageBoxResultEx.No) {
                        processError(m_rm.getString("strUserAbort"));
                        return;
                    } else {
                        // if boot is accept return
                        return;
                    }
                }

                processError(functionInfo.errorText);
                return;
            }

            // An empty function name shows the strPreparingUpdate text instead.
            if (functionInfo.name == "") {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strPreparingUpdate");
            }
            else {
                m_ctrlSubFunctionNameTextBlock.Text = functionInfo.name;
            }

            m_ctrlProgressBar.Value = functionInfo.progress;
        }

        /// <summary>
        /// Ends the update with an error: the text goes to the finish page, moving forward is
        /// allowed and then performed, and cleanup releases resources. Unlike close(), this leaves
        /// the window open on the finish page.
        /// </summary>
        private void processError(String a_strError) {
            writeLogLine("processError: " + a_strError);

            m_finishPage.setErrorText(a_strError);

            allowMoveNext = true;

            var wizardControl = this.getLogicalParentByType(typeof(CWizardControl)) as CWizardControl;
            wizardControl.moveNext();
            cleanup();
        }

        /// <summary>
        /// Releases everything the update holds. Each part is guarded by a null check or a flag, so
        /// repeated calls from processError, moveFinish and the Closing handler do not dispose,
        /// resume or disconnect twice. The log closes first, so any later log lines are dropped.
        /// </summary>
        private void cleanup() {
            if (m_logWriter != null) {
                m_logWriter.Close();
                m_logWriter.Dispose();
                m_logWriter = null;
            }

            m_timer.Stop();

            if (m_manager != null) {
                m_manager.Dispose();
                m_manager = null;
            }

            // Restores the user level saved in the enter handler, if one was saved.
            resetUserLevel();

            if (m_bEventSystemSuspended) {
                m_applicationRemoteControl.resumeEventSystem();
                m_bEventSystemSuspended = false;
            }

            if (m_bConnected) {
                // No callback is passed, so the result of this disconnect is not awaited.
                m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGuid, null, null);
                m_bConnected = false;
            }
        }

        private void resetUserLevel() {
            if (m_nOldUserLevel >= 0) {
                m_database.userLevel = m_nOldUserLevel;
            }
        }

        /// <summary>
        /// Raised by the manager when the connected device changes. With no device manager, or with
        /// no bootloader connected, the update ends through processError run via m_invoker.invoke.
        /// Otherwise the reboot phase is over, so m_bRestartCommand is cleared, the progress timer
        /// restarts and the flash begins.
        /// </summary>
        private void currentDeviceManager_deviceChangedEvent(object sender, EventArgs e) {
            if (m_manager.currentDeviceManager == null) {
                MethodInvoker methodInvoker = () => {
                    processError(m_rm.getString("strCommunicationError"));
                };
                m_invoker.invoke(methodInvoker);
                return;
            }

            if (!(m_manager.currentDeviceManager.isBootloaderConnected)) {
                MethodInvoker methodInvoker = () => {
                    // Passes this fixed text literal as the error rather than a resource string.
                    processError("Kein Gerät da bzw. kurz weg.");
                };
                m_invoker.invoke(methodInvoker);
                return;
            }

            m_bRestartCommand = false;
            m_timer.Start();
            try {
                m_manager.currentDeviceManager.startFirmwareUpdate();
            }
            catch (Exception ex) {
                // A failed start is reported through beginInvoke: the timer stops, the exception
                // dialog shows the exception and processError ends the update.
                MethodInvoker methodInvoker = () => {
                    m_timer.Stop();
                    CHandledExceptionDlg.show(ex);
                    processError(m_rm.getString("strCommunicationError"));
                };

                m_invoker.beginInvoke(methodInvoker);
            }
        }

        /// <summary>
        /// Any communication error from the manager stops polling and ends the update; when
        /// errorText is set, the exception dialog also shows e.exception.
        /// </summary>
        private void currentDeviceManager_communicationErrorEvent(object sender, CCommunicationErrorEventArgs e) {
            MethodInvoker methodInvoker = () => {
                m_timer.Stop();
                if (e.errorText != null) {
                    CHandledExceptionDlg.show(e.exception);
                }
                processError(m_rm.getString("strCommunicationError"));
            };

            m_invoker.beginInvoke(methodInvoker);
        }

        /// <summary>
        /// Runs through beginInvoke and is ignored if cleanup has already released the manager. A
        /// status without error disposes this image's manager, so startPostUpdateDelay can create
        /// the next one, and moves on; an error status ends in processError.
        /// </summary>
        private void currentDeviceManager_firmwareUpdateFinishedEvent(object sender, EventArgs e) {
            MethodInvoker methodInvoker = () => {
                m_timer.Stop();
                if (m_manager == null) { return; }
                CDeviceFunctionStatusInfo status = m_manager.currentDeviceManager.getDeviceFunctionStatus();
                if (status.errorEnum != EDeviceFunctionErrorEnum.NO_ERROR) {
                    processError(status.errorText);
                    return;
                }

                m_manager.Dispose();
                m_manager = null;

                writeLogLine("firmwareUpdateFinishedEvent ok.");
                processNextStep();
            };

            m_invoker.beginInvoke(methodInvoker);
        }

        /// <summary>
        /// Same as the first pre-update write, but uses preUpdate2WriteParameter and
        /// preUpdate2WriteValue.
        /// </summary>
        private void startPreUpdate2WriteParameter() {
            if (preUpdate2WriteParameter != null) {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartNonVersionCheckedWriteParameters");
                writeParameterToDevice(preUpdate2WriteParameter.communicationItem, preUpdate2WriteValue);
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// Shows firmwareUpdate2Message when one is set, and continues whichever button is pressed.
        /// </summary>
        private void showFirmwareUpdate2Message() {
            if (!string.IsNullOrEmpty(firmwareUpdate2Message)) {
                m_messageBoxProvider.Show(firmwareUpdate2Message, m_rm.getString("strInformation"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
            }

            processNextStep();
        }

        /// <summary>
        /// Needs PRE_BOOTLOADER2 (8) in restartConditions and a non-null restartParameter. For this
        /// step, startRestartDevice then writes restartParameter2 with restartValue2.
        /// </summary>
        private void startPreBootloaderRestart2() {
            if (restartParameter != null && (restartConditions & RestartConditions.PRE_BOOTLOADER2) == RestartConditions.PRE_BOOTLOADER2) {
                startRestartDevice();
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// Skipped when fileName2 is empty. Otherwise it repeats the first flashing phase on the
        /// manager that startPostUpdateDelay(false) built for fileName2.
        /// </summary>
        private void startFirmwareUpdate2() {
            if (string.IsNullOrEmpty(fileName2)) {
                processNextStep();
                return;
            }
            try {
                m_manager.currentDeviceManager.changeCommunication(connection);
                m_bRestartCommand = true;
                m_manager.currentDeviceManager.startDeviceRebooting();
            }
            catch (Exception ex) {
                processError(ex.Message);
                return;
            }
            m_timer.Interval = TimeSpan.FromSeconds(1);
            // The m_timer_Tick handler added by startFirmwareUpdate is removed before it is added
            // again, so the tick handler runs once per interval during the second image.
            m_timer.Tick -= m_timer_Tick;
            m_timer.Tick += m_timer_Tick;
            m_timer.Start();
            m_ctrlProgressBar.IsIndeterminate = false;
        }

        /// <summary>
        /// Converts the application to updatedVERVersion only when that is set and differs from the
        /// database's current version. During the conversion the registered MessageBoxProvider is
        /// swapped for a COKMessageBoxProvider and put back afterwards. A false result ends in
        /// processError.
        /// </summary>
        private void startConvertVersion() {
            if (updatedVERVersion != -1 && updatedVERVersion != m_database.versionTable.currentVersionNr) {
                IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");
                COKMessageBoxProvider tempMessageBoxHandler = new COKMessageBoxProvider();
                m_database.setAdditionalValue("MessageBoxProvider", tempMessageBoxHandler);
                bool bConverted = m_applicationRemoteControl.convertVersion(updatedVERVersion, out bool a_bExact, out bool a_bOldConverter, out bool a_bReadDone);
                m_database.setAdditionalValue("MessageBoxProvider", messageBoxProvider);

                if (!bConverted)
                {
                    processError("Version conversion failed!");
                    return;
                }
            }
            processNextStep();
        }

        /// <summary>
        /// After the first image (a_bSecond false), with no fileName2 it skips the delay and moves
        /// on. Otherwise it builds the manager for the second image the same way the enter handler
        /// built the first, then waits. After the second image it always waits postUpdateDelay.
        /// </summary>
        private void startPostUpdateDelay(Boolean a_bSecond) {
            if (!a_bSecond) {
                if (!string.IsNullOrEmpty(fileName2)) {
                    m_manager = new CFLoad2ControlManager();
                    m_manager.initialConnection = "FAKE1";
                    m_manager.loadFirmwareFiles(new string[] { fileName2 });
                    m_manager.currentDeviceManager.ignoreWrongBootloaders = true;
                    m_manager.currentDeviceManager.communicationErrorEvent += currentDeviceManager_communicationErrorEvent;
                    m_manager.currentDeviceManager.deviceChangedEvent += currentDeviceManager_deviceChangedEvent;
                    m_manager.currentDeviceManager.firmwareUpdateFinishedEvent += currentDeviceManager_firmwareUpdateFinishedEvent;
                }
                else {
                    processNextStep();
                    return;
                }
            }

            m_ctrlProgressBar.IsIndeterminate = true;
            m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartPostUpdateDelay");
            
            var timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = postUpdateDelay;
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                processNextStep();
            };
            timer.Start();
        }

        /// <summary>
        /// Shared by three steps, so postRestartWriteParameter can be written several times in one
        /// update: after the first image, after the second, again for each extra reset pass and
        /// after the post-reset restart.
        /// </summary>
        private void startPostRestartWriteParameter() {
            if (postRestartWriteParameter != null) {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartNonVersionCheckedWriteParameters");
                writeParameterToDevice(postRestartWriteParameter.communicationItem, postRestartWriteValue);
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// Writes resetValue[i] to resetParameter[i] for the current index i, using the parameter's
        /// first writeable tree node; if there is no such node it throws. resetValue, and
        /// resetDuration in startResetDelay, must be at least as long as resetParameter.
        /// </summary>
        private void startWriteResetParameter() {
            if (resetParameter != null) {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartWriteResetParameter");
                
                resetParameter[m_nResetParameterIndex].Value = resetValue[m_nResetParameterIndex];

                IBaseTreeNode tn = m_database.currentTreeTable.getParameterTreeNodes(resetParameter[m_nResetParameterIndex]).FirstOrDefault(node => node.isItemWriteable);
                if (tn == null) {
                    throw new Exception("Unable to write Parameter:" + resetParameter[m_nResetParameterIndex].id.ToString());
                }

                writeLogLine("Writing:" + resetParameter[m_nResetParameterIndex]?.ToString() + ":" + resetParameter[m_nResetParameterIndex].Value);
                m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { tn }, false, false, false, false, writeResetParameterCallback, true, null);
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// Success continues to ResetDelay; any other result is logged and closes the window.
        /// </summary>
        private void writeResetParameterCallback(AsyncCommResult a_result, Boolean a_bVersionConverted, Object a_tag) {
            if (a_result == AsyncCommResult.Finished) {
                processNextStep();
            }
            else {
                writeLogLine("writeResetParameter: a_result==" + a_result.ToString());
                close();
            }
        }

        /// <summary>
        /// Waits resetDuration for the current index, then advances the index. While reset
        /// parameters remain, m_currentAction is set to PostUpdate2Delay, so the next steps are
        /// PostRestart2WriteParameter, the restart-finish check and Reset for the next index. With
        /// two reset parameters the order is Reset(0), ResetDelay, PostRestart2WriteParameter,
        /// PostUpdate2RestartFinishCheck, Reset(1), ResetDelay, then PostResetRestart.
        /// </summary>
        private void startResetDelay() {
            if (resetParameter != null) {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartResetDelay");
                
                var timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = resetDuration[m_nResetParameterIndex];
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    
                    m_nResetParameterIndex++;
                    if (m_nResetParameterIndex < resetParameter.Length) {
                        m_currentAction = CurrentAction.PostUpdate2Delay;
                    }
                    processNextStep();
                };
                timer.Start();
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// Needs POST_RESET (2) in restartConditions; startRestartDevice then writes
        /// restartParameter with restartValue.
        /// </summary>
        private void startPostResetRestart() {
            if (restartParameter != null && (restartConditions & RestartConditions.POST_RESET) == RestartConditions.POST_RESET) {
                startRestartDevice();
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// Waits restartDuration whether or not the restart step before it wrote anything.
        /// </summary>
        private void startPostResetRestartDelay() {
            m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartPostResetRestartDelay");
            
            var timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = restartDuration;
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                processNextStep();
            };
            timer.Start();
        }

        /// <summary>
        /// Resolves every configured parameter to its first writeable tree node before writing any
        /// of them, so a missing node throws before the first write. The list is rebuilt on each
        /// call. A null or empty parameter set leads straight to the next step through
        /// writeNextNonVersionCheckedParameter.
        /// </summary>
        private void startNonVersionCheckedWriteParameters() {
            m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartNonVersionCheckedWriteParameters");
            m_NonVersionWriteTreeNodes = new List<IBaseTreeNode>();
            if (nonVersionCheckedWriteParameters != null) {
                foreach (IBaseParameter bp in nonVersionCheckedWriteParameters) {
                    IEnumerable<IBaseTreeNode> itns = m_database.currentTreeTable.getParameterTreeNodes(bp);
                    if (itns == null) {
                        throw new Exception("Unable to write Parameter:" + bp.id.ToString());
                    }
                    IBaseTreeNode tn = itns.FirstOrDefault(node => node.isItemWriteable);
                    if (tn == null) {
                        throw new Exception("Unable to write Parameter:" + bp.id.ToString());
                    }
                    m_NonVersionWriteTreeNodes.Add(tn);
                }
            }
            
            m_nNonVersionWriteTreeNodeIndex = 0;
            writeNextNonVersionCheckedParameter();
        }

        /// <summary>
        /// Writes one node per call and is called again from nonVersionCheckedWriteCallback, so the
        /// writes run one after another. The counter is incremented first and used minus one: with
        /// two nodes, 1 writes node 0, 2 writes node 1, and 3 exceeds the count and moves on.
        /// </summary>
        private void writeNextNonVersionCheckedParameter() {
            m_nNonVersionWriteTreeNodeIndex++;
            if (m_nNonVersionWriteTreeNodeIndex <= m_NonVersionWriteTreeNodes.Count) {
                writeLogLine("Writing:" + m_NonVersionWriteTreeNodes[m_nNonVersionWriteTreeNodeIndex - 1].treeItemParameter?.ToString() + ":" + m_NonVersionWriteTreeNodes[m_nNonVersionWriteTreeNodeIndex - 1].treeItemParameter.Value);
                m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { m_NonVersionWriteTreeNodes[m_nNonVersionWriteTreeNodeIndex - 1] }, false, false, false, false, nonVersionCheckedWriteCallback, false, null);
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// Any result other than Finished stops the remaining writes and closes the window.
        /// </summary>
        private void nonVersionCheckedWriteCallback(AsyncCommResult a_result, Boolean a_bVersionConverted, Object a_tag) {
            if (a_result == AsyncCommResult.Finished) {
                writeNextNonVersionCheckedParameter();
            }
            else {
                writeLogLine("nonVersionCheckedWrite: a_result==" + a_result.ToString());
                close();
            }
        }

        /// <summary>
        /// A zero or negative postNonVersionCheckWriteParametersDelay skips the wait.
        /// </summary>
        private void startPostNonVersionCheckWriteParametersDelay() {
            m_ctrlProgressBar.IsIndeterminate = true;
            if (postNonVersionCheckWriteParametersDelay.TotalSeconds > 0)
            {
                var timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = postNonVersionCheckWriteParametersDelay;
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    processNextStep();
                };
                timer.Start();
            }
            else
            {
                processNextStep();
            }
        }

        /// <summary>
        /// Runs only with needsDataBackup: it clears the modified state, then connects with
        /// versionCheckOnBackupRestore passed to beginConnectToDevice; the callback writes the
        /// whole device.
        /// </summary>
        private void startWriteAllParametersForRestore() {
            if (needsDataBackup) {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartWriteAllParametersForRestore");
                
                m_applicationRemoteControl.clearModified();
                m_applicationRemoteControl.beginConnectToDevice(m_connectGuid, startWriteAllParametersForRestoreCallback, versionCheckOnBackupRestore, null);
                return;
            }
            processNextStep();
        }

        /// <summary>
        /// A call with a_bVersionConverted set returns at once. On Finished, the connection is
        /// marked open and the MessageBoxProvider is swapped for a COKMessageBoxProvider, with the
        /// original kept in m_defaultProvider, before the complete write starts.
        /// </summary>
        private void startWriteAllParametersForRestoreCallback(AsyncCommResult a_result, Boolean a_bVersionConverted, Object a_tag) {
            if (a_bVersionConverted) { return; }

            if (a_result == AsyncCommResult.Abort || a_result == AsyncCommResult.Error) {
                writeLogLine("startWriteAllParametersForRestore abort by user.");
                close();
                return;
            }

            if (a_result == AsyncCommResult.Finished) {
                m_bConnected = true;

                m_defaultProvider = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");
                COKMessageBoxProvider noMessageBoxProvider = new COKMessageBoxProvider();
                m_database.setAdditionalValue("MessageBoxProvider", noMessageBoxProvider);
                m_applicationRemoteControl.beginWriteCompleteDevice(writeParametersForRestoreCallback, null, false);
                return;
            }
            writeLogLine("startWriteAllParametersForRestore: a_result==" + a_result.ToString());
            close();
        }

        /// <summary>
        /// As in the connect callback, a call with a_bVersionConverted set returns first, leaving
        /// the swap in place. Otherwise the original provider goes back first, and if the temporary
        /// provider recorded an error, its message ends the update through processError. A Finished
        /// write then disconnects, and the disconnect callback continues the sequence.
        /// </summary>
        private void writeParametersForRestoreCallback(AsyncCommResult a_result, Boolean a_bVersionConverted, Object a_tag) {
            if (a_bVersionConverted) { return; }

            if (m_defaultProvider != null) {
                var lastProvider = (m_database.getAdditionalValue("MessageBoxProvider") as COKMessageBoxProvider);
                m_database.setAdditionalValue("MessageBoxProvider", m_defaultProvider);
                m_defaultProvider = null;

                if (lastProvider.hasError) {
                    processError(lastProvider.errorMessage);
                    return;
                }
            }

            if (a_result == AsyncCommResult.Abort || a_result == AsyncCommResult.Error) {
                writeLogLine("writeParametersForRestore abort by user.");
                close();
                return;
            }

            if (a_result == AsyncCommResult.Finished) {
                m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGuid, writeParametersForRestoreDisconnectCallback, null);
            }
            else {
                writeLogLine("writeParametersForRestore a_result==" + a_result.ToString());
                close();
            }
        }

        /// <summary>
        /// The connection counts as closed whatever the result, so cleanup will not disconnect it
        /// again.
        /// </summary>
        private void writeParametersForRestoreDisconnectCallback(AsyncCommResult a_result, Boolean a_bVersionConverted, Object a_tag) {
            m_bConnected = false;

            if (a_result == AsyncCommResult.Abort || a_result == AsyncCommResult.Error) {
                writeLogLine("writeParametersForRestoreDisconnect abort by user");
                close();
                return;
            }

            if (a_result == AsyncCommResult.Finished) {
                processNextStep();
            } else {
                writeLogLine("writeParametersForRestoreDisconnect a_result==" + a_result.ToString());
                close();
            }
        }

        /// <summary>
        /// Needs POST_BACKUP_RESTORE (4); for this step startRestartDevice prefers
        /// postBackupRestoreRestartParameter and falls back to restartParameter.
        /// </summary>
        private void startPostBackupRestart() {
            if (restartParameter != null && (restartConditions & RestartConditions.POST_BACKUP_RESTORE) == RestartConditions.POST_BACKUP_RESTORE) {
                startRestartDevice();
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// Normal end: plays the system asterisk sound, calls loadDefaults and clearModified on the
        /// application, moves the wizard to the finish page without setting an error text, then
        /// runs cleanup.
        /// </summary>
        private void moveFinish() {
            writeLogLine("moveFinish()");
            System.Media.SystemSounds.Asterisk.Play();

            m_applicationRemoteControl.loadDefaults();
            m_applicationRemoteControl.clearModified();
            
            allowMoveNext = true;
            var wizardControl = (CWizardControl)this.getLogicalParentByType(typeof(CWizardControl));
            wizardControl.moveNext();
            cleanup();
        }

        /// <summary>
        /// Chooses what to write from the current step: restartParameter2 with restartValue2 at
        /// PreBootloaderRestart2, postBackupRestoreRestartParameter with its value at
        /// PostBackupRestart when that is set, and otherwise restartParameter with restartValue.
        /// </summary>
        private void startRestartDevice() {
            m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartRestartDevice");
            if (m_currentAction == CurrentAction.PreBootloaderRestart2) {
                writeParameterToDevice(restartParameter2.communicationItem, restartValue2);
            }
            else if (m_currentAction == CurrentAction.PostBackupRestart && postBackupRestoreRestartParameter != null) {
                writeParameterToDevice(postBackupRestoreRestartParameter.communicationItem, postBackupRestoreRestartValue);
            }
            else {
                writeParameterToDevice(restartParameter.communicationItem, restartValue);
            }
        }

        /// <summary>
        /// Writes one value through the EasyCommunicationAdapter registered in the database. The
        /// handlers added here disconnect if the connect went through, dispose the adapter and then
        /// either continue with processNextStep or end with processError, so each adapter reference
        /// serves one write. bConnected tells the handlers whether connectToDevice returned.
        /// </summary>
        private void writeParameterToDevice(String a_strCommItem, String a_strCommValue) {
            bool bConnected = false;
            IEasyCommunicationAdapter communication = (IEasyCommunicationAdapter)m_database.getAdditionalValue("EasyCommunicationAdapter");
            communication.invokeObject = m_invoker;

            communication.writeAsyncResultEvent += (s, e) => {
                writeLogLine("writeParameterToDevice():writeAsyncResultEvent() " + m_currentAction.ToString());
                communication.invokeObject = null;
                if (bConnected) {
                    communication.getClientConnection().disconnectFromDevice();
                }

                communication.Dispose();
                writeLogLine("writeParameterToDevice():disconnectFromDevice() " + m_currentAction.ToString());
                processNextStep();
            };

            communication.errorResultEvent += (s, e) => {
                writeLogLine("writeParameterToDevice():errorResultEvent() " + m_currentAction.ToString());
                communication.invokeObject = null;
                if (bConnected) {
                    communication.getClientConnection().disconnectFromDevice();
                }

                communication.Dispose();
                writeLogLine("writeParameterToDevice():disconnectFromDevice() " + m_currentAction.ToString());
                processError(e.error);
            };

            writeLogLine("writeParameterToDevice():connectToDevice() " + m_currentAction.ToString());
            communication.getClientConnection().connectToDevice();
            bConnected = true;
            writeLogLine("writeParameterToDevice():writeAsync(" + a_strCommItem + "," + a_strCommValue + ") " + m_currentAction.ToString());
            communication.writeAsync(a_strCommItem, a_strCommValue);
        }

        /// <summary>
        /// The check after the first image runs only when a second image is configured; the later
        /// checks run whenever restartCheckParameter is set. It connects first, then reads the
        /// parameter until it reports the finish value.
        /// </summary>
        private void startRestartFinishCheck(Boolean a_bSecond) {
            if (!a_bSecond && string.IsNullOrEmpty(fileName2)) {
                processNextStep();
                return;
            }
            
            if (restartCheckParameter != null) {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString("strStartRestartDevice");
                m_applicationRemoteControl.beginConnectToDevice(m_connectGuid, restartFinishConnectCallback, false, null);
            }
            else {
                processNextStep();
            }
        }

        /// <summary>
        /// Finished marks the connection open, so cleanup can close it if a later read fails.
        /// </summary>
        private void restartFinishConnectCallback(AsyncCommResult a_result, Boolean a_bVersionConverted, Object a_tag) {
            if (a_result == AsyncCommResult.Abort || a_result == AsyncCommResult.Error) {
                writeLogLine("restartFinishConnect abort by user.");
                close();
                return;
            }

            if (a_result == AsyncCommResult.Finished) {
                m_bConnected = true;

                readRestartCheckParameter();
            }
            else {
                writeLogLine("restartFinishConnect a_result==" + a_result.ToString());
                close();
            }
        }

        /// <summary>
        /// Reads the parameter's first readable tree node; if none is found it throws.
        /// </summary>
        private void readRestartCheckParameter() {
            IBaseTreeNode tn = m_database.currentTreeTable.getParameterTreeNodes(restartCheckParameter).FirstOrDefault(node => node.isItemReadable);
            if (tn == null) {
                throw new Exception("Unable to read Parameter:" + restartCheckParameter.id.ToString());
            }

            m_applicationRemoteControl.beginReadTreeNodes(new IBaseTreeNode[] { tn }, false, false, false, false, restartFinishCallback, null);
        }

        /// <summary>
        /// Compares Value as a string with restartCheckFinishValue. On a mismatch it reads again
        /// straight away, and on a match it disconnects.
        /// </summary>
        private void restartFinishCallback(AsyncCommResult a_result, Boolean a_bVersionConverted, Object a_tag) {
            if (a_result == AsyncCommResult.Abort || a_result == AsyncCommResult.Error) {
                writeLogLine("restartFinish abort by user.");
                close();
                return;
            }

            if (a_result == AsyncCommResult.Finished) {
                if (restartCheckParameter.Value == restartCheckFinishValue) {
                    m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGuid, restartFinishDisconnectCallback, null);
                }
                else {
                    readRestartCheckParameter();
                }
            }
            else {
                writeLogLine("restartFinish a_result==" + a_result.ToString());
                close();
            }
        }

        /// <summary>
        /// On Abort or Error m_bConnected stays true, so cleanup still disconnects after close().
        /// </summary>
        private void restartFinishDisconnectCallback(AsyncCommResult a_result, Boolean a_bVersionConverted, Object a_tag) {
            if (a_result == AsyncCommResult.Abort || a_result == AsyncCommResult.Error) {
                writeLogLine("restartFinishDisconnect abort by user.");
                close();
                return;
            }

            m_bConnected = false;

            if (a_result == AsyncCommResult.Finished) {
                processNextStep();
            }
            else {
                writeLogLine("restartFinishDisconnect a_result==" + a_result.ToString());
                close();
            }
        }

        /// <summary>
        /// Closes the owning window. Outside the Closing handler it sets m_bAllowClose, so the
        /// handler skips the question and runs cleanup. Inside the handler it only sets
        /// m_bForceCloseInClosing, which the handler then honours.
        /// </summary>
        private void close() {
            if (m_bInClosing) {
                m_bForceCloseInClosing = true;
            }
            else {
                m_bAllowClose = true;
                m_timer.Stop();
                ((System.Windows.Window)this.getLogicalParentByType(typeof(System.Windows.Window))).Close();
            }
        }

        /// <summary>
        /// Writes the whole configuration to the log at the start, leaving out optional parameters
        /// that are not set. Reset entries are logged by index from the three parallel arrays.
        /// </summary>
        private void writeSettingLog() {
            writeLogLine("fileName:" + fileName);
            writeLogLine("connection:" + connection);
            writeLogLine("needsDataBackup:" + needsDataBackup.ToString());
            writeLogLine("versionCheckOnBackupRestore:" + versionCheckOnBackupRestore.ToString());
            writeLogLine("userLevel:" + userLevel.ToString());
            writeLogLine("updatedVERVersion:" + updatedVERVersion.ToString());
            if (resetParameter != null) {
                for (int i = 0; i < resetParameter.Length; i++) {
                    writeLogLine("resetParameter[" + i.ToString() + "]:" + resetParameter[i]?.ToString());
                    writeLogLine("resetValue[" + i.ToString() + "]:" + resetValue[i]);
                    writeLogLine("resetDuration[" + i.ToString() + "]:" + resetDuration[i].TotalSeconds.ToString());
                }
            }
            if (restartParameter != null) {
                writeLogLine("restartParameter:" + restartParameter?.ToString());
                writeLogLine("restartValue:" + restartValue);
            }
            if (restartParameter2 != null) {
                writeLogLine("restartParameter2:" + restartParameter2?.ToString());
                writeLogLine("restartValue2:" + restartValue2);
            }
            if (postBackupRestoreRestartParameter != null) {
                writeLogLine("postBackupRestoreRestartParameter:" + postBackupRestoreRestartParameter?.ToString());
                writeLogLine("postBackupRestoreRestartValue:" + postBackupRestoreRestartValue);
            }
            writeLogLine("restartDuration:" + restartDuration.TotalSeconds.ToString());
            writeLogLine("postUpdateDelay:" + postUpdateDelay.TotalSeconds.ToString());
            if (preUpdateWriteParameter != null) {
                writeLogLine("preUpdateWriteParameter:" + preUpdateWriteParameter?.ToString());
                writeLogLine("preUpdateWriteValue:" + preUpdateWriteValue);
            }
            writeLogLine("postPreUpdateWriteParameterDelay:" + postPreUpdateWriteParameterDelay.ToString());
            if (preUpdate2WriteParameter != null) {
                writeLogLine("preUpdate2WriteParameter:" + preUpdate2WriteParameter?.ToString());
                writeLogLine("preUpdate2WriteValue:" + preUpdate2WriteValue);
            }
            writeLogLine("postPreUpdate2WriteParameterDelay:" + postPreUpdate2WriteParameterDelay.ToString());
            if (postRestartWriteParameter != null) {
                writeLogLine("postRestartWriteParameter:" + postRestartWriteParameter?.ToString());
                writeLogLine("postRestartWriteValue:" + postRestartWriteValue);
            }
            writeLogLine("restartConditions:" + restartConditions.ToString());
            if (nonVersionCheckedWriteParameters != null) {
                foreach (IBaseParameter ba in nonVersionCheckedWriteParameters) {
                    writeLogLine("nonVersionCheckedWriteParameter:" + ba?.ToString());
                }
            }
            writeLogLine("postNonVersionCheckWriteParametersDelay:" + postNonVersionCheckWriteParametersDelay.ToString());
            if (preUpdateCheckParameter != null) {
                writeLogLine("preUpdateCheckParameter:" + preUpdateCheckParameter?.ToString());
                writeLogLine("preUpdateMinValue:" + preUpdateMinValue.ToString());
                writeLogLine("preUpdateMaxValue:" + preUpdateMaxValue.ToString());
                writeLogLine("preUpdateCheckErrorMessage:" + preUpdateCheckErrorMessage);
            }
            if (restartCheckParameter != null) {
                writeLogLine("restartCheckParameter:" + restartCheckParameter?.ToString());
                writeLogLine("restartCheckFinishValue:" + restartCheckFinishValue);
            }
            if (!string.IsNullOrEmpty(fileName2)) {
                writeLogLine("fileName2:" + fileName2);
                writeLogLine("firmwareUpdate2Message:" + firmwareUpdate2Message);
            }
        }

        /// <summary>
        /// Firmware file flashed in the first phase.
        /// </summary>
        public String fileName { get; set; }
        /// <summary>
        /// Connection passed to changeCommunication before each reboot command.
        /// </summary>
        public String connection { get; set; }
        public Boolean needsDataBackup { get; set; }
        public Boolean versionCheckOnBackupRestore { get; set; }
        /// <summary>
        /// Parallel arrays with one entry per reset pass; resetValue and resetDuration are indexed
        /// by the same position as resetParameter.
        /// </summary>
        public IBaseParameter[] resetParameter { get; set; }
        public String[] resetValue { get; set; }
        public TimeSpan[] resetDuration { get; set; }
        public IBaseParameter restartParameter { get; set; }
        public String restartValue { get; set; }
        public IBaseParameter restartParameter2 { get; set; }
        public String restartValue2 { get; set; }
        public IBaseParameter postBackupRestoreRestartParameter { get; set; }
        public String postBackupRestoreRestartValue { get; set; }
        /// <summary>
        /// Wait after the post-reset restart step.
        /// </summary>
        public TimeSpan restartDuration { get; set; }
        public TimeSpan postPreUpdateWriteParameterDelay { get; set; }
        public TimeSpan postPreUpdate2WriteParameterDelay { get; set; }
        public TimeSpan postNonVersionCheckWriteParametersDelay { get; set; }
        public IBaseParameter preUpdateWriteParameter { get; set; }
        public String preUpdateWriteValue { get; set; }
        public IBaseParameter preUpdate2WriteParameter { get; set; }
        public String preUpdate2WriteValue { get; set; }
        public IBaseParameter postRestartWriteParameter { get; set; }
        public String postRestartWriteValue { get; set; }
        /// <summary>
        /// Flag set that chooses which of the four restart steps write a restart value.
        /// </summary>
        public RestartConditions restartConditions { get; set; }
        /// <summary>
        /// Written one at a time after the reset steps, each to its first writeable tree node.
        /// </summary>
        public IEnumerable<IBaseParameter> nonVersionCheckedWriteParameters { get; set; }
        public IBaseParameter preUpdateCheckParameter { get; set; }
        public Double preUpdateMinValue { get; set; }
        public Double preUpdateMaxValue { get; set; }
        public String preUpdateCheckErrorMessage { get; set; }
        /// <summary>
        /// Read repeatedly after restarts until it equals restartCheckFinishValue; null skips every
        /// restart-finish check.
        /// </summary>
        public IBaseParameter restartCheckParameter { get; set; }
        public String restartCheckFinishValue { get; set; }
        public String firmwareUpdate2Message { get; set; }
        /// <summary>
        /// Optional second firmware file; when empty, the second manager, its flashing and the
        /// restart-finish check after the first image are all skipped.
        /// </summary>
        public String fileName2 { get; set; }

        /// <summary>
        /// Declaration order is execution order: processNextStep increments this value and
        /// startResetDelay jumps back to PostUpdate2Delay, so inserting or moving members changes
        /// the sequence.
        /// </summary>
        private enum CurrentAction {
            Start = 0,
            CheckPreUpdate,
            ReadingBackup,
            PreUpdateWriteParameter,
            PostPreUpdateWriteParameterDelay,
            PreBootloaderRestart,
            FirmwareUpdate,
            PostUpdateDelay,
            PostRestartWriteParameter,
            PostUpdateRestartFinishCheck,
            PreUpdate2WriteParameter,
            PostPreUpdate2WriteParameterDelay,
            FirmwareUpdate2Message,
            PreBootloaderRestart2,
            FirmwareUpdate2,
            ConvertVersion,
            PostUpdate2Delay,
            PostRestart2WriteParameter,
            PostUpdate2RestartFinishCheck,
            Reset,
            ResetDelay,
            PostResetRestart,
            PostResetRestartDelay,
            PostResetRestartWriteParameter,
            PostResetRestartFinishCheck,
            NonVersionCheckedWriteParameters,
            PostNonVersionCheckWriteParametersDelay,
            RestoreBackup,
            PostBackupRestart,
            MoveToFinishPage,
        }

        /// <summary>
        /// Bit flags that can be combined to restart at several points, for example PRE_BOOTLOADER
        /// | POST_BACKUP_RESTORE = 5.
        /// </summary>
        [Flags]
        public enum RestartConditions {
            NONE = 0,
            PRE_BOOTLOADER = 1,
            POST_RESET = 2,
            POST_BACKUP_RESTORE = 4,
            PRE_BOOTLOADER2 = 8
        }
    }
}
