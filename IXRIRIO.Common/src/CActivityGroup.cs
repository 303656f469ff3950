using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IXRIRIO.Common
{
  /// <summary cref="IActivityGroup">
  /// This class represents an activity group.
  /// </summary>
  public class CActivityGroup : CActivityGroup<IActivity>
  {
    #region constructors

    [DebuggerStepThrough]
    public CActivityGroup()
    {
    }

    [DebuggerStepThrough]
    public CActivityGroup(string a_name) : base(a_name)
    {
    }

    #endregion
  }

  /// <summary cref="IActivityGroup{ActivityType}">
  /// This class represents a generic activity group.
  /// </summary>
  public class CActivityGroup<ActivityType> : CActivity where ActivityType : IActivity
  {
    #region constructors

    [DebuggerStepThrough]
    public CActivityGroup() : base("N/A")
    {
    }

    [DebuggerStepThrough]
    public CActivityGroup(string a_name) : base(a_name)
    {
    }

    protected CActivityGroup(string a_name, Guid a_guid) : base(a_name, a_guid)
    {
    }

    #endregion

    #region properties

    /// <summary cref="IActivityGroup{ActivityType}.activities">
    /// The sub-activities of the group.
    /// </summary>
    public IEnumerable<ActivityType> activities
    {
      get
      {
        return this.m_activities;
      }
    }

    /// <summary cref="IActivityGroup{ActivityType}.cancelSource">
    /// The activity that cancelled the activity group.
    /// </summary>
    public ActivityType cancelSource
    {
      get;
      private set;
    }

    /// <summary cref="IActivityGroup{ActivityType}.currentExecutingActivity">
    /// The sub-activity that is currently executing. 
    /// Returns null when no activity is currently executing.
    /// </summary>
    public ActivityType currentExecutingActivity
    {
      get
      {
        return this.m_currentExecutingActivity;
      }
      private set
      {
        if (!Equals(value, this.m_currentExecutingActivity))
        {
          this.m_currentExecutingActivity = value;

          this.CurrentExecutingActivityChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    /// <summary cref="IActivityGroup{ActivityType}.CurrentExecutingActivityChanged">
    /// This event is triggered when another activity is being executed.
    /// </summary>
    public event EventHandler CurrentExecutingActivityChanged;

    /// <summary cref="IActivityGroup{ActivityType}.failureSource">
    /// The activity that caused the failure of the activity group.
    /// </summary>
    public ActivityType failureSource
    {
      get;
      private set;
    }
    #endregion

    #region methods

    /// <summary cref="*NonPublic*">
    /// Takes over the failure or cancellation state of the sub-activity that has 
    /// just been executed and detaches from it.
    /// </summary>
    private void CurrentExecutingActivity_Executed(object sender, EventArgs e)
    {
      // Only the first failure is recorded; later sub-activities cannot overwrite failureSource or
      // the error message.
      if (!this.isFailed)
      {
        if (this.currentExecutingActivity.isFailed)
        {
          this.failureSource = this.currentExecutingActivity;
          // setError marks this group failed, so the doWork loop cancels every later sub-activity
          // before it runs.
          this.setError(this.currentExecutingActivity.errorMessage);
        }
        else if (!this.isCancelled && this.currentExecutingActivity.isCancelled)
        {
          this.cancelSource = this.currentExecutingActivity;
          this.isCancelled = true;
        }
      }

      // Unsubscribing here keeps a reused sub-activity from reporting into this group again.
      this.currentExecutingActivity.Executed -= new EventHandler(this.CurrentExecutingActivity_Executed);
      this.currentExecutingActivity = default;
    }

    /// <summary cref="*NonPublic*">
    /// Takes over the currently executing activity of a sub-group.
    /// </summary>
    private void SubActivityGroup_CurrentExecutingActivityChanged(object sender, EventArgs e)
    {
      // The cast targets the non-generic CActivityGroup, the only kind of group that doWork
      // subscribes this handler to.
      var subActivityGroup = (CActivityGroup)sender;

      // The event also fires when the sub-group resets its current activity to null, so a null
      // value is expected here.
      currentExecutingActivity = (ActivityType)subActivityGroup.currentExecutingActivity;

      if (this.currentExecutingActivity is object)
      {
        this.currentExecutingActivity.Executed += new EventHandler(this.CurrentExecutingActivity_Executed);

        // Leaf activities reached through nested groups get the same cancel propagation as direct
        // children.
        if (this.isFailed || this.isCancelled)
        {
          this.currentExecutingActivity.isCancelled = true;
        }
      }
    }

    /// <summary>
    /// This method performs the actual execution. It iterates over the entire
    /// list of sub-activities and executes them if they are still in a valid state.
    /// </summary>
    protected override void doWork()
    {
      // Every sub-activity is still visited after a failure or cancel, so each one ends up
      // executed and complete for progress.
      foreach(var activity in this.activities)
      {
        var subActivityGroup = activity as CActivityGroup;

        if (subActivityGroup is object)
        {
          // follow the activities executed by the sub-group
          subActivityGroup.CurrentExecutingActivityChanged += new EventHandler(this.SubActivityGroup_CurrentExecutingActivityChanged);

          // A sub-group is not tracked as the current activity; its leaf activities arrive through
          // the changed-event handler instead.
          subActivityGroup.execute();

          subActivityGroup.CurrentExecutingActivityChanged -= new EventHandler(this.SubActivityGroup_CurrentExecutingActivityChanged);
        }
        else
        {
          this.currentExecutingActivity = activity;
          // The subscription goes in before execute so the Executed handler can take over this
          // activity's result.
          this.currentExecutingActivity.Executed += new EventHandler(this.CurrentExecutingActivity_Executed);

          if (this.isFailed || this.isCancelled)
          {
            // Cancelling before execute makes the sub-activity skip its doWork while still
            // completing normally.
            this.currentExecutingActivity.isCancelled = true;
          }

          this.currentExecutingActivity.execute();
        }
      }
    }

    /// <summary cref="IProgressInfo.finishedProgressStepsCount">
    /// Gets the amount of already executed progress steps 
    /// by summing up the progress information of each sub-activity.
    /// </summary>
    public override int finishedProgressStepsCount
    {
      get
      {
        // Finished steps are summed from children, so the base class's forced completion after
        // execute has no effect here.
        int finishedProgressStepsCount = 0;

        foreach(var activity in this.activities)
        {
          finishedProgressStepsCount += activity.finishedProgressStepsCount;
        }

        return finishedProgressStepsCount;
      }
      protected set
      {
        // Is already calculated by sub-activities
      }
    }

    /// <summary cref="CActivity.onCancel">
    /// This method cancels the sub-activity that is currently executing.
    /// </summary>
    protected override void onCancel()
    {
      if (this.currentExecutingActivity is object)
      {
        this.currentExecutingActivity.isCancelled = true;
      }
    }

    /// <summary cref="CActivity.reset">
    /// Resets the state of the object and calls its parents reset() methods.
    /// </summary>
    public override void reset()
    {
      foreach(var activity in this.activities)
      {
        // Children are reset first, so the base reset sees their cleared progress when it raises
        // its events.
        activity.reset();
      }

      base.reset();
    }

    /// <summary cref="IProgressInfo.totalProgressStepsCount">
    /// Gets the total amount of progress steps to be executed
    /// by a summarizing loop over the activities.
    /// </summary>
    public override int totalProgressStepsCount
    {
      get
      {
        int totalProgressStepsCount = 0;

        foreach(var activity in this.activities)
        {
          totalProgressStepsCount += activity.totalProgressStepsCount;
        }

        // An empty group counts as one step, which keeps progress free of division by zero; with
        // zero finished steps it reads 0.
        if (totalProgressStepsCount == 0)
        {
          return 1; 
        }

        return totalProgressStepsCount;
      }
    }

    /// <summary cref="IActivityGroup{ActivityType}.addActivity(ActivityType)">
    /// Links an activity object by adding it to the list of child activities.
    /// </summary>
    public void addActivity(ActivityType a_activity)
    {
      lock (this.m_lock)
      {
        if (this.isExecuted || this.isExecuting)
        {
          // Adding during or after execution is rejected, because doWork enumerates the list and
          // would fail if it changed.
          throw new InvalidOperationException("Activities may not be added when the activity group is already executing or executed!");
        }

        this.m_activities.Add(a_activity);

        this.onAddActivity(a_activity);
      }
    }

    /// <summary cref="IActivityGroup{ActivityType}.clearActivities">
    /// Removes all links to child activities.
    /// </summary>
    public void clearActivities()
    {
      lock (this.m_lock)
      {
        // Each removal goes through removeActivity so onRemoveActivity runs for each one; it
        // throws once the group has been executed.
        while (m_activities.Count > 0)
        {
          this.removeActivity(m_activities[0]);
        }
      }
    }

    /// <summary cref="IActivityGroup{ActivityType}.indexOfActivity">
    /// Returns the index of a given sub-activity.
    /// </summary>
    public int indexOfActivity(ActivityType a_activity)
    {
      lock (this.m_lock)
      {
        if (a_activity is null)
        {
          throw new ArgumentNullException("The activity may not be null!");
        }

        return this.m_activities.IndexOf(a_activity);
      }
    }

    /// <summary cref="IActivityGroup{ActivityType}.insertActivity(int,ActivityType,bool)">
    /// Links an activity object by adding it to the list of child activities on a 
    /// specific index.
    /// </summary>
    public void insertActivity(int a_index, ActivityType a_activity, bool a_throwExceptionWhenActivityIsAlreadyExecuted = true)
    {
      lock (this.m_lock)
      {
        if (this.isExecuting)
        {
          throw new InvalidOperationException("Activities may not be inserted when the activity group is currently executing!");
        }
        else if (a_throwExceptionWhenActivityIsAlreadyExecuted && this.isExecuted)
        {
          throw new InvalidOperationException("Activities may not be inserted when the activity group is already executed!");
        }

        this.m_activities.Insert(a_index, a_activity);

        this.onAddActivity(a_activity);
      }
    }

    /// <summary cref="IActivityGroup{ActivityType}.moveActivity(int,int)">
    /// Moves an activity within the list of child activities from its old to a new index.
    /// </summary>
    public void moveActivity(int a_oldIndex, int a_newIndex)
    {
      lock (this.m_lock)
      {
        // Equal indexes do nothing and do not call onMoveActivity.
        if (a_oldIndex != a_newIndex)
        {
          var activity = this.m_activities[a_oldIndex];
          this.m_activities.RemoveAt(a_oldIndex);
          // The new index applies to the list after the removal, so moving index 0 to 2 in
          // [a,b,c,d] gives [b,c,a,d].
          this.m_activities.Insert(a_newIndex, activity);

          this.onMoveActivity(a_oldIndex, a_newIndex);
        }
      }
    }

    /// <summary cref="*NonPublic*">
    /// Can be overridden in order to perform specific actions on activities that have been added.
    /// </summary>
    protected virtual void onAddActivity(ActivityType a_activity)
    {
    }

    /// <summary cref="*NonPublic*">
    /// Can be overridden in order to perform specific actions on activities that were moved in the list.
    /// </summary>
    protected virtual void onMoveActivity(int a_oldIndex, int a_newIndex)
    {
    }

    /// <summary cref="*NonPublic*">
    /// Can be overridden in order to perform specific actions on activities that have been removed.
    /// </summary>
    protected virtual void onRemoveActivity(ActivityType a_activity)
    {
    }

    /// <summary cref="IActivityGroup{ActivityType}.removeActivity(ActivityType)">
    /// Unlinks an activity object by removing it from the list of child activities.
    /// </summary>
    public void removeActivity(ActivityType a_activity)
    {
      lock (this.m_lock)
      {
        if (this.isExecuted || this.isExecuting)
        {
          throw new InvalidOperationException("Activities may not be removed when the activity group is already executing or executed!");
        }

        this.m_activities.Remove(a_activity);

        this.onRemoveActivity(a_activity);
      }
    }

    #endregion

    #region fields

    /// <summary cref="+ActivityType">
    /// The activity that is currently being executed.
    /// </summary>
    private ActivityType m_currentExecutingActivity;

    /// <summary cref="+List<ActivityType>">
    /// The list of activities of this group.
    /// </summary>
    private List<ActivityType> m_activities = new List<ActivityType>();

    private object m_lock = new object();
    #endregion
  }
}
