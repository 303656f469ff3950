using System;
using System.Collections.Generic;
using System.Diagnostics;
using IXRIRIO.Common.Collections;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// Base class for command objects used by the named commands system
    /// which are progress capable via CBaseProgressCapableCommand
    /// </summary>
    public abstract class CBaseProgressCapableCommand : CBaseCommand
    {
        #region Fields

        private bool m_bLastIsError;
        private CBaseProgressCapableCommand m_currentSubCommand;
        private int m_nFinishedProgressStepsCount;
        private int m_nFinishedProgressStepsCountOffset;
        private int m_nLastProgress = -1;
        private int m_nProgress;
        private int m_nProgressStepsCount;
        private object m_progressLock = new object();
        private string m_strLastActionText = string.Empty;

        /// <summary>
        /// The value per sub command says whether its progress feeds this command; insertion order
        /// fixes the order of sub progress infos.
        /// </summary>
        private COrderedDictionary<CBaseProgressCapableCommand, Boolean>
            m_subCommandsDic = new COrderedDictionary<CBaseProgressCapableCommand, Boolean>();

        #endregion Fields

        #region Event

        /// <summary>
        /// Event informing an external object about a
        /// command's progress change
        /// </summary>
        /// <remarks>
        /// Use this event with care in C# GUI applications. As the event is
        /// raised multiple times (at least for every sub command), a
        /// BeginInvoke could trigger the GUI thread too often. It may appear
        /// that the GUI thread gets flooded and getting
        /// unresponsive because of that.
        /// </remarks>
        public event EventHandler<CProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Event is raised when the executing Command object is about
        /// to execute a SubCommand object.
        /// </summary>
        public event EventHandler<CSubCommandExecutingEventArgs> SubCommandExecuting;

        #endregion Event

        #region AbstractInfo

        public bool containsWarning
        {
            get { return !string.IsNullOrEmpty(this.warning); }
        }

        public int finishedProgressStepsCount
        {
            get { return this.m_nFinishedProgressStepsCount; }

            set
            {
                this.m_nFinishedProgressStepsCount = value;

                int nProgress;

                // Example: 3 of 8 steps gives 300 / 8 = 37 (integer division); with no steps
                // declared the value jumps to 100.
                if (this.m_nProgressStepsCount > 0)
                {
                    nProgress = (this.m_nFinishedProgressStepsCount * 100) / this.progressStepsCount;
                }
                else
                {
                    nProgress = 100;
                }

                // With the End option progress is capped at 99 here, so 100 is reported only from
                // onExecuted or setError.
                if (this.oneHundredPerCentApplyingMoment == EOneHundredPerCentApplyingOptions.End)
                {
                    nProgress = nProgress > 99 ? 99 : nProgress;
                }

                this.onProgressChanged(nProgress);
            }
        }

        public EOneHundredPerCentApplyingOptions oneHundredPerCentApplyingMoment { get; set; }

        public CBaseProgressCapableCommand parent { get; private set; }

        /// <summary>
        /// Current progress in per cent
        /// </summary>
        public int progress
        {
            get { return this.m_nProgress; }
        }

        public bool progressInfoSuppressionEnabled { get; set; }

        /// <summary>
        /// Total count of progress steps
        /// </summary>
        public int progressStepsCount
        {
            // get - read-only from client perspective
            get
            {
                return this.m_nProgressStepsCount;
            }

            // Must be set before steps are reported; the ratio uses it directly and values above
            // it exceed 100, which onProgressChanged rejects.
            protected set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("The count of progress steps may not be negative!");
                }

                this.m_nProgressStepsCount = value;
            }
        }

        /// <summary>
        /// If true, a Cancel request gets treated equivalently to an error in the progress info
        /// </summary>
        public bool treatCancelAsError { get; set; }

        public string warning { get; private set; }

        #endregion AbstractInfo

        #region SubCommands

        /// <summary>
        /// Resets the progress counters and clears the registered sub commands.
        /// </summary>
        protected void reset()
        {
            // Does not clear the last reported progress text or error flag; those are reset in
            // onExecuting.
            this.m_nFinishedProgressStepsCount = 0;
            this.m_nFinishedProgressStepsCountOffset = 0;

            this.m_nLastProgress = -1;
            this.m_nProgress = 0;

            this.m_subCommandsDic.Clear();
        }

        public void setWarning(string a_strWarningMessage)
        {
            this.warning = a_strWarningMessage;

            // Warnings are written through the error trace channel.
            CTracer.traceError("CBaseProgressCapableCommand.setWarning",
                               "Warning Source: \"" + this.id + "\"" +
                               " - Warning Message: \"" + a_strWarningMessage + "\"");
        }

