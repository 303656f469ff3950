using System;

namespace IXRIRIO.Common.SolutionOrProject
{
  /// <summary>
  /// A file of a project or solution; ExplorerFileMapping creates the types that implement it.
  /// </summary>
  public interface IExplorerFile
  {
    string AbsoluteFileName { get; }

    string FileName { get; }

    bool IsModified { get; }

    event EventHandler IsModifiedChanged;
  }
}
