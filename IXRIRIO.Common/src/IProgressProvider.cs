namespace IXRIRIO.Common
{
  /// <summary>
  /// Counts the progress of an operation in steps.
  /// </summary>
  public interface IProgressProvider
  {
    int finishedProgressStepsCount { get; }

    int totalProgressStepsCount { get; }
  }
}
