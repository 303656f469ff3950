using System;

namespace IXRIRIO.Common.SolutionOrProject
{
  /// <summary>
  /// A project file as a member of a solution.
  /// </summary>
  public interface IExplorerProjectFile : IExplorerTurboDataSetFile
  {
    Guid Guid { get; }

    string Name { get; }
  }
}
