using System;

namespace IXRIRIO.Common
{
  /// <summary>
  /// An activity that can be executed, cancelled, reset and failed, and that reports its progress
  /// (implemented by CActivity).
  /// </summary>
  public interface IActivity : IProgressProvider, IProgressInfo
  {
    string errorMessage { get; }

    void execute();

    event EventHandler Executed;

    event EventHandler Executing;

    Guid guid { get; }

    bool isCancelled { get; set; }

    bool isExecuted { get; }

    bool isExecuting { get; }

    string name { get; set; }

    void reset();

    event EventHandler Reset;

    void setError(string a_errorMessage);
  }
}
