using System;

namespace IXRIRIO.Common.SolutionOrProject
{
  /// <summary>
  /// An explorer file whose content is a turbo data set.
  /// </summary>
  public interface IExplorerTurboDataSetFile : IExplorerFile
  {
    Version FileVersion { get; set; }

    DateTime LastLoadedDateTime { get; }
  }
}
