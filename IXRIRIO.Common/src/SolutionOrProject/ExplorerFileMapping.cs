using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace IXRIRIO.Common.SolutionOrProject
{
  /// <summary>
  /// This class provides a mapping between file extension and a given type.
  /// A file has to be of type type 'ExplorerFile' in order to be added to the mapping,
  /// which is created through inspecting the custom 'ExplorerFileMappingAttribute' attributes
  /// which are annotated in the classes.
  /// </summary>
  public static class ExplorerFileMapping
  {
    #region Constructors

    /// <summary>
    /// Builds the file mappings by inspecting the IXRIRIO assemblies located beside the executing assembly.
    /// </summary>
    static ExplorerFileMapping()
    {
      // Extension keys compare case-insensitively, so ".SAMPROJ" and ".samproj" resolve to the
      // same type.
      m_fileMappings = new SortedList<string, Type>(StringComparer.InvariantCultureIgnoreCase);

      // analyze IXRIRIO_x.dll assemblies
      var assemblies = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "IXRIRIO.*.dll");
      // Only files matching "IXRIRIO.*.dll" in the directory of this assembly are inspected. Types
      // in any other assembly never get a mapping.
      foreach (var assembly in assemblies)
      {
        try
        {
          var loadedAssembly = Assembly.LoadFrom(assembly);
          // GetTypes throws if any type in the assembly fails to load. The catch below then skips
          // the whole assembly.
          Type[] types = loadedAssembly.GetTypes();
          foreach (Type type in types)
          {
            // only types which implement IExlorerFile are relevant
            if (type.GetInterface("IExplorerFile") == null)
            {
              continue;
            }

            // get file types for supported extensions
            IEnumerable<ExplorerFileMappingAttribute> customExplorerFileMappings = type.GetCustomAttributes(typeof(ExplorerFileMappingAttribute), false).Cast<ExplorerFileMappingAttribute>();
            foreach (var customAttribute in customExplorerFileMappings)
            {
              // Each extension may be registered only once across all scanned assemblies. A
              // duplicate makes Add throw, which ends the scan of the current assembly; mappings
              // added before that remain.
              m_fileMappings.Add(customAttribute.FileExtension, type);
            }
          }
        }
        catch (Exception ex)
        {
          // Failures are only traced, so the static constructor continues with the next assembly
          // instead of failing.
          Trace.WriteLine("Could not examine assembly '" + assembly + "'! Exception message: " + ex.Message);
        }
      }
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Creates an instance of IExplorerFile according to the file extension (e.g. 'samspr', 'samsln', 'dll', 'exe', 'png', etc.)
    /// </summary>
    /// <param name="a_fileName">Name of the file which will be used to determine the type of the file for which an instance has te be created.</param>
    public static IExplorerFile CreateInstance(string a_fileName)
    {
      // The key includes the leading dot, so attribute values must be written as ".samproj", not
      // "samproj". A name without an extension yields an empty key and falls through to the
      // default type.
      string fileExtension = Path.GetExtension(a_fileName);
      if (m_fileMappings.ContainsKey(fileExtension))
      {
        // The mapped type must have a public constructor taking a single string. Otherwise
        // Activator throws MissingMethodException.
        return (IExplorerFile) Activator.CreateInstance(m_fileMappings[fileExtension], a_fileName);
      }

      // Unmapped extensions are all treated as plain text files.
      return new ExplorerDefaultFile(a_fileName);
    }

    #endregion Methods

    #region private attributes

    /// <summary>
    /// Caches the ExplorerFile types, which are mapped to a specific file extension.
    /// </summary>
    private static SortedList<string, Type> m_fileMappings;

    #endregion private attributes
  }
}