#endregion SubCommands

        #region Constructors

        public CBaseProgressCapableCommand()
        {
            this.isAsync = true;

            // Cancelled commands report isError in their progress info unless a caller sets this
            // false.
            this.treatCancelAsError = true;
        }

#endregion Constructors

        #region SubCommand Event Handler

        /// <summary>
        /// Command is a member of another command object and reports its progress,
        /// updating the parent command object's progress.
        /// </summary>
        /// <param name="a_sender">Sub command</param>
        /// <param name="a_progressChangedEventArgs">Progress change data</param>
        private void a_subCommand_ProgressChanged(object a_sender,
                                                  CProgressChangedEventArgs a_progressChangedEventArgs)
        {
            CBaseProgressCapableCommand subCommand = (CBaseProgressCapableCommand)a_sender;

            // progress is only passed through if the sub command is supposed to update the
            // progress info of its parent
            if (this.m_subCommandsDic.ContainsKey(subCommand) &&
                this.m_subCommandsDic[subCommand])
            {
                // finishedCommandStepsCount is derived from the sub-command's finishedCommandStepsCount
                // which also is a running value.
                this.finishedProgressStepsCount = this.m_nFinishedProgressStepsCountOffset +
                                                  subCommand.finishedProgressStepsCount;

                // case > 99%: the sub-commands absolute completed steps are counted
                // in a separate member which contributes to the absolute sum of the
                // parent command's progress.
                if (subCommand.progress > 99)
                {
                    this.m_nFinishedProgressStepsCountOffset += subCommand.finishedProgressStepsCount;
                }
            }
        }

#endregion SubCommand Event Handler

        #region ProgressInfo

        /// <summary>
        /// Cancelling a command also cancels its currently executing sub command.
        /// </summary>
        public override bool isCancelled
        {
            get
            {
                return base.isCancelled;
            }
            // Unlike the base setter, false is not ignored here: the cancelled progress message is
            // sent and passed to the sub command anyway.
            set
            {
                // sets the Cancelled state
                base.isCancelled = value;

                if (this.m_currentSubCommand != null)
                {
                    this.m_currentSubCommand.isCancelled = value;
                }

                // deliver the cancellation progress message
                this.onProgressChanged(this.m_nProgress, this.cancelledInfoText, false);
            }
        }

        protected override void onExecuted()
        {
            // Guarantees a final 100 % report before Executed subscribers run, unless setError
            // already reached 100.
            if (this.m_nProgress != 100)
            {
                this.onProgressChanged(100);
            }

            base.onExecuted();
        }

        protected override void onExecuting()
        {
            // Base Executing subscribers run before the counters reset and the 0 % report, so they
            // still see the previous run's values.
            base.onExecuting();

            // reset the commands progress properties
            this.m_bLastIsError = false;
            // Only the steps counter is reset; the sub step offset and registered sub commands
            // persist unless reset() is called.
            this.m_nFinishedProgressStepsCount = 0;
            this.m_nLastProgress = -1;
            this.m_strLastActionText = string.Empty;

            this.onProgressChanged(0);
        }

        /// <summary>
        /// Overridden setError method which at least ends the progress info
        /// feedback.
        /// </summary>
        /// <param name="a_strErrorMessage">Error message</param>
        public override void setError(string a_strErrorMessage)
        {
            base.setError(a_strErrorMessage);

            // Progress is forced to 100 so monitors polling for 100 % stop after a failure.
            this.m_nProgress = 100;
            this.onProgressChanged(this.m_nProgress,
                                   this.failedInfoText,
                                   true);
        }

