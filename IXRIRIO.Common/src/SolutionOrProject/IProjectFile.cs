using System;

namespace IXRIRIO.Common.SolutionOrProject
{
    /// <summary>
    /// A project file as a member of a SolutionFile.
    /// </summary>
    public interface IProjectFile : IFileName
    {
        Guid Guid { get; }

        string Name { get; }
    }
}
