using System.IO;

namespace IXRIRIO.Common.SolutionOrProject
{
  /// <summary>
  /// This class represents common files which may be part of a IXRIRIO project or solution.
  /// E.g. image files or compiled software application files.
  /// </summary>
  public class ExplorerDefaultFile : ExplorerFile
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ExplorerDefaultFile"/> class.
    /// </summary>
    /// <param name="a_fileName">Name of the file to be loaded.</param>
    public ExplorerDefaultFile(string a_fileName)
      : base(a_fileName)
    {
    }

    #endregion Constructors
    #region Properties

    /// <summary>
    /// The content of the file.
    /// </summary>
    public string Content
    {
      get
      {
        return m_content;
      }
      set
      {
        // Going through the overridden setProperty means an actual change of the content also sets
        // IsModified to true.
        setProperty(ref m_content, value, nameof(Content));
      }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Loads the content of the file and should store it under the 'FileName' property.
    /// </summary>
    protected override void OnLoad(string a_absoluteFileName)
    {
      // Writes the field directly rather than through Content, so loading neither raises a change
      // notification nor marks the file modified. The whole file is read into memory as text.
      m_content = File.ReadAllText(a_absoluteFileName);
    }

    #endregion Methods

    #region private attributes

    /// <summary>
    /// Caches the content of the file.
    /// </summary>
    private string m_content;

    #endregion private attributes

  }
}
