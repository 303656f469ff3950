using System;
using System.Diagnostics;
using System.IO;
using System.Linq;


namespace IXRIRIO.Common.SolutionOrProject
{
  /// <summary>
  /// A file which is properly handled by the IXRIRIO framework.
  /// </summary>
  [DebuggerDisplay("{FileName}")]
  public abstract class ExplorerFile
    : CNotifyPropertyChangedObject
    , IExplorerFile
  {
    #region public event

    /// <summary>
    /// Notifies other controls in the framework if the IsModified flag has been changed.
    /// </summary>
    public event EventHandler IsModifiedChanged;

    #endregion public event

    #region public attributes

    /// <summary>
    /// The source tag
    /// </summary>
    public const string TAG = "ExplorerFile";
    #endregion public attributes

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ExplorerFile"/> class.
    /// </summary>
    /// <param name="a_fileName">Name of the file to be loaded.</param>
    public ExplorerFile(string a_fileName)
    {
      // Null or empty is rejected up front because both path calls below need a name to work on.
      if (string.IsNullOrEmpty(a_fileName))
      {
        throw new ArgumentNullException("The file name may not be null or empty!");
      }
      // FileName keeps only the last segment, e.g. "C:\p\a.txt" gives "a.txt". AbsoluteFileName
      // resolves a relative name against the current working directory at construction time.
      FileName = Path.GetFileName(a_fileName);
      AbsoluteFileName = Path.GetFullPath(a_fileName);
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Status flag whether the file has been modified since it has been loaded or created.
    /// </summary>
    public bool IsModified
    {
      get
      {
        return m_isModififed;
      }
      // Calls base.setProperty rather than the override in this class. The override sets
      // IsModified to true on every change, so routing this setter through it would recurse and
      // could never store false.
      protected set
      {
        // notify observers if the flag changed from from false to true or the other way around
        if (base.setProperty(ref m_isModififed, value, nameof(IsModified)))
        {
          // Raised only when the stored flag actually flipped, and after it was stored, so
          // handlers read the new value.
          IsModifiedChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// The extension string of the file contents.
    /// e.g.: samproj, samsln, vpp, vta, txt, jpg, png, java, cpp, h, etc.
    /// </summary>
    public string FileExtension
    {
      get
      {
        // Path.GetExtension includes the leading dot, e.g. "a.png" gives ".png". A name without an
        // extension gives an empty string.
        return Path.GetExtension(FileName);
      }
    }

    /// <summary>
    /// False if the file has just been created and not loaded yet.
    /// True if the file has been loaded from the file system.
    /// </summary>
    public bool IsLoaded
    {
      get
      {
        // DateTime.MinValue serves as the "never loaded" marker, so this stays false until Load
        // has completed once.
        return LastLoadedDateTime != DateTime.MinValue;
      }
    }

    /// <summary>
    /// The file's own file name.
    /// </summary>
    public string FileName { get; }

    /// <summary>
    /// The absolute file name, which was used for loading.
    /// </summary>
    public string AbsoluteFileName { get; private set; }

    /// <summary>
    /// The date and time, as this file has been loaded from the file system for the last time.
    /// DateTime.MinValue if it is not loaded.
    /// </summary>
    public DateTime LastLoadedDateTime { get; private set; } = DateTime.MinValue;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Loads the content of the file and should store it under the 'FileName' property.
    /// </summary>
    public void Load(string a_absoluteFileName)
    {
      // The timestamp is set only after OnLoad returns, so an exception thrown while loading
      // leaves IsLoaded and LastLoadedDateTime unchanged.
      OnLoad(a_absoluteFileName);
      LastLoadedDateTime = DateTime.Now;
    }

    /// <summary>
    /// Loads the content of the file and should store it under the 'FileName' property.
    /// </summary>
    protected abstract void OnLoad(string a_absoluteFileName);

    /// <summary>
    /// Updates the "Changed"-flag of the instance of this class. 
    /// In addition, when the flag has been changed the observers of the 'IsModifiedChanged' event will be notified.
    /// </summary>
    protected override bool setProperty<T>(ref T a_storage, T a_value, string a_propertyName)
    {
      // Every property stored through this method marks the file modified when its value changes.
      // Assigning an equal value changes nothing and raises no event.
      bool basePropertyValueChanged = base.setProperty(ref a_storage, a_value, a_propertyName);

      if (basePropertyValueChanged)
      {
        IsModified = true;
      }

      return basePropertyValueChanged;
    }

    public virtual void ResetModifiedFlag()
    {
      // The event fires only if the flag was true before.
      IsModified = false;
    }

    #endregion Methods

    #region private attributes

    /// <summary>
    /// Caches the status flag indicating whether the file has been modified since it has been loaded or created.
    /// </summary>
    private bool m_isModififed;

    #endregion private attributes
  }
}
