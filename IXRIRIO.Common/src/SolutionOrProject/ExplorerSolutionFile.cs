using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace IXRIRIO.Common.SolutionOrProject
{
  /// <summary>
  /// IMplementation of the interface IExplorerSolutionFile to access solution files.
  /// </summary>
  [ExplorerFileMapping(FILE_EXTENSION)]
  public class ExplorerSolutionFile
    : ExplorerTurboDataSetFile
  {
    #region public attributes 

    /// <summary>
    /// File extension of solution files.
    /// </summary>
    public const string FILE_EXTENSION = ".samsln";

    /// <summary>
    /// The file dialog filter string
    /// </summary>
    public static string FileDialogFilterString { get; } = "TROVIS Solution File | *" + FILE_EXTENSION;

    /// <summary>
    /// Tag string which is expected by the class.
    /// </summary>
    public const string SOLUTION_NAME_TAG = "SolutionName";
    #endregion public attributes

    #region Properties

    /// <summary>
    /// Gets the projects contained in the solution.
    /// </summary>
    /// <value>The projects.</value>
    public IEnumerable<IExplorerProjectFile> Projects
    {
      get
      {
        // Projects are enumerated in case-insensitive name order, which is also the row order
        // written by Save.
        return m_projectFilesByName.Values;
      }
    }

    /// <summary>
    /// The extension which is expected to be intrepreted by the class to read
    /// the file to create an instance.
    /// </summary>
    public override string FileExtension
    {
      get
      {
        return FILE_EXTENSION;
      }
    }

    #endregion Properties

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ExplorerSolutionFile"/> class.
    /// </summary>
    /// <param name="a_name">Name of the file to be loaded.</param>
    public ExplorerSolutionFile(string a_name)
      : base(a_name, false)
    {
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Adds the specified project file to the solution.
    /// </summary>
    /// <param name="a_projectFile">The project file to be added.</param>
    public void AddProjectFile(IExplorerProjectFile a_projectFile)
    {
      lock (this)
      {
        // Names are unique regardless of case because of the comparer. A null argument fails here
        // with NullReferenceException, not ArgumentNullException.
        if (m_projectFilesByName.ContainsKey(a_projectFile.Name))
        {
          throw new ArgumentException("A project with the name '" + a_projectFile.Name + "' is already part of the solution!");
        }

        // At most one match can exist, because every project added here already passed this check.
        // The name is checked before the Guid.
        IExplorerProjectFile equalIdProjectInSolution = m_projectFilesByName.Values.SingleOrDefault(a_existingProject => a_existingProject.Guid.Equals(a_projectFile.Guid));
        if (equalIdProjectInSolution != null)
        {
          throw new ArgumentException("The project '" + a_projectFile.Name + "' has the same Guid as project '" + equalIdProjectInSolution.Name + "'!");
        }

        // Both checks have passed, so Add cannot fail on a duplicate name.
        IsModified = true;
        m_projectFilesByName.Add(a_projectFile.Name, a_projectFile);
      }
    }

    /// <summary>
    /// Determines whether the specified project file is already part of the solution.
    /// </summary>
    /// <param name="a_projectFileName">Name of the project file to be checked.</param>
    /// <returns>The result of the check.</returns>
    /// <exception cref="ArgumentException">The project file name may not be null or empty.</exception>
    public bool ContainsProjectFile(string a_projectFileName)
    {
      lock (this)
      {
        if (string.IsNullOrEmpty(a_projectFileName))
        {
          throw new ArgumentNullException("The project file name may not be null or empty!");
        }

        // remove file extension if present
        string fileDirectory = Path.GetDirectoryName(a_projectFileName);
        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(a_projectFileName);
        // Keeps the directory but drops the extension. "C:\s\P1.samproj" becomes "C:\s\P1", and
        // "P1.samproj" becomes "P1", since the directory of a bare name is empty.
        a_projectFileName = Path.Combine(fileDirectory, fileNameWithoutExtension);

        // A rooted name must equal a key exactly. A relative name is compared with the last path
        // segment of each key, case-insensitively.
        if (Path.IsPathRooted(a_projectFileName))
        {
          return m_projectFilesByName.ContainsKey(a_projectFileName);
        }

        return m_projectFilesByName.Keys.Any(a_existingProjectFileName => Path.GetFileName(a_existingProjectFileName).Equals(a_projectFileName, StringComparison.InvariantCultureIgnoreCase));
      }
    }

    /// <summary>
    /// Creates a new project file and adds it to the solution.
    /// </summary>
    /// <param name="a_projectFileName">Name of the project file.</param>
    /// <returns>A new instance of type 'ExplorerProjectFile'.</returns>
    public ExplorerProjectFile CreateNewProjectFile(string a_projectFileName)
    {
      lock (this)
      {
        // The new project is neither loaded nor saved, so its file need not exist. If
        // AddProjectFile throws, the new instance is discarded.
        ExplorerProjectFile newProjectFile = new ExplorerProjectFile(a_projectFileName);
        AddProjectFile(newProjectFile);
        return newProjectFile;
      }
    }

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
        try
        {
          // load the turbodataset file into the XML document
          base.Load(a_turboDataSet);
          // Cleared before reading, so a load reflects only the file's content.
          m_projectFilesByName.Clear();

          // exract the solution information
          const string PROJECTS_TABLE_NAME = "_Projects";
          CTurboDataTable projectsTable = a_turboDataSet.getTable(PROJECTS_TABLE_NAME);
          // An empty table leaves the solution with no projects.
          if (projectsTable.rowCount < 1)
          {
            return;
          }

          string solutionPath = Path.GetDirectoryName(AbsoluteFileName);

          int idColumnIndex = projectsTable.indexOfColumn(ID_COLUMN_NAME);
          int relativeFileNameColumnIndex = projectsTable.indexOfColumn(RELATIVE_FILE_NAME_COLUMN_NAME);

          projectsTable.foreachRowDo(
              a_rowData =>
              {
                // read relative file name from the project files table
                string relativeFileName = a_rowData[relativeFileNameColumnIndex];

                // create absolute file name and extract the name of the project from it
                string absoluteFilePath = Path.Combine(solutionPath, relativeFileName);
                // The project name comes from the file name, e.g. "..\P1\P1.samproj" gives "P1".
                string projectName = Path.GetFileNameWithoutExtension(absoluteFilePath);
                // A second row resolving to the same project name aborts the whole load.
                if (ContainsProjectFile(projectName))
                {
                  throw new InvalidOperationException("The solution contains already a project with the name '" + projectName + "'!");
                }

                // create a project and load data from file
                ExplorerProjectFile projectFile = new ExplorerProjectFile(absoluteFilePath);
                // Projects are constructed directly rather than through ExplorerFileCache, so they
                // are separate from any cached instance for the same path. Each project is fully
                // loaded here, including its members.
                projectFile.Load(absoluteFilePath);

                // validate Guid to be identical with the one stored in the solutions file table
                Guid projectFileGuid = new Guid(a_rowData[idColumnIndex]);
                // The id column must hold a parsable Guid; a malformed value throws
                // FormatException, which ends the load.
                if (!projectFile.Guid.Equals(projectFileGuid))
                {
                  throw new InvalidDataException("The Guid of the project file '" + projectFile.FileName + "' does not fit to the one stored in the solution file!");
                }

                // add the project file to the solution
                AddProjectFile(projectFile);
              },
            false);
        }
        catch (Exception ex)
        {
          // Every failure reaches the caller as a plain Exception carrying only the message text;
          // no inner exception is attached. Projects added before the failing row remain in the
          // solution.
          throw new Exception("Could not load solution! Reason: '" + ex.Message + "'");
        }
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

        // create solution projects table
        const string PROJECTS_TABLE_NAME = "_Projects";
        // The table is rebuilt on every save, so removed projects disappear from the file.
        CTurboDataTable projectsTable = new CTurboDataTable(PROJECTS_TABLE_NAME);
        projectsTable.addColumn(ID_COLUMN_NAME);
        projectsTable.addColumn(RELATIVE_FILE_NAME_COLUMN_NAME);

        string solutionPath = Path.GetDirectoryName(AbsoluteFileName);
        foreach (IExplorerProjectFile projectFile in m_projectFilesByName.Values)
        {
          // get relative path
          string relativeFilePath = Tools.CFileTool.getRelativePath(projectFile.AbsoluteFileName, solutionPath);

          // The Guid is written in upper-case hyphenated form, 36 characters long. Parsing it with
          // new Guid in Load accepts either case.
          projectsTable.addRow(
            new string[] { projectFile.Guid.ToString().ToUpperInvariant() , relativeFilePath}
          );
        }

        a_newTurboDataSet.addTable(projectsTable);
      }
    }

    /// <summary>
    /// Removes the specified project file from the solution.
    /// </summary>
    /// <param name="a_projectFile">The project file to be removed.</param>
    /// <returns>
    /// The result of the operation. True if project is removed, false otherwise.
    /// </returns>
    /// <exception cref="ArgumentNullException">The project file may not be null!</exception>
    public bool RemoveProjectFile(IExplorerProjectFile a_projectFile)
    {
      lock (this)
      {
        if (a_projectFile == null)
        {
          throw new ArgumentNullException("The project file may not be null!");
        }

        // The lookup key is the file name without its extension, e.g. "P1.samproj" gives "P1".
        // Only a project whose Name equals that key is found.
        string projectNameWithOutExtension = Path.GetFileNameWithoutExtension(a_projectFile.FileName);
        return RemoveProjectFile(projectNameWithOutExtension);
      }
    }

    /// <summary>
    /// Removes the specified project file from the solution.
    /// </summary>
    /// <param name="a_projectName">The project name to be removed.</param>
    /// <returns>
    /// The result of the operation. True if project is removed, false otherwise.
    /// </returns>
    /// <exception cref="ArgumentException">The project name may not be null or empty!</exception>
    public bool RemoveProjectFile(string a_projectName)
    {
      lock (this)
      {
        if (string.IsNullOrEmpty(a_projectName))
        {
          throw new ArgumentNullException("The project name may not be null or empty!");
        }

        // An unknown name returns false and leaves IsModified untouched.
        if (!m_projectFilesByName.ContainsKey(a_projectName))
        {
          return false;
        }

        IsModified = true;
        m_projectFilesByName.Remove(a_projectName);
        return true;
      }
    }
    #endregion Methods

    #region private attributes
    /// <summary>
    /// Caches the project files owned by the solution.
    /// </summary>
    private SortedList<string, IExplorerProjectFile> m_projectFilesByName = new SortedList<string, IExplorerProjectFile>(StringComparer.InvariantCultureIgnoreCase);
    #endregion private attributes

    #region private helper attributes

    /// <summary>
    /// Name of the table containing the projects of the solution.
    /// </summary>
    private const string PROJECTS_TABLE_NAME = "_Projects";

    /// <summary>
    /// Column containing the relative path file names to the project files belonging to the solution.
    /// </summary>
    private const string RELATIVE_FILE_NAME_COLUMN_NAME = "RelativeFileName";
    #endregion private helper attributes
  }
}
