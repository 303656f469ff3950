namespace IXRIRIO.Common.SolutionOrProject
{
  using System;
  /// <summary>
  /// Attribute takes one file type which represent the element handle accepted.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class ExplorerFileMappingAttribute : Attribute
  {
    /// <summary>
    /// Private setter means the extension is fixed once the attribute is constructed.
    /// </summary>
    public string FileExtension { get; private set; }

    /// <summary>
    /// The value is stored exactly as passed, with no normalization of case or leading dot and no
    /// null check.
    /// </summary>
    public ExplorerFileMappingAttribute(string a_fileExtension)
    {
        FileExtension = a_fileExtension;
    }
  }
}
