using System;
using System.IO;
using System.Reflection;

namespace IXRIRIO.Common
{
  /// <summary>
  ///	This class automatically resolves the paths to dependent assemblies
  /// of IXRIRIO extension. It is necessary, since an extension assembly can
  /// be located within a different path than IXRIRIO; hence, by default, C#
  /// is not able to find the dependent assemblies.
  /// </summary>
  public sealed class CAssemblyResolver : IDisposable
  {
    const bool IS_SUB_DIRECTORY_INCLUDING_ENABLED_DEFAULT_VALUE = true;

    #region methods

    /// <summary>
    /// Resolves the assembly, i.e. remaps the path to the dll/exe, manually.
    /// </summary>
    private Assembly CurrentDomain_AssemblyResolve(object a_sender, ResolveEventArgs a_resolveEventArgs)
    {
      // This try-catch guarantees that other AssemblyResolve events triggered subsequently are not frozen.
      try
      {
        var assemblyName = new AssemblyName(a_resolveEventArgs.Name);

        string assemblyFilePath = null;

        // Paths are searched in the given order, and the first match wins.
        foreach (string directories in this.m_strSearchPaths)
        {
          assemblyFilePath = this.searchAssemblyInDirectory(assemblyName.Name, directories);

          if (!string.IsNullOrEmpty(assemblyFilePath))
          {
            // LoadFrom loads into the load-from context from the path that was found.
            return Assembly.LoadFrom(assemblyFilePath);
          }
        }
      }
      catch
      {
      }

      return null;
    }

    /// <summary>
    /// Implements the IDisposable::Dispose method.
    /// </summary>
    public void Dispose()
    {
      AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(this.CurrentDomain_AssemblyResolve);
    }

    /// <summary>
    /// Searches an assembly in a specific directory.
    /// </summary>
    private string searchAssemblyInDirectory(string a_strAssemblyName, string a_strDirectoryName)
    {
      // First check if it's a file that exists under the specified name.
      string strFilePathDLL = Path.Combine(a_strDirectoryName, a_strAssemblyName + ".dll");

      // In each directory a .dll takes precedence over an .exe of the same name, and both come
      // before any subdirectory.
      if (File.Exists(strFilePathDLL))
      {
        return strFilePathDLL;
      }

      string strFilePathEXE = Path.Combine(a_strDirectoryName, a_strAssemblyName + ".exe");

      if (File.Exists(strFilePathEXE))
      {
        return strFilePathEXE;
      }

      // Check subdirectories for the file recursively if the corresponding flag is set.
      if (this.m_bIsSubDirectoryIncludingEnabled)
      {
        // The whole tree is searched depth first; an unreadable folder throws, and the outer catch
        // ends the resolve for every remaining path.
        string[] strSubDirectories = Directory.GetDirectories(a_strDirectoryName);

        foreach (string strSubDirectory in strSubDirectories)
        {
          string strFilePath = this.searchAssemblyInDirectory(a_strAssemblyName, strSubDirectory);

          if (strFilePath != null)
          {
            return strFilePath;
          }
        }
      }

      return null;
    }
    #endregion

    #region constructors

    /// <summary>
    /// Initializes a new instance of the IXRIRIO::CAssemblyResolver class.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public CAssemblyResolver(string a_strSearchPath) : this(new string[] { a_strSearchPath }, IS_SUB_DIRECTORY_INCLUDING_ENABLED_DEFAULT_VALUE)
    {
    }

    /// <summary>
    /// Initializes a new instance of the IXRIRIO::CAssemblyResolver class.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public CAssemblyResolver(string[] a_strSearchPaths) : this(a_strSearchPaths, IS_SUB_DIRECTORY_INCLUDING_ENABLED_DEFAULT_VALUE)
    {
    }

    /// <summary>
    /// Initializes a new instance of the IXRIRIO::CAssemblyResolver class.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public CAssemblyResolver(string a_strSearchPath, bool a_bIsSubDirectoryIncludingEnabled) : this(new string[] { a_strSearchPath }, a_bIsSubDirectoryIncludingEnabled)
    {
    }

    bool m_bIsSubDirectoryIncludingEnabled = IS_SUB_DIRECTORY_INCLUDING_ENABLED_DEFAULT_VALUE;

    /// <summary>
    /// Initializes a new instance of the IXRIRIO::CAssemblyResolver class.
    /// </summary>
    public CAssemblyResolver(string[] a_strSearchPaths, bool a_bIsSubDirectoryIncludingEnabled)
    {
      if (a_strSearchPaths == null)
      {
        throw new ArgumentNullException("The search paths may not be null!");
      }

      this.m_strSearchPaths = a_strSearchPaths;
      this.m_bIsSubDirectoryIncludingEnabled = a_bIsSubDirectoryIncludingEnabled;

      // The handler stays registered on the AppDomain until Dispose, which keeps this instance
      // alive until then.
      AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(this.CurrentDomain_AssemblyResolve);
    }
    #endregion

    #region fields

    string[] m_strSearchPaths;
    #endregion
  }
}
