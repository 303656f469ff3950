using System;
using System.IO;
using System.Linq;
using System.Text;

namespace IXRIRIO.Common.Tools
{
  /// <summary>
  /// This class provides extensions for the .NET class 'File', etc.
  /// </summary>
  public static class CFileTool
  {
    /// <summary>
    /// Determines whether the file name contains illegal characters.
    /// </summary>
    /// <param name="a_fileName">Name of the file.</param>
    /// <returns></returns>
    public static bool containsFileNameIllegalCharacters(string a_fileName)
    {
      // An empty string is rejected as well, not just null.
      if (string.IsNullOrEmpty(a_fileName))
      {
        throw new System.ArgumentNullException("The file name may not be null!");
      }

      // The name and the directory are checked against different character sets. Separators are
      // invalid in a file name but allowed in a path.
      string fileName = Path.GetFileName(a_fileName);
      char[] invalidFileNameCharacters = Path.GetInvalidFileNameChars();
      bool fileNameContainsInvalidChars = fileName.Any(a_char => invalidFileNameCharacters.Contains(a_char));

      string directoryPath = Path.GetDirectoryName(a_fileName);
      char[] invalidPathCharacters = Path.GetInvalidPathChars();
      // For a bare name such as "a.txt", the directory is empty, so only the name check applies.
      bool filePathContainsInvalidChars = directoryPath.Any(a_char => invalidPathCharacters.Contains(a_char));

      return fileNameContainsInvalidChars || filePathContainsInvalidChars;
    }

    /// <summary>
    /// Gets the relative path string between two files or directories.
    /// </summary>
    /// <param name="a_fullFileName">Name of the full file.</param>
    /// <param name="a_directoryPath">The directory path.</param>
    /// <returns></returns>
    public static string getRelativePath(string a_fullFileName, string a_directoryPath)
    {
      if (string.IsNullOrEmpty(a_fullFileName))
      {
        throw new ArgumentNullException("The full file name may not be null or empty!");
      }

      if (string.IsNullOrEmpty(a_directoryPath))
      {
        throw new ArgumentNullException("The directory path may not be null or empty!");
      }

      // Uri requires an absolute path here; a relative name throws UriFormatException.
      Uri fileUri = new Uri(a_fullFileName);
      // The trailing backslash makes the last segment count as a directory. Without it, "C:\p" and
      // "C:\p\a.txt" would give "p/a.txt" instead of "a.txt".
      Uri folderUri = new Uri(a_directoryPath + "\\");

      // Unescaping turns "%20" back into a space, and slashes become backslashes. A file outside
      // the directory yields a path like "..\x\a.txt".
      return Uri.UnescapeDataString(folderUri.MakeRelativeUri(fileUri).ToString()).Replace("/", "\\");
    }

    /// <summary>
    /// Determines whether the file is a .NET assembly (ending with *.dll or *.exe).
    /// </summary>
    /// <param name="a_strFileName">
    /// Full path and file name of the file, which has to be checked.
    /// </param>
    /// <returns>
    /// true if the passed file is an assembly, false otherwise.
    /// </returns>
    public static bool isAssembly(string a_strFileName)
    {
      string strFileExtension = Path.GetExtension(a_strFileName);
      // The comparison is case-sensitive, so "A.DLL" returns false.
      if (strFileExtension == ".dll"
          || strFileExtension == ".exe")
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Replaces all lines inside the specified file.
    /// </summary>
    /// <param name="a_fullFileName">
    /// Name of the file to be modified.
    /// </param>
    /// <param name="a_replaceFunc">
    /// A function which is expected to perform a provided replacement operation on a single line.
    /// The returned value is the new content of the processed line.
    /// </param>
    public static void replaceFileContentLineByLine(
        string a_fullFileName,
        Func<string, string> a_replaceFunc)
    {
      string fileName = Path.GetFileName(a_fullFileName);
      string directoryName = Path.GetDirectoryName(a_fullFileName);
      // The temporary file sits in the same directory with a "TMP_" prefix. An existing file of
      // that name is overwritten.
      string tempFileName = "TMP_" + fileName;
      string tempFilePath = Path.Combine(directoryName, tempFileName);

      // write the replaced lines into a temporary file
      using (StreamReader reader = new StreamReader(a_fullFileName, Encoding.Default, false))
      {
        using (StreamWriter writer = new StreamWriter(tempFilePath, false, Encoding.Default))
        {
          string line = reader.ReadLine();
          while (line != null)
          {
            string resolvedLine = a_replaceFunc.Invoke(line);
            // WriteLine uses Environment.NewLine, so line endings are normalized and the result
            // always ends with a newline.
            writer.WriteLine(resolvedLine);
            line = reader.ReadLine();
          }
        }
      }

      // Copying happens only after both streams are closed. If the replace function throws, the
      // original stays unchanged and the temporary file is left behind.
      File.Copy(tempFilePath, a_fullFileName, true);
      File.Delete(tempFilePath);
    }
  }
}
