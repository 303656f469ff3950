/*
 * Base class for bootloader commands run by an asynchronous processing queue. process() resets the
 * state and initializes this command and its registered sub-commands recursively. It then raises
 * Executing, sizes the progress from the step counts of the whole sub-command tree and calls the
 * subclass's execute(). Every progress change, including those forwarded from sub-commands, goes
 * through one deduplicating onProgressChanged path that raises ProgressChanged. Errors from
 * initialization, execute() or parameter writes set the Failed flag and an error text. The command
 * always ends with Executed set and the Executed event raised.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.LittleTools;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
    public abstract class CSspBaseBootloaderCommand : IAsyncProcessingQueueCommand
    {
        /// <summary>
        /// A bit set so that Failed can be added to Executing and still be there after Executing is
        /// cleared at the end of process().
        /// </summary>
        [Flags]
        private enum ECommandStates
        {
            NotExecuted = 0x0,
            Executing = 0x1,
            Executed = 0x2,
            Cancelled = 0x4,
            Failed = 0x8
        }

        /// <summary>
        /// These three fields hold the last values sent through ProgressChanged. onProgressChanged
        /// compares against them to suppress repeated identical events.
        /// </summary>
        private bool m_bLastIsError;

        private int m_nFinishedProgressStepsCount;

        /// <summary>
        /// The sum of the progressStepsCount of sub-commands that have already reported progress
        /// above 99. It is used as the base offset for progress reported by the sub-command that is
        /// currently running.
        /// </summary>
        private int m_nFinishedProgressStepsIncludingSubCommandsCount;

        private int m_nLastProgress = -1;

        private int m_nProgress;

        /// <summary>
        /// The total steps of this command plus all nested sub-commands. It is recalculated right
        /// before execute() and is the denominator for every percentage.
        /// </summary>
        private int m_nProgressStepsIncludingSubCommandsCount;

        private string m_strLastActionText = string.Empty;

        private ECommandStates m_state;

        private List<CSspBaseBootloaderCommand> m_subCommandsList = new List<CSspBaseBootloaderCommand>();

        public abstract string actionInfoText { get; }

        public int asyncDelay { get; set; }

        public string cancelledInfoText
        {
            get
            {
                return actionInfoText + CSspLibLanguageManager.getString("strCancelledSuffix");
            }
        }

        public CSspBaseBootloaderCommand currentSubCommand { get; protected set; }

        public EDeviceFunctionErrorEnum errorEnum { get; protected set; }

        public string errorText { get; private set; }

        public abstract string executedInfoText { get; }

        public abstract string executingInfoText { get; }

        public string failedInfoText
        {
            get
            {
                return actionInfoText + CSspLibLanguageManager.getString("strFailedSuffix");
            }
        }

        /// <summary>
        /// Setting the count reports a percentage of all steps, capped at 99 so that only the end
        /// of process() reports 100. Example: with 4 total steps, setting 2 reports 100*2/4 = 50,
        /// and setting 4 reports 99. When the total is 0, nothing is reported.
        /// </summary>
        public int finishedProgressStepsCount
        {
            get
            {
                return m_nFinishedProgressStepsCount;
            }
            set
            {
                m_nFinishedProgressStepsCount = value;
                if (m_nProgressStepsIncludingSubCommandsCount != 0)
                {
                    int num = 100 * m_nFinishedProgressStepsCount / m_nProgressStepsIncludingSubCommandsCount;
                    onProgressChanged((num > 99) ? 99 : num);
                }
            }
        }

        public bool isAsync { get; set; }

        public virtual bool isCancelled
        {
            get
            {
                return (m_state & ECommandStates.Cancelled) == ECommandStates.Cancelled;
            }
            // Setting true replaces every state flag with Cancelled, including Executing, and
            // reports 100 with the cancelled text. Setting false does nothing, so a cancellation
            // is only cleared when process() runs again.
            set
            {
                if (value)
                {
                    m_state = ECommandStates.Cancelled;
                    m_nProgress = 100;
                    onProgressChanged(m_nProgress, cancelledInfoText, a_bIsError: false);
                    CTracer.traceInfo("CSspBaseBootloaderCommand.isCancelled", "Command \"" + id + "\" was cancelled");
                }
            }
        }

        public bool isExecuted
        {
            get
            {
                return (m_state & ECommandStates.Executed) == ECommandStates.Executed;
            }
        }

        public bool isExecuting
        {
            get
            {
                return (m_state & ECommandStates.Executing) == ECommandStates.Executing;
            }
        }

        public bool isFailed
        {
            get
            {
                return (m_state & ECommandStates.Failed) == ECommandStates.Failed;
            }
        }

        public int progress
        {
            get
            {
                return m_nProgress;
            }
        }

        public virtual int progressStepsCount
        {
            get
            {
                return 1;
            }
        }

        public CSspBaseBootloaderCommand[] progressAffectingSubCommands
        {
            get
            {
                return m_subCommandsList.ToArray();
            }
        }

        protected IBootloaderCommandActions bootloaderCommandActions { get; private set; }

        public abstract string id { get; }

        public event EventHandler Executed;

        public event EventHandler Executing;

        public event EventHandler<CProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// currentSubCommand starts as the command itself until a subclass sets it to another
        /// command.
        /// </summary>
        public CSspBaseBootloaderCommand(IBootloaderCommandActions a_bootloaderCommandActions)
        {
            bootloaderCommandActions = a_bootloaderCommandActions;
            isAsync = true;
            currentSubCommand = this;
        }

        /// <summary>
        /// Handles events from registered sub-commands. A sub-command's progress is mapped into
        /// this command's range: finished sub-command steps, plus the sender's finished steps, plus
        /// this command's own finished steps, all divided by the total. Example: parent 1 step and
        /// two children of 1 step (total 3). The first child reports 100, and its step is added
        /// after reporting. The second child, with one finished step, then gives 100*(1+1+0)/3 =
        /// 66. The sub-command's text and error flag are forwarded unchanged. Events are ignored
        /// once this command is cancelled.
        /// </summary>
        private void subCommand_ProgressChanged(object a_sender, CProgressChangedEventArgs a_progressChangedEventArgs)
        {
            if (!isCancelled)
            {
                CSspBaseBootloaderCommand cSspBaseBootloaderCommand = (CSspBaseBootloaderCommand)a_sender;
                m_nProgress = (int)((double)(100 * (m_nFinishedProgressStepsIncludingSubCommandsCount + cSspBaseBootloaderCommand.finishedProgressStepsCount + finishedProgressStepsCount)) / m_nProgressStepsIncludingSubCommandsCount);
                onProgressChanged((m_nProgress > 99) ? 99 : m_nProgress, a_progressChangedEventArgs.actionText, a_progressChangedEventArgs.isError);
                if (a_progressChangedEventArgs.progress > 99)
                {
                    m_nFinishedProgressStepsIncludingSubCommandsCount += cSspBaseBootloaderCommand.progressStepsCount;
                }
            }
        }

        protected abstract void execute();

        /// <summary>
        /// The order matters here. The state is reset first, so a rerun starts clean and a stale
        /// Cancelled or Failed flag is dropped. The step total is computed only after initialize(),
        /// because initialize() may register sub-commands. Executing is raised even when
        /// initialization failed, while execute() runs only if nothing failed or cancelled.
        /// </summary>
        public void process()
        {
            m_bLastIsError = false;
            m_nFinishedProgressStepsCount = 0;
            m_nLastProgress = -1;
            m_state = ECommandStates.Executing;
            m_strLastActionText = string.Empty;
            errorText = null;
            try
            {
                try
                {
                    baseInitializeCommand(this);
                }
                catch (Exception ex)
                {
                    errorEnum = EDeviceFunctionErrorEnum.ExecutionError;
                    setError(ex.Message);
                }
                if (Executing != null)
                {
                    this.Executing(this, EventArgs.Empty);
                }
                if (!isCancelled && !isFailed)
                {
                    recalculateProgressStepsIncludingSubCommandsCount();
                    onProgressChanged(0);
                    execute();
                }
            }
            catch (Exception ex2)
            {
                CTracer.traceException("CSspBaseBootloaderCommand.process", ex2, id);
                errorEnum = EDeviceFunctionErrorEnum.ExecutionError;
                setError(ex2.Message);
            }
            // Failed and Cancelled flags survive here; only Executing is swapped for Executed.
            // Because setError and cancellation already report 100, this final 100 with the
            // executed text is sent only after a normal finish.
            m_state &= ~ECommandStates.Executing;
            m_state |= ECommandStates.Executed;
            if (m_nProgress != 100)
            {
                onProgressChanged(100);
            }
            if (this.Executed != null)
            {
                this.Executed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Initializes depth-first, parent before children. A failed or cancelled command stops the
        /// descent into its own sub-commands, but its siblings are still initialized.
        /// </summary>
        private void baseInitializeCommand(CSspBaseBootloaderCommand a_command)
        {
            a_command.initialize();
            if (!a_command.isFailed && !a_command.isCancelled)
            {
                CSspBaseBootloaderCommand[] progressAffectingSubCommands = a_command.progressAffectingSubCommands;
                foreach (CSspBaseBootloaderCommand a_command2 in progressAffectingSubCommands)
                {
                    baseInitializeCommand(a_command2);
                }
            }
        }

        /// <summary>
        /// Returns this command's steps plus all nested sub-command steps. Example: own 1 plus two
        /// children of 1 gives 3. The field is overwritten by each recursive call, but += reads the
        /// field before the call, so each level adds the child's total to its own partial sum. The
        /// outermost level writes last, leaving the whole-tree total in the field.
        /// </summary>
        private int getProgressStepsIncludingSubCommandsCount(CSspBaseBootloaderCommand a_command)
        {
            m_nProgressStepsIncludingSubCommandsCount = a_command.progressStepsCount;
            CSspBaseBootloaderCommand[] progressAffectingSubCommands = a_command.progressAffectingSubCommands;
            foreach (CSspBaseBootloaderCommand a_command2 in progressAffectingSubCommands)
            {
                m_nProgressStepsIncludingSubCommandsCount += getProgressStepsIncludingSubCommandsCount(a_command2);
            }
            return m_nProgressStepsIncludingSubCommandsCount;
        }

        protected virtual void initialize()
        {
        }

        /// <summary>
        /// Maps a parameter error to an error category and a localized message. Timeouts get a
        /// fixed text. Any other error puts the parameter's error text into the communication error
        /// template, and NO_ERROR leaves the state untouched.
        /// </summary>
        protected void handleParameterError(CReadWriteParameter a_parameter)
        {
            switch (a_parameter.error.errorEnum)
            {
                case RWParameterErrorEnum.NO_ERROR:
                    break;
                case RWParameterErrorEnum.TIMEOUT:
                    errorEnum = EDeviceFunctionErrorEnum.Timeout;
                    setError(CSspLibLanguageManager.getString("strTimeoutText"));
                    break;
                default:
                    errorEnum = EDeviceFunctionErrorEnum.CommunicationError;
                    setError(CSspLibLanguageManager.getString("strCommunicationErrorText").Replace("$CommunicationErrorDetails$", a_parameter.error.errorText));
                    break;
            }
        }

        /// <summary>
        /// The text is chosen from the value: below 100 it is the executing text, and at 100 it is
        /// the executed text.
        /// </summary>
        private void onProgressChanged(int a_nProgress)
        {
            m_nProgress = a_nProgress;
            onProgressChanged(m_nProgress, (m_nProgress < 100) ? executingInfoText : executedInfoText, a_bIsError: false);
        }

        /// <summary>
        /// Values outside 0..100 are traced and dropped without raising an event. An event is
        /// raised only when the progress, the text or the error flag differs from the last raised
        /// one, so repeated identical reports produce one event.
        /// </summary>
        private void onProgressChanged(int a_nProgress, string a_strActionText, bool a_bIsError)
        {
            if (a_nProgress < 0 || a_nProgress > 100)
            {
                CTracer.traceError("CSspBaseBootloaderCommand.onProgressChanged", "The progress value (" + a_nProgress + ") is out of bounds");
            }
            else if (a_nProgress != m_nLastProgress || !(a_strActionText == m_strLastActionText) || a_bIsError != m_bLastIsError)
            {
                m_bLastIsError = a_bIsError;
                m_nLastProgress = a_nProgress;
                m_strLastActionText = a_strActionText;
                if (this.ProgressChanged != null)
                {
                    this.ProgressChanged(this, new CProgressChangedEventArgs(a_nProgress, a_strActionText, a_bIsError));
                }
            }
        }

        protected void recalculateProgressStepsIncludingSubCommandsCount()
        {
            getProgressStepsIncludingSubCommandsCount(this);
        }

        /// <summary>
        /// Null is ignored. Each call subscribes once, so registering the same command twice counts
        /// its steps twice and forwards its events twice.
        /// </summary>
        public void registerProgressAffectingSubCommand(CSspBaseBootloaderCommand a_subCommand)
        {
            if (a_subCommand != null)
            {
                m_subCommandsList.Add(a_subCommand);
                a_subCommand.ProgressChanged += subCommand_ProgressChanged;
            }
        }

        /// <summary>
        /// An empty or null message falls back to the failed text. Progress jumps to 100 with the
        /// failed text and the error flag set, which also stops process() from later sending the
        /// executed text.
        /// </summary>
        protected void setError(string a_strErrorMessage)
        {
            errorText = ((!string.IsNullOrEmpty(a_strErrorMessage)) ? a_strErrorMessage : failedInfoText);
            m_state |= ECommandStates.Failed;
            m_nProgress = 100;
            onProgressChanged(m_nProgress, failedInfoText, a_bIsError: true);
            CTracer.traceError("CSspBaseBootloaderCommand.setError", "Error Source: \"" + id + "\" - Error Message: \"" + a_strErrorMessage + "\"");
        }
    }
}
