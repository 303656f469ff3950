using System;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.LittleTools
{
    /// <summary>
    /// Base class for command objects used by the named commands system
    /// </summary>
    public abstract class CBaseCommand : IAsyncProcessingQueueCommand
    {
        #region ID property

        /// <summary>
        /// ID (name) of the command - this is a unique identifier,
        /// <para>not to be confused with a system numerical command ID</para>.
        /// </summary>
        public abstract string id { get; }

        #endregion ID property

        #region Events

        public event EventHandler Executed;

        public event EventHandler Executing;

        #endregion Events

        #region Properties

        /// <summary>
        /// Information text on the task currently being executed by the command
        /// <para>The text may differ from the more (based on executing/executed/failed) command info texts.</para>
        /// </summary>
        public virtual string actionInfoText
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Information text that is set, when the command processing has been interrupted through an
        /// isCancelled request.
        /// </summary>
        public virtual string cancelledInfoText
        {
            get { return "Command cancelled"; }
        }

        /// <summary>
        /// Information text on an erroneous command execution is transferred to this parameter
        /// </summary>
        public string errorText { get; private set; }

        /// <summary>
        /// Information text that is set, when command processing has been completed
        /// </summary>
        public virtual string executedInfoText
        {
            get { return "Command executed"; }
        }

        /// <summary>
        /// Information text that is set, when command processing has started
        /// </summary>
        public virtual string executingInfoText
        {
            get { return "Executing command"; }
        }

        /// <summary>
        /// Information text that is set, when command processing has been failed (i.e. failed, setError)
        /// </summary>
        public virtual string failedInfoText
        {
            get { return "Command failed!"; }
        }

        /// <summary>
        /// Unique identifier for the specific command object.
        /// </summary>
        public Guid guid
        {
            get { return this.m_guid; }
        }

        /// <summary>
        /// True, if the command has been executed, otherwise false
        /// </summary>
        public bool isExecuted
        {
            // Each test masks one flag, so the state can report several at once, such as Executed
            // together with Failed.
            get { return (this.m_state & ECommandStates.Executed) == ECommandStates.Executed; }
        }

        /// <summary>
        /// True, if the command is currently being executed, otherwise false
        /// </summary>
        public bool isExecuting
        {
            get { return (this.m_state & ECommandStates.Executing) == ECommandStates.Executing; }
        }

        /// <summary>
        /// True, if the command has been failed, otherwise false
        /// </summary>
        public bool isFailed
        {
            get { return (this.m_state & ECommandStates.Failed) == ECommandStates.Failed; }
        }

#endregion Properties

        #region Fields

        /// <summary>
        /// Guid is assigned to a command at its construction.
        /// The Guid is unique and allows tracing back the execution
        /// of the same command for debugging purposes.
        /// </summary>
        private readonly Guid m_guid = Guid.NewGuid();

        private ECommandStates m_state;

#endregion Fields

        #region Constructors

        public CBaseCommand()
        {
            this.isAsync = true;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Performs the work of the command.
        /// <para>
        /// An exception thrown here is caught by process, its message gets stored
        /// as the error text and the command is marked as failed.
        /// </para>
        /// </summary>
        protected abstract void execute();

        /// <summary>
        /// Called after execute().
        /// </summary>
        protected virtual void onExecuted()
        {
            if (this.Executed != null)
            {
                this.Executed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called before execute().
        /// </summary>
        protected virtual void onExecuting()
        {
            if (this.Executing != null)
            {
                this.Executing(this, EventArgs.Empty);
            }
        }

#endregion Methods

        #region IAsyncProcessingQueueCommand interface

        /// <summary>
        /// Delay in ms
        /// </summary>
        public int asyncDelay { get; set; }

        public virtual bool isCancelled
        {
            get
            {
                return (this.m_state & ECommandStates.Cancelled) == ECommandStates.Cancelled;
            }

            set
            {
                // Setting false is ignored; once cancelled, only process(), which reassigns the
                // whole state, clears the flag.
                if (!value)
                {
                    return;
                }

                // Assignment, not OR, so cancelling drops any Executing or Failed flag already
                // set.
                this.m_state = ECommandStates.Cancelled;

                CTracer.traceInfo("CBaseCommand.isCancelled",
                                  new [] { "Command \"" + this.id + "\" was cancelled" });
            }
        }

        public bool isAsync { get; set; }

        /// <summary>
        /// Process the command in asynchronous mode
        /// </summary>
        public void process()
        {
            // Reassigning the state wipes Cancelled, Failed and Executed from a previous run, so a
            // command can be processed again.
            this.m_state = ECommandStates.Executing;
            // Cleared so an error from an earlier run is not reported for this one.
            this.errorText = null;

            try
            {
                // Runs inside the try, so an exception from an Executing subscriber is also turned
                // into a failure and execute() is skipped.
                this.onExecuting();

                this.execute();
            }
            catch (Exception exception)
            {
                // extracting the exception message
                CTracer.traceException("CBaseCommand.process",
                                       exception,
                                       this.id);

                // Only the exception message is kept as error text; an empty message falls back to
                // failedInfoText in setError.
                this.setError(exception.Message);
            }

            // neither isExecuting nor isFailed report true on success, only isExecuted does
            this.m_state &= ~ECommandStates.Executing;
            this.m_state |= ECommandStates.Executed;

            // Called outside the try, so an exception from an Executed subscriber propagates to
            // the caller of process().
            this.onExecuted();
        }

        #endregion IAsyncProcessingQueueCommand interface

        #region Setters

        /// <summary>
        /// Sets the state to Failed using the default failed info text.
        /// </summary>
        public void setError()
        {
            this.setError(null);
        }

        /// <summary>
        /// Sets the error text and sets the state to Failed.
        /// </summary>
        /// <param name="a_strErrorMessage">Error message</param>
        public virtual void setError(string a_strErrorMessage)
        {
            // Null or empty messages fall back to failedInfoText, so errorText is never empty
            // after this call.
            this.errorText = !string.IsNullOrEmpty(a_strErrorMessage)
                             ? a_strErrorMessage
                             : this.failedInfoText;

            // OR keeps any existing flags; when called during process(), Executing stays set until
            // process() clears it.
            this.m_state |= ECommandStates.Failed;

            // The trace uses the raw argument, so it shows an empty message even when errorText
            // got the default text.
            CTracer.traceError("CBaseCommand.setError",
                               "Error Source: \"" + this.id + "\"" +
                               " - Error Message: \"" + a_strErrorMessage + "\"");
        }

        #endregion Setters

        #region Inner classes

        /// <summary>
        /// Flags defining the execution states of a command
        /// </summary>
        [Flags]
        private enum ECommandStates
        {
            NotExecuted = 0,
            Executing = 1,
            Executed = 2,
            Cancelled = 4,
            Failed = 8
        }

        #endregion Inner classes
    }
}