#endregion ProgressInfo

        #region Progress handling

        /// <summary>
        /// Executes a sub command whose progress contributes to the progress of this command
        /// and whose errors are applied to this command.
        /// </summary>
        /// <param name="a_subCommand">subcommand to be executed.</param>
        /// <returns>true on success, false if the sub command is null, failed or was cancelled.</returns>
        [DebuggerStepThrough]
        protected bool executeSubCommand(CBaseProgressCapableCommand a_subCommand)
        {
            return this.executeSubCommand(a_subCommand, true, true);
        }

        /// <summary>
        /// Executes a sub command whose errors are applied to this command.
        /// </summary>
        /// <param name="a_subCommand">Sub command</param>
        /// <param name="a_bIsParentProgressAffecting">
        /// if false, the sub command won't contribute
        /// to the parent command's progress.
        /// </param>
        [DebuggerStepThrough]
        protected bool executeSubCommand(CBaseProgressCapableCommand a_subCommand,
                                         bool a_bIsParentProgressAffecting)
        {
            return this.executeSubCommand(a_subCommand, a_bIsParentProgressAffecting, true);
        }

        protected bool executeSubCommand(CBaseProgressCapableCommand a_subCommand,
                                         bool a_bIsParentProgressAffecting,
                                         bool a_applySubCommandErrors)
        {
            // A null sub command counts as failure without touching this command's state.
            if (a_subCommand == null)
            {
                return false;
            }

            // added in order to make isCancelled work for the child command at hand
            this.m_currentSubCommand = a_subCommand;

            // granting access to the parent command
            this.m_currentSubCommand.parent = this;

            // registering whether or not the sub command's progress
            // affects the progress of its parent command

            lock (this.m_progressLock)
            {
                if (!this.m_subCommandsDic.ContainsKey(a_subCommand))
                {
                    this.m_subCommandsDic.Add(a_subCommand, a_bIsParentProgressAffecting);
                }
                else
                {
                    this.m_subCommandsDic[a_subCommand] = a_bIsParentProgressAffecting;
                }
            }

            // the beginning of the commands execution is broadcasted
            if (this.SubCommandExecuting != null)
            {
                this.SubCommandExecuting(this, new CSubCommandExecutingEventArgs(a_subCommand));
            }

            // the sub-command progress changed event handler is bound only
            // for the time of the sub command's execution
            a_subCommand.ProgressChanged += this.a_subCommand_ProgressChanged;

            // An exception from the sub command's Executed subscribers escapes here and leaves the
            // handler attached.
            a_subCommand.process();

            a_subCommand.ProgressChanged -= this.a_subCommand_ProgressChanged;

            // sub command errors are passed to the parent only if requested
            if (a_subCommand.isFailed & a_applySubCommandErrors)
            {
                // pass the subcommand error to the parent's error member
                this.setError(a_subCommand.errorText);
                return false;
            }

            if (a_subCommand.isCancelled)
            {
                // Cancellation propagates upward, setting this command cancelled and emitting its
                // cancelled progress message.
                this.isCancelled = true;
                return false;
            }
            else if (this.isCancelled || this.isFailed)
            {
                return false;
            }

            return true;
        }

        #endregion Progress handling

        #region Information retrieval function

        /// <summary>
        /// A container object of progress info data for external progress monitoring
        /// </summary>
        /// <returns>
        /// TProgressInfo object
        /// </returns>
        public virtual TProgressInfo getProgressInfo()
        {
            // Locked so the sub command list and last reported values form one consistent snapshot
            // against concurrent progress reports.
            lock (this.m_progressLock)
            {
                var subProgressInfoList = new List<TProgressInfo>(this.m_subCommandsDic.Count);

                foreach (CBaseProgressCapableCommand subCommand in this.m_subCommandsDic.Keys)
                {
                    if (!subCommand.progressInfoSuppressionEnabled)
                    {
                        // Recurses into each sub command, which takes its own lock; suppressed sub
                        // commands and their children are omitted.
                        subProgressInfoList.Add(subCommand.getProgressInfo());
                    }
                }

                var bIsError = this.isFailed;

                if (!bIsError &&
                    this.treatCancelAsError)
                {
                    bIsError = this.isCancelled;
                }

                // Reports the last emitted progress, not m_nProgress, so it is -1 before the first
                // report.
                return new TProgressInfo(this.m_strLastActionText,
                                         this.m_nLastProgress,
                                         bIsError,
                                         this.errorText,
                                         subProgressInfoList.ToArray());
            }
        }

