using IXRIRIO.Common.Expressions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIRIO.Common.Tools
{
  /// <summary>
  /// This class provides extensions for the .NET class 'Directory', etc.
  /// </summary>
  public static class CDirectoryTool
  {
    /// <summary>
    /// Copies the content of the source directory to the target directory. Subdirectories will be copied also.
    /// </summary>
    /// <param name="a_source">
    /// The source directory / file filter for the source files.
    /// <para></para>
    /// Example without file extension filter: C:\Source\*.*
    /// <para></para>
    /// Example with file extension filter: C:\Source\*.txt
    /// </param>
    /// <param name="a_target">
    /// The target directory.
    /// </param>
    public static void copy(string a_source, string a_target)
    {
      // The source has the form shown above, e.g. "C:\Source\*.txt", or names a single file.
      CFileFilterExpression fileFilterExpression = CFileFilterExpression.parse(a_source);

      Func<string, string> GetFullTargetFileOrDirectoryName = delegate (string a_fullSourceFileOrDirectoryName)
      {
        // This is the base the target paths are built from: the source directory, or for a single
        // file its containing directory.
        string fullSource = Path.GetFullPath(fileFilterExpression.source);
        // a single file is placed into the target directory under its own name
        if (fileFilterExpression.expressesSingleFile)
        {
          fullSource = Path.GetDirectoryName(fullSource);
        }
        // For example, source "C:\S", file "C:\S\sub\b.txt" and target "D:\T" give "sub\b.txt" and
        // then "D:\T\sub\b.txt". A single file "C:\S\a.txt" lands in "D:\T\a.txt".
        string relativePath = CFileTool.getRelativePath(a_fullSourceFileOrDirectoryName, fullSource);
        return Path.GetFullPath(System.IO.Path.Combine(a_target, relativePath));
      };

      // copy files
      string[] sourceFiles = getFilteredFiles(fileFilterExpression, true);

      // copy directories
      string[] sourceDirectories = fileFilterExpression.expressesSingleFile
          ? new string[0]
          : Directory.GetDirectories(fileFilterExpression.source, fileFilterExpression.searchPattern, fileFilterExpression.searchOption);

      // Files are copied before directories. Each file's target directory is created on demand, so
      // the directory loop afterwards only adds directories that received no file.
      foreach (string sourceFullFileName in sourceFiles)
      {
        string fullSourceFileName = Path.GetFullPath(sourceFullFileName);
        string fullTargetFileName = GetFullTargetFileOrDirectoryName(fullSourceFileName);

        string fileTargetDirectory = Path.GetDirectoryName(fullTargetFileName);
        if (!Directory.Exists(fileTargetDirectory))
        {
          Directory.CreateDirectory(fileTargetDirectory);
        }

        // Existing target files are overwritten.
        System.IO.File.Copy(fullSourceFileName, fullTargetFileName, true);
      }

      foreach (string sourceDirectoryName in sourceDirectories)
      {
        // Directories are enumerated with the same search pattern as files. With "*.txt", only
        // directories whose names match that pattern are created.
        string directoryTargetDirectory = GetFullTargetFileOrDirectoryName(Path.GetFullPath(sourceDirectoryName));
        if (!Directory.Exists(directoryTargetDirectory))
        {
          Directory.CreateDirectory(directoryTargetDirectory);
        }
      }
    }

    /// <summary>
    /// Gets the filtered files.
    /// </summary>
    /// <param name="a_fileFilterExpression">
    /// A file-filter expression to be parsed which contains minimum one asterisk
    /// to be parsed by the method.
    /// </param>
    /// <param name="a_ignorePathInformationWhenBlackListing">
    /// Indicates whether the path information should be ignored in the process of comparing the file paths
    /// with the black list entries.
    /// </param>
    /// <returns></returns>
    public static string[] getFilteredFiles(CFileFilterExpression a_fileFilterExpression, bool a_ignorePathInformationWhenBlackListing = true)
    {
      // A single file is returned as given, without an existence check and without applying the
      // black list.
      if (a_fileFilterExpression.expressesSingleFile)
      {
        return new string[] { a_fileFilterExpression.source };
      }

      return getFilteredFiles(
          a_fileFilterExpression.source,          
          a_fileFilterExpression.searchPattern, 
          a_fileFilterExpression.searchOption, 
          a_fileFilterExpression.fileBlackList,
          a_ignorePathInformationWhenBlackListing);
    }

    /// <summary>
    /// Gets the filtered files.
    /// </summary>
    /// <param name="a_filterString">
    /// A file-filter string to be parsed which contains minimum one asterisk
    /// to be parsed by the method.
    /// </param>
    /// <param name="a_ignorePathInformationWhenBlackListing">
    /// Indicates whether the path information should be ignored in the process of comparing the file paths
    /// with the black list entries.
    /// </param>
    /// <returns></returns>
    public static string[] getFilteredFiles(string a_filterString, bool a_ignorePathInformationWhenBlackListing = true)
    {
      CFileFilterExpression parseResult = CFileFilterExpression.parse(a_filterString);
      return getFilteredFiles(parseResult, a_ignorePathInformationWhenBlackListing);
    }

    /// <summary>
    /// Gets the filtered files.
    /// </summary>
    /// <param name="a_directoryPath">
    /// The directory path.
    /// </param>
    /// <param name="a_searchPattern">
    /// The search pattern.
    /// </param>
    /// <param name="a_searchOption">
    /// The search option.
    /// </param>
    /// <param name="a_blackListFilters"></param>
    /// <param name="a_ignorePathInformationWhenBlackListing">
    /// Indicates whether the path information should be ignored in the process of comparing the file paths
    /// with the black list entries.
    /// </param>
    /// <returns></returns>
    public static string[] getFilteredFiles(
        string a_directoryPath, 
        string a_searchPattern, 
        SearchOption a_searchOption, 
        string[] a_blackListFilters, 
        bool a_ignorePathInformationWhenBlackListing = true)
    {
      // scan directory for files
      string[] files = Directory.GetFiles(a_directoryPath, a_searchPattern, a_searchOption);

      // A null black list returns every file found.
      if (a_blackListFilters != null)
      {
        List<string> filteredResult = new List<string>();

        // filter black listed files
        foreach (string file in files)
        {
          bool allowFile = true;
          foreach (string blackListFilter in a_blackListFilters)
          {
            string pathOrFileNameToBlackList = file;

            // With the flag set, filters are matched against the file name only. For example,
            // "*.bak" rejects "C:\S\x.bak" via "x.bak". Without the flag, the full path must match
            // the filter.
            if (a_ignorePathInformationWhenBlackListing)
            {
              pathOrFileNameToBlackList = Path.GetFileName(file);
            }

            if (CAsteriskFilterExpression.isMatch(pathOrFileNameToBlackList, blackListFilter))
            {
              allowFile = false;
              // One matching filter is enough to reject the file.
              break;
            }
          }

          if (allowFile)
          {
            filteredResult.Add(file);
          }
        }

        return filteredResult.ToArray();
      }

      return files;
    }
  }
}
