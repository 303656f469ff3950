/*
 * Collects files and directories into a map from zip entry name to full source path, then writes
 * them all into one compressed zip archive on a file or stream. All addDirectory overloads funnel
 * into the five-parameter one. That method adds each matching file through addFile and then
 * records empty subdirectories as entries ending in a backslash. Nothing is read from disk until
 * zipToFile or zipToStream runs, so the sources must still exist at that point.
 */
using ICSharpCode.SharpZipLib.Zip;
using IXRIRIO.Common.Tools;
using IXRIRIO.Common.TypeExtensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace IXRIRIO.Common
{
	/// <summary>
	/// This class lets you create .zip files on-the-fly.<br/>
	/// <br/>
	/// <br/>
	/// Example:
	/// CZipBuilder zipBuilder = new CZipBuilder(); zipBuilder.addDirectory("myTestFolder1"); zipBuilder.addDirectory("myTestFolder2"); zipBuilder.zipToFile("myFirstZipFile.zip");
	/// </summary>
	public class CZipBuilder
	{
		/// <summary>
		/// Key is the entry name inside the archive, value the full source path. Dictionary.Add
		/// makes a repeated entry name throw ArgumentException, for example two files named a.txt
		/// added without entry names.
		/// </summary>
		internal Dictionary<string, string> content { get; } = new Dictionary<string, string>();

		[DebuggerStepThrough]
		public void addDirectory(string a_directoryPath)
		{
			addDirectory(a_directoryPath, null, "*", SearchOption.AllDirectories, null);
		}

		[DebuggerStepThrough]
		public void addDirectory(string a_directoryPath, SearchOption a_searchOption)
		{
			addDirectory(a_directoryPath, null, "*", a_searchOption, null);
		}

		[DebuggerStepThrough]
		public void addDirectory(string a_directoryPath, string a_zipEntryDirectoryName)
		{
			addDirectory(a_directoryPath, a_zipEntryDirectoryName, "*", SearchOption.AllDirectories, null);
		}

		[DebuggerStepThrough]
		public void addDirectory(string a_directoryPath, string[] a_blackListFilters)
		{
			addDirectory(a_directoryPath, null, "*", SearchOption.AllDirectories, a_blackListFilters);
		}

		[DebuggerStepThrough]
		public void addDirectory(string a_directoryPath, SearchOption a_searchOption, string[] a_blackListFilters)
		{
			addDirectory(a_directoryPath, null, "*", a_searchOption, a_blackListFilters);
		}

		[DebuggerStepThrough]
		public void addDirectory(string a_directoryPath, string a_zipEntryDirectoryName, SearchOption a_searchOption)
		{
			addDirectory(a_directoryPath, a_zipEntryDirectoryName, "*", a_searchOption, null);
		}

		[DebuggerStepThrough]
		public void addDirectory(string a_directoryPath, string a_zipEntryDirectoryName, string[] a_blackListFilters)
		{
			addDirectory(a_directoryPath, a_zipEntryDirectoryName, "*", SearchOption.AllDirectories, a_blackListFilters);
		}

		[DebuggerStepThrough]
		public void addDirectory(string a_directoryPath, string a_zipEntryDirectoryName, SearchOption a_searchOption, string[] a_blackListFilters)
		{
			addDirectory(a_directoryPath, a_zipEntryDirectoryName, "*", a_searchOption, a_blackListFilters);
		}

		[DebuggerStepThrough]
		public void addDirectory(string a_directoryPath, string a_zipEntryDirectoryName, string a_searchPattern, SearchOption a_searchOption)
		{
			addDirectory(a_directoryPath, a_zipEntryDirectoryName, a_searchPattern, a_searchOption, null);
		}

		/// <summary>
		/// A null or empty path is ignored; a missing directory throws DirectoryNotFoundException.
		/// Each file's entry name is its path relative to the root from CFileTool.getRelativePath,
		/// combined under a_zipEntryDirectoryName when one is given.
		/// </summary>
		public void addDirectory(string a_directoryPath, string a_zipEntryDirectoryName, string a_searchPattern, SearchOption a_searchOption, string[] a_blackListFilters)
		{
			// Pre-Check
			if (String.IsNullOrEmpty(a_directoryPath) == true)
			{
				return;
			}
			if (Directory.Exists(a_directoryPath) == false)
			{
				throw new DirectoryNotFoundException();
			}
			// A trailing separator leaves GetFileName empty, so C:\data\ is trimmed to C:\data
			// before it becomes the root.
			if (Path.GetFileName(a_directoryPath) == String.Empty)
			{
				a_directoryPath = Path.GetDirectoryName(a_directoryPath);
			}
			string strRootDirectoryPath = Path.GetFullPath(a_directoryPath);

			// Add
			IEnumerable<string> files = CDirectoryTool.getFilteredFiles(strRootDirectoryPath, a_searchPattern, a_searchOption, a_blackListFilters, true);
			foreach (string file in files)
			{
				string strRelativePath = CFileTool.getRelativePath(Path.GetFullPath(file), strRootDirectoryPath);
				if (String.IsNullOrEmpty(a_zipEntryDirectoryName) == true)
				{
					addFile(file, strRelativePath);
				}
				else
				{
					string strZipEntryName = Path.Combine(a_zipEntryDirectoryName, strRelativePath);
					addFile(file, strZipEntryName);
				}
			}

			// Check for Empty Directories
			checkForEmptyDirectories(strRootDirectoryPath, a_zipEntryDirectoryName);
		}

		[DebuggerStepThrough]
		public void addFile(string a_fileName)
		{
			addFile(a_fileName, null);
		}

		/// <summary>
		/// The entry name defaults to the file name without its folder, so C:\x\report.txt becomes
		/// report.txt. The source is stored as a full path so a later change of working directory
		/// does not affect zipping.
		/// </summary>
		public void addFile(string a_fileName, string a_zipEntryName)
		{
			// Pre-Check
			if (String.IsNullOrEmpty(a_fileName) == true)
			{
				return;
			}
			if (File.Exists(a_fileName) == false)
			{
				throw new FileNotFoundException();
			}

			// Process
			if (String.IsNullOrEmpty(a_zipEntryName) == true)
			{
				a_zipEntryName = Path.GetFileName(a_fileName);
			}
			a_fileName = Path.GetFullPath(a_fileName);
			content.Add(a_zipEntryName, a_fileName);
		}

		protected void checkForEmptyDirectories(string a_fullDirectoryPath, string a_zipEntryDirectoryName)
		{
			if (a_fullDirectoryPath.EndsWith(@"\") == true)
			{
				a_fullDirectoryPath = a_fullDirectoryPath.Substring(0, a_fullDirectoryPath.Length - 1);
			}
			checkForEmptyDirectories(a_fullDirectoryPath, a_fullDirectoryPath, a_zipEntryDirectoryName);
		}

		/// <summary>
		/// A directory with neither files nor subdirectories is stored under its entry name plus a
		/// backslash, mapped to its own path. A directory with subdirectories is descended; one
		/// holding only files adds nothing. The root keeps a_zipEntryDirectoryName as its name, so
		/// an empty root is stored only with a prefix. Example: with prefix pkg, names build as
		/// pkg\a, then pkg\a\b, and an empty b adds pkg\a\b\.
		/// </summary>
		private void checkForEmptyDirectories(string a_fullDirectoryPath, string a_fullRootDirectoryPath, string a_zipEntryDirectoryName)
		{
			string strCurrentZipEntryDirectoryName = a_zipEntryDirectoryName;
			if (a_fullDirectoryPath != a_fullRootDirectoryPath)
			{
				strCurrentZipEntryDirectoryName = Path.GetFileName(a_fullDirectoryPath);
				if (a_zipEntryDirectoryName != null)
				{
					strCurrentZipEntryDirectoryName = Path.Combine(a_zipEntryDirectoryName, strCurrentZipEntryDirectoryName);
				}
			}

			string[] directories = Directory.GetDirectories(a_fullDirectoryPath);
			string[] files = Directory.GetFiles(a_fullDirectoryPath);
			int nCountSubEntries = (directories.Length + files.Length);
			if (nCountSubEntries < 1)
			{
				if (String.IsNullOrEmpty(strCurrentZipEntryDirectoryName) == false)
				{
					strCurrentZipEntryDirectoryName += @"\";
					content.Add(strCurrentZipEntryDirectoryName, a_fullDirectoryPath);
				}
			}
			else if (directories.Length > 0)
			{
				foreach (string directory in directories)
				{
					checkForEmptyDirectories(directory, a_fullRootDirectoryPath, strCurrentZipEntryDirectoryName);
				}
			}
		}

		/// <summary>
		/// Zips one file beside itself: report.txt becomes report.txt.zip holding entry report.txt,
		/// and File.Create overwrites an existing archive of that name.
		/// </summary>
		public static void zipFile(string a_fileName)
		{
			// Process
			CZipBuilder zipBuilder = new CZipBuilder();
			zipBuilder.addFile(a_fileName);
			zipBuilder.zipToFile(a_fileName + ".zip");
		}

		public void zipToFile(string a_zipFileName)
		{
			// Pre-Check
			if (String.IsNullOrEmpty(a_zipFileName) == true)
			{
				throw new ArgumentNullException("The name of the .zip file may not be null or empty!");
			}
			// Adds .zip unless the extension already matches it ignoring case: out gives out.zip,
			// out.ZIP stays, out.tar gives out.tar.zip.
			if (Path.GetExtension(a_zipFileName).Equals(@".zip", StringComparison.InvariantCultureIgnoreCase) == false)
			{
				a_zipFileName += ".zip";
			}

			// Process
			using (FileStream fileStream = File.Create(a_zipFileName))
			{
				zipToStream(fileStream);
			}
		}

		/// <summary>
		/// Writes every entry at level 9 and leaves a_stream open, because IsStreamOwner is false,
		/// so the caller still disposes it. Files become entries with last write time and size
		/// followed by their bytes, and directories become entries without data. A path that no
		/// longer exists throws IOException.
		/// </summary>
		public void zipToStream(Stream a_stream)
		{
			using (ZipOutputStream zipOStream = new ZipOutputStream(a_stream))
			{
				zipOStream.IsStreamOwner = false;
				zipOStream.SetLevel(9); // 0 - store only to 9 - means best compression

				foreach (KeyValuePair<string, string> kvp in content)
				{
					string strZipEntryName = kvp.Key;
					string strFilePath = kvp.Value;

					if (File.Exists(strFilePath) == true)
					{
						using (FileStream fileStream = File.OpenRead(strFilePath))
						{
							ZipEntry e = new ZipEntry(strZipEntryName)
							{
								DateTime = File.GetLastWriteTime(strFilePath),
								Size = new FileInfo(strFilePath).Length,
							};
							zipOStream.PutNextEntry(e);

							fileStream.copyTo(zipOStream, false);
						}
					}
					else if (Directory.Exists(strFilePath) == true)
					{
						ZipEntry e = new ZipEntry(strZipEntryName)
						{
							DateTime = Directory.GetLastWriteTime(strFilePath),
						};
						zipOStream.PutNextEntry(e);
					}
					else
					{
						throw new IOException(String.Format("Cannot find item '{0}'!", strFilePath));
					}
				}

				// Finish writes the archive's central directory; without it the output is not a
				// readable zip.
				zipOStream.Finish();
			}
		}
	}
}
