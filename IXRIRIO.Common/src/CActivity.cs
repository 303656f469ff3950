using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace IXRIRIO.Common
{
  /// <summary cref="IActivity">
  /// This class represents a generic activity that can be run, but may not occur immediately 
  /// and may require a separate thread.
  /// </summary>
  [DebuggerDisplay("Name: {name}")]
  public abstract class CActivity : CNotifyPropertyChangedObject, IActivity, IProgressProvider, IProgressInfo
  {
    #region constructors

    [DebuggerStepThrough]
    public CActivity(string a_name = "N/A") : this(a_name, Guid.NewGuid())
    {
    }

    protected CActivity(string a_name, Guid a_guid)
    {
      // The null check covers only the constructor; an empty name is accepted here, unlike the
      // name setter, which rejects empty strings too.
      this.m_name = a_name ?? throw new ArgumentNullException("The activity name may not be null!");
      this.guid = a_guid;
    }

    #endregion

    #region properties

    /// <summary cref="IActivity.errorMessage">
    /// This property holds the error message when the execution of the activity fails. In this 
    /// case, the property 'isFailed' returns true and the error message is stored in this 
    /// property.
    /// </summary>
    public string errorMessage
    {
      get
      {
        return this.m_errorMessage;
      }
      private set
      {
        this.setProperty(ref this.m_errorMessage, value);
      }
    }

    /// <summary cref="IActivity.execute">
    /// Executes the activity.
    /// </summary>
    public void execute()
    {
      // Exceptions from onExecuting or Executing handlers do not escape; they mark the activity as
      // failed, and doWork is then skipped.
      try
      {
        this.isExecuting = true;
        this.onExecuting();

        this.Executing?.Invoke(this, EventArgs.Empty);
      }
      catch (Exception e)
      {
        this.setError(e.Message);
      }

      // Cancelling before execute skips doWork but still runs the completion steps below, so a
      // cancelled activity ends up executed too.
      if (!this.isFailed && !this.isCancelled)
      {
        try
        {
          this.doWork();
        }
        catch (Exception e)
        {
          this.setError(e.Message);
        }
      }

      // Progress is forced to complete even on failure or cancellation, so progress always reads
      // 100 after execute.
      this.finishedProgressStepsCount = this.totalProgressStepsCount;
      this.isExecuted = true;
      this.isExecuting = false;

      // onExecuted runs before the Executed event so that groups can take over a sub-activity's
      // state before listeners see the result.
      this.onExecuted();
      this.Executed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary cref="IActivity.Executed">
    /// This event is triggered when the work of the activity has completed.
    /// </summary>
    public event EventHandler Executed;

    /// <summary cref="IActivity.Executing">
    /// This event is triggered just before a call to 'doWork()' is made. It
    /// occurs only once during the execution of the activity.
    /// </summary>
    public event EventHandler Executing;

    /// <summary cref="IActivity.guid">
    /// This is the unique runtime ID of the activity.
    /// </summary>
    public Guid guid
    {
      get;
    }

    /// <summary cref="IActivity.isCancelled">
    /// This property specifies whether the activity has been cancelled.
    /// An activity that has already been executed can not be cancelled anymore.
    /// </summary>
    public bool isCancelled
    {
      get
      {
        return this.m_isCancelled;
      }
      set
      {
        // Once executed, cancelling is ignored; clearing the flag is still allowed, which reset
        // relies on.
        if (value && this.isExecuted)
        {
          return;
        }

        if (value != this.m_isCancelled)
        {
          this.m_isCancelled = value;
          this.raisePropertyChangedEvent();

          if (value)
          {
            // onCancel runs only on a false-to-true change, so repeated cancels do not trigger it
            // twice.
            this.onCancel();
          }
        }
      }
    }

    /// <summary cref="IActivity.isExecuted">
    /// This property specifies whether the activity has been completely executed.
    /// </summary>
    public bool isExecuted
    {
      get
      {
        return this.m_isExecuted;
      }
      private set
      {
        if (this.m_isExecuted != value)
        { 
          this.m_isExecuted = value;
          this.raisePropertyChangedEvent();
        }
      }
    }

    /// <summary cref="IActivity.isExecuting">
    /// This property specifies whether the activity is executing.
    /// </summary>
    public bool isExecuting
    {
      get
      {
        return this.m_isExecuting;
      }
      private set
      {
        if (this.m_isExecuting != value)
        { 
          this.m_isExecuting = value;
          this.raisePropertyChangedEvent();
        }
      }
    }

    /// <summary cref="IActivity.name">
    /// This is the name of the activity. It is typically used for the user interface. It has 
    /// to be initialized with a value that is different from null or ''.
    /// </summary>
    public virtual string name
    {
      get
      {
        return this.m_name;
      }
      set
      {
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentNullException("The name may not be null or empty!");
        }

        this.setProperty(ref this.m_name, value);
      }
    }

    /// <summary cref="IActivity.reset">
    /// Resets the activity to its initial values.
    /// </summary>
    public virtual void reset()
    {
      // finishedProgressStepsCount is set first, and isExecuted is cleared only after isCancelled,
      // because the cancel setter checks isExecuted.
      this.finishedProgressStepsCount = 0;
      this.errorMessage = null;
      this.message = null;
      this.isCancelled = false;
      this.isExecuted = false;
      this.isExecuting = false;
      this.isFailed = false;

      this.Reset?.Invoke(this, EventArgs.Empty);
    }

    /// <summary cref="IActivity.Reset">
    /// This event is triggered after an activity has been reset to its inital settings.
    /// </summary>
    public event EventHandler Reset;

    /// <summary cref="IActivity.setError">
    /// Marks the activity as failed and sets up the error message.
    /// </summary>
    public void setError(string a_errorMessage)
    {
      // isFailed is set before onError so overrides already see the failed state.
      this.isFailed = true;
      this.errorMessage = a_errorMessage;

      this.onError(a_errorMessage);
    }

    /// <summary cref="IActivity.isFailed">
    /// This property specifies whether the activity has failed. In this case, the error
    /// message is stored in 'errorMessage'.
    /// </summary>
    public bool isFailed
    {
      get
      {
        return this.m_isFailed;
      }
      protected set
      {
        if (this.m_isFailed != value)
        { 
          this.m_isFailed = value;
          this.raisePropertyChangedEvent();
        }
      }
    }

    /// <summary cref="IActivity.message">
    /// This property holds a message that is typically used to provide a more accurate
    /// status update of what the activity is currently doing.
    /// </summary>
    public string message
    {
      get;
      protected set;
    }

    /// <summary cref="IActivity.progress">
    /// This property specifies the current progress of the activity in percent. If the 
    /// activity is finished, this property returns 100. Intermediary values are accepted.
    /// </summary>
    public int progress
    {
      get
      {
        // Equality yields 100 before any division; with the default single step, 0 of 1 gives 0
        // and 1 of 1 gives 100.
        if (this.finishedProgressStepsCount == this.totalProgressStepsCount)
        {
          return 100;
        }

        // Example: 3 of 8 steps gives (int)(12.5 * 3) = 37. A total of zero with a nonzero
        // finished count would divide by zero as a double and clamp to 100.
        int result = (int)(100.0 / this.totalProgressStepsCount * this.finishedProgressStepsCount);

        if (result > 100)
        {
          result = 100;
        }

        return result;
      }
    }

    /// <summary cref="IProgressInfo.finishedProgressStepsCount">
    /// The amount of progress steps that is currently done. Must be a value between 0 and 
    /// "totalProgressStepsCount"
    /// </summary>
    public virtual int finishedProgressStepsCount
    {
      get
      {
        return this.m_finishedProgressStepsCount;
      }
      protected set
      {
        this.m_finishedProgressStepsCount = value;
        // Raises the change for "progress", not for this property, since progress is derived from
        // it.
        this.raisePropertyChangedEvent("progress");
      }
    }

    /// <summary cref="IProgressInfo.totalProgressStepsCount">
    /// The amount of steps required for the complete execution of the activity.
    /// </summary>
    public virtual int totalProgressStepsCount
    {
      get
      {
        // A plain activity counts as a single step: 0 percent before the work, 100 percent after
        // it.
        return 1;
      }
    }
    #endregion

    #region methods

    /// <summary>
    /// Contains the actual work of the activity.
    /// This method is called in execute().
    /// </summary>
    protected abstract void doWork();

    /// <summary>
    /// This method is called when the activity has been marked as cancelled.
    /// It should trigger the necessary actions to actually cancel the activity.
    /// </summary>
    protected virtual void onCancel()
    {
    }

    /// <summary>
    /// This method is called when an error has been set, typically because an 
    /// exception was thrown during execution.
    /// </summary>
    protected virtual void onError(string a_errorMessage)
    {
    }

    /// <summary>
    /// This method is called at the very end of the execution of the activity.
    /// It is called before the 'Executed' event has been triggered (needed for groups, which
    /// are executing nested activities).
    /// </summary>
    protected virtual void onExecuted()
    {
    }

    /// <summary>
    /// This method is called just before doWork() is triggered.
    /// </summary>
    protected virtual void onExecuting()
    {
    }
    #endregion

    #region fields

    private string m_errorMessage;

    private int m_finishedProgressStepsCount;

    private bool m_isCancelled;

    private bool m_isExecuted;

    private bool m_isExecuting;

    private bool m_isFailed;

    private string m_name = "N/A";
    #endregion
  }
}
