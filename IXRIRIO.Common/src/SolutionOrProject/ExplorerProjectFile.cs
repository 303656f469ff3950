using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIRIO.Common.SolutionOrProject
{
  /// <summary>
  /// IMplementation of the interface IExplorerProjectFile to access project files.
  /// </summary>
  [ExplorerFileMapping(FILE_EXTENSION)]
  public class ExplorerProjectFile
    : ExplorerTurboDataSetFile
    , IExplorerProjectFile
  {
    #region public attributes
    /// <summary>
    /// File extension of project files.
    /// </summary>
    public const string FILE_EXTENSION = ".samproj";

    /// <summary>
    /// The file dialog filter string
    /// </summary>
    public static string FileDialogFilterString { get; } = "IXRIRIO Project File | *" + FILE_EXTENSION;
    #endregion public attributes

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ExplorerProjectFile"/> class.
    /// </summary>
    /// <param name="a_fileName">Name of the file to be loaded.</param>
    public ExplorerProjectFile(string a_fileName)
      : base(a_fileName, false)
    {
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// The extension which is expected to be intrepreted by the class to read
    /// the file to create an instance.
    /// </summary>
    public override string FileExtension
    {
      get
      {
        // Fixed value, independent of the extension actually present in FileName.
        return FILE_EXTENSION;
      }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Gets the file dialog filter string.
    /// </summary>
    public override string GetFileDialogFilterString()
    {
      return FileDialogFilterString;
    }

    /// <summary>
    /// Loads the file content and stores the different parameters in the corresponding file via the specified 'IFileAccess'.
    /// </summary>
    protected override void Load(CTurboDataSet a_turboDataSet)
    {
      // check if the access is allowed (multithreading may lead to errors)
      lock (this)
      {
        // load the turbodataset file into the XML document
        base.Load(a_turboDataSet);
        // The member list is rebuilt entirely from the file; entries held before this load are
        // dropped.
        m_memberFiles.Clear();
        // Right after loading, the member list matches the file, so only later additions, removals
        // or member changes count as modifications.
        m_memberListModified = false;

        // exract the solution information
        const string FILES_TABLE_NAME = "_Files";
        CTurboDataTable filesTable = a_turboDataSet.getTable(FILES_TABLE_NAME);
        // A missing or empty table means a project without members.
        if (filesTable == null
            || filesTable.rowCount < 1)
        {
          return;
        }

        // Columns are located by name. Only the relative path column is read here; the other
        // column written by Save is ignored on load.
        int relativeFileNameColumnIndex = filesTable.indexOfColumn(RELATIVE_FILE_NAME_COLUMN_NAME);
        string projectPath = Path.GetDirectoryName(AbsoluteFileName);
        filesTable.foreachRowDo(
          a_rowData =>
          {
            // retrieve file name and create a full path
            string relativeFileName = a_rowData[relativeFileNameColumnIndex];
            // Relative names are resolved against the project directory, and GetFullPath collapses
            // "..". For example, "C:\p" combined with "..\x\a.txt" gives "C:\x\a.txt". A member
            // that no longer exists makes GetFile throw FileNotFoundException, which aborts the
            // load.
            string fileName = Path.GetFullPath(Path.Combine(projectPath, relativeFileName));

            // create the file instance and register for notifications of changes
            IExplorerFile memberFile = ExplorerFileCache.GetFile(fileName);
            // Each flip of a member's flag makes the project recompute its own flag. Cached
            // instances are shared, so one member file can notify several projects.
            memberFile.IsModifiedChanged += (sender, e) => updateModifiedFlag();

            // The member file is only constructed via the cache here; its content is not loaded.
            m_memberFiles.Add(memberFile);
          }
        );
      }
    }

    /// <summary>
    /// Builds the content according to to contents currently loaded.
    /// </summary>
    /// <param name="a_newTurboDataSet">The instance of the class TurboDataSet, into which the content will be saved.</param>
    protected override void Save(CTurboDataSet a_newTurboDataSet)
    {
      // check if the access is allowed (multithreading may lead to errors)
      lock (this)
      {
        // write the parameters, which has been loaded previously
        base.Save(a_newTurboDataSet);

        // create solution files table
        const string FILES_TABLE_NAME = "_Files";
        // The table is rebuilt from scratch on every save, so removed members disappear from the
        // file.
        CTurboDataTable filesTable = new CTurboDataTable(FILES_TABLE_NAME);
        filesTable.addColumn(ID_COLUMN_NAME);
        filesTable.addColumn(RELATIVE_FILE_NAME_COLUMN_NAME);

        // add member files to projects tables
        string projectPath = Path.GetDirectoryName(AbsoluteFileName);
        foreach (IExplorerFile file in m_memberFiles)
        {
          // Paths are stored relative to the project directory, which is the same base Load
          // resolves them against.
          string relativeFilePath = Tools.CFileTool.getRelativePath(file.AbsoluteFileName, projectPath);
          // The column named by ID_COLUMN_NAME receives the file name, not an identifier.
          filesTable.addRow(new string[] { file.FileName, relativeFilePath });
        }

        a_newTurboDataSet.addTable(filesTable);
      }
    }

    /// <summary>
    /// Adds the specified member file.
    /// </summary>
    /// <param name="a_memberFile">The member file.</param>
    /// <exception cref="ArgumentNullException">The member file may not be null!</exception>
    public void AddMemberFile(IExplorerFile a_memberFile)
    {
      lock (this)
      {
        if (a_memberFile == null)
        {
          throw new ArgumentNullException("The member file may not be null!");
        }

        // add the member file if it has not been added already
        if (!m_memberFiles.Contains(a_memberFile))
        {
          // Because the cache hands out one instance per path, adding the same file twice is a
          // no-op.
          m_memberFiles.Add(a_memberFile);
          IsModified = true;
          // This flag keeps the project modified when updateModifiedFlag later recomputes the
          // state from member flags.
          m_memberListModified = true;
        }
      }
    }

    /// <summary>
    /// Adds the specified member file.
    /// </summary>
    /// <param name="a_memberFileName">The member file name.</param>
    /// <exception cref="ArgumentNullException">The member file name may not be null or empty!</exception>
    public void AddMemberFile(string a_memberFileName)
    {
      lock (this)
      {
        if (string.IsNullOrEmpty(a_memberFileName))
        {
          throw new ArgumentNullException("The member file name may not be null or empty!");
        }

        // get file or create an instance of type ExplorerPlainFile having the specified file name casually
        IExplorerFile memberFile = ExplorerFileCache.GetFile(a_memberFileName);

        // The lock is reentrant for the same thread, so the nested call does not deadlock.
        AddMemberFile(memberFile);
      }
    }

    /// <summary>
    /// Gets the member files.
    /// </summary>
    /// <value>The member files.</value>
    public IEnumerable<IExplorerFile> MemberFiles
    {
      get
      {
        // Returns the live list. Enumerating it while a member is added or removed throws
        // InvalidOperationException.
        return m_memberFiles;
      }
    }

    /// <summary>
    /// Remove the specified member file from the project.
    /// </summary>
    /// <param name="a_memberFile">A member file to be removed.</param>
    /// <returns>
    /// true if the member file was successfully removed from the project or false otherwise.
    /// </returns>
    /// <exception cref="ArgumentNullException">The member file may not be null!</exception>
    public bool RemoveMemberFile(IExplorerFile a_memberFile)
    {
      lock (this)
      {
        if (a_memberFile == null)
        {
          throw new ArgumentNullException("The member file may not be null!");
        }

        bool fileRemoved = m_memberFiles.Remove(a_memberFile);
        if (fileRemoved)
        {
          IsModified = true;
          m_memberListModified = true;
        }

        return fileRemoved;
      }
    }

    /// <summary>
    /// Remove the specified member file from the project.
    /// </summary>
    /// <param name="a_memberFileName">Name of the member file to be removed.</param>
    /// <returns>
    /// true if the member file was successfully removed from the project or false otherwise.
    /// </returns>
    /// <exception cref="ArgumentNullException">The member file name may not be null or empty!</exception>
    public bool RemoveMemberFile(string a_memberFileName)
    {
      lock (this)
      {
        if (string.IsNullOrEmpty(a_memberFileName))
        {
          throw new ArgumentNullException("The member file name may not be null or empty!");
        }

        // Matching is done on the file name only, ignoring the directory and case. If two members
        // share a name in different directories, the first one in the list is removed.
        IExplorerFile memberFile = m_memberFiles.FirstOrDefault(a_memberFile => a_memberFile.FileName.Equals(a_memberFileName, StringComparison.InvariantCultureIgnoreCase));

        if (memberFile != null)
        {
          bool fileRemoved = m_memberFiles.Remove(memberFile);
          if (fileRemoved)
          {
            IsModified = true;
            m_memberListModified = true;
          }

          return fileRemoved;
        }

        // could not find a member file with the specified file name
        return false;
      }
    }

    /// <summary>
    /// The member list is stored now, so only member files can still mark the project as modified.
    /// </summary>
    protected override void OnSaved()
    {
      base.OnSaved();
      // Cleared after the base handling, so from now on only the flags of member files can mark
      // the project modified.
      m_memberListModified = false;
    }
    #endregion Methods

    #region private helper methods

    /// <summary>
    /// Loops over all member files and checks if one of them is modified.
    /// If so 'IsModified' is set to true, otherwise to whether the member list itself has changed.
    /// </summary>
    private void updateModifiedFlag()
    {
      // A single modified member is enough to keep the project modified.
      foreach(var memberFile in m_memberFiles)
      {
        if(memberFile.IsModified)
        {
          IsModified = true;
          return;
        }
      }

      // If no member is modified, the flag falls back to whether the member list changed. Saving
      // the last modified member can therefore clear the project flag.
      IsModified = m_memberListModified;
    }

    #endregion private helper methods
    #region private helper attributes

    /// <summary>
    /// Name of the table containing the files of the solution.
    /// </summary>
    private const string FILES_TABLE_NAME = "_Files";

    /// <summary>
    /// Column containing the relative path file names to the files belonging to the solution.
    /// </summary>
    private const string RELATIVE_FILE_NAME_COLUMN_NAME = "RelativeFileName";

    /// <summary>
    /// Caches the member files of the project.
    /// </summary>
    private List<IExplorerFile> m_memberFiles = new List<IExplorerFile>();

    /// <summary>
    /// Indicates whether member files were added or removed since the last save.
    /// </summary>
    private bool m_memberListModified;
    #endregion private helper attributes
  }
}
