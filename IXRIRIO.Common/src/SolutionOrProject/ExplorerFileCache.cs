using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIRIO.Common.SolutionOrProject
{
  /// <summary>
  /// This class provides a cache mechanism for files which have been loaded
  /// or created.
  /// </summary>
  public static class ExplorerFileCache
  {
    #region Properties

    /// <summary>
    /// Gets the cached files.
    /// </summary>
    /// <value>The cached files.</value>
    public static IEnumerable<IExplorerFile> CachedFiles
    {
      get
      {
        // Returns the live value list rather than a copy. Enumerating it while GetFile adds an
        // entry throws InvalidOperationException.
        return m_fileCache.Values;
      }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Clears the file cache.
    /// </summary>
    public static void Clear()
    {
      // Holders of previously returned instances keep them. A later GetFile for the same name
      // creates a new, separate instance.
      m_fileCache.Clear();
    }

    /// <summary>
    /// Gets the file from the cache.
    /// If the file is not loaded yet, it will be loaded or created by this function call.
    /// </summary>
    /// <param name="a_fullFileName">Full name of the file.</param>
    /// <returns></returns>
    public static IExplorerFile GetFile(string a_fullFileName)
    {
      if (string.IsNullOrEmpty(a_fullFileName))
      {
        throw new ArgumentNullException("The file name may not be null or empty!");
      }

      // Only files that already exist on disk can be cached; a name for a file not yet created is
      // rejected here.
      if (!File.Exists(a_fullFileName))
      {
        throw new FileNotFoundException("Could not find file '" + a_fullFileName + "'!");
      }

      // check if document is already opened
      IExplorerFile fileForFullFileName = null;
      // Keys compare case-insensitively but are not normalized, so "C:\p\a.txt" and "c:\P\A.TXT"
      // share one instance, while "C:\p\x\..\a.txt" gets its own. New instances are constructed
      // here but not loaded.
      if (m_fileCache.ContainsKey(a_fullFileName))
      {
        fileForFullFileName = m_fileCache[a_fullFileName];
      }
      else
      {
        // create file instance
        fileForFullFileName = ExplorerFileMapping.CreateInstance(a_fullFileName);

        // add the file instance into the file cache
        m_fileCache.Add(a_fullFileName, fileForFullFileName);
      }
      return fileForFullFileName;
    }

    #endregion Methods

    #region private attributes

    /// <summary>
    /// A cache structure for storing references to the already loaded or created
    /// files.
    /// </summary>
    private static SortedList<string, IExplorerFile> m_fileCache = new SortedList<string, IExplorerFile>(StringComparer.InvariantCultureIgnoreCase);

    #endregion private attributes
  }
}