#endregion Information retrieval function

        /// <summary>
        /// Sets and feeds a new progress event back
        /// to the client
        /// </summary>
        /// <param name="a_nProgress">progress value</param>
        private void onProgressChanged(int a_nProgress)
        {
            this.m_nProgress = a_nProgress;

            this.onProgressChanged(this.m_nProgress,
                                   this.m_nProgress < 100 ? this.executingInfoText : this.executedInfoText,
                                   false);
        }

        /// <summary>
        /// Sets and feeds a new progress event back
        /// to the client
        /// </summary>
        /// <param name="a_nProgress">progress value</param>
        /// <param name="a_strActionText">action information text</param>
        /// <param name="a_bIsError">true, if they call to this function was thrown after a failed execution sequence</param>
        private void onProgressChanged(int a_nProgress, string a_strActionText, bool a_bIsError)
        {
            // Values outside 0..100 are only traced, never clamped or raised.
            if ((a_nProgress < 0) || (a_nProgress > 100))
            {
                CTracer.traceError("CBaseCommand.onProgressChanged",
                                   "The progress value (" + a_nProgress + ") is out of bounds");
                return;
            }

            // Identical consecutive reports are dropped to avoid flooding subscribers.
            if ((a_nProgress == this.m_nLastProgress) &&
                (a_strActionText == this.m_strLastActionText) &&
                (a_bIsError == this.m_bLastIsError))
            {
                return;
            }

            lock (this.m_progressLock)
            {
                // After an error is recorded, text and error flag freeze, so later reports cannot
                // hide the failure in getProgressInfo.
                if (!this.m_bLastIsError)
                {
                    this.m_bLastIsError = a_bIsError;

                    this.m_strLastActionText = a_strActionText;
                }

                this.m_nLastProgress = a_nProgress;
            }

            if (this.ProgressChanged != null)
            {
                // The event carries the new values even when the stored text stayed frozen by an
                // earlier error.
                this.ProgressChanged(this, new CProgressChangedEventArgs(a_nProgress, a_strActionText, a_bIsError));
            }
        }
    }

    /// <summary>
    /// Event callback argument class for the sub command execution notification
    /// </summary>
    public class CSubCommandExecutingEventArgs : EventArgs
    {
        public CBaseProgressCapableCommand subCommand { get; private set; }

        public CSubCommandExecutingEventArgs(CBaseProgressCapableCommand a_subCommand)
        {
            this.subCommand = a_subCommand;
        }
    }

    /// <summary>
    /// Event callback argument class for the command progress notification
    /// </summary>
    public class CProgressChangedEventArgs : EventArgs
    {
        public string actionText { get; private set; }

        public bool isError { get; private set; }

        public int progress { get; private set; }

        public CProgressChangedEventArgs(int a_nProgress, string a_strActionText)
        {
            this.progress = a_nProgress;
            this.actionText = a_strActionText;
        }

        public CProgressChangedEventArgs(int a_nProgress, string a_strActionText, bool a_bIsError)
            : this(a_nProgress, a_strActionText)
        {
            this.isError = a_bIsError;
        }
    }
}
