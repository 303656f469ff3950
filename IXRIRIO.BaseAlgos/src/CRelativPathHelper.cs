/*
 * Turns an absolute file path into one relative to a directory, and measures how many folders deep
 * a relative path reaches.
 */
using System;
using System.IO;
using System.Linq;

namespace IXRIRIO.BaseAlgos
{
  public static class CRelativPathHelper
  {
    public static string getRelativePath (string a_strMainDirPath, string a_strAbsoluteFilePath)
    {
      string[] FolderA = a_strMainDirPath.Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
      string[] FolderB = a_strAbsoluteFilePath.Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);

      int i = 0;
      // Counts leading components shared by both paths, ignoring case; with / as separator, /a/b
      // and /a/c/f.txt share 1, and the result is ../c/f.txt.
      for (; i < Math.Min(FolderA.Length, FolderB.Length); i++)
      {
        if (FolderA[i].ToLowerInvariant().Equals(FolderB[i].ToLowerInvariant()))
        {
          // found matched
        }
        else
        {
          break;
        }
      }

      if (i == 0)
      {
        // With no shared first component, such as another drive, the input comes back unchanged.
        return a_strAbsoluteFilePath;
      }

      string result = string.Empty;

      for (int j = i; j < FolderA.Length; j++)
      {
        if (j > i)
        {
          result += Path.DirectorySeparatorChar;
        }
        result += "..";
      }

      if (result.Length == 0 && FolderB.Length == 0)
      {
        result = ".";
      }
      for (int j = i; j < FolderB.Length; j++)
      {
        if (result.Length > 0)
        {
          result += Path.DirectorySeparatorChar;
        }
        result += FolderB[j];
      }

      return result;
    }

    public static int getRelativeDistance (string a_strRelativPath)
    {
      if (Path.IsPathRooted(a_strRelativPath))
      {
        return int.MaxValue;
      }

      // Counts directory components other than empty and .; .. counts as one, so ../c/f.txt gives
      // 2 and a bare file name gives 0.
      return (Path.GetDirectoryName(a_strRelativPath).Split(Path.DirectorySeparatorChar).Count(s => s.Length > 0 && s != "."));
    }


  }
}
