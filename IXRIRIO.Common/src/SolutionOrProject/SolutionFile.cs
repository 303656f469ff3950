/*
 * Reads and writes a solution file (".tsln"): on top of the inherited _Main handling, it stores a
 * "_Projects" table with one row per project holding its Guid, display name and path relative to
 * the solution directory. Projects live in a sorted list keyed by name without regard to case.
 * Project classes are registered by file extension and created through Activator on load, so
 * RegisterProjectFileType must be called before Load for every extension the solution uses.
 * Changes to the project list and the load and save steps run under lock(this).
 */
using IXRIRIO.Common.Tools;
using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIRIO.Common.SolutionOrProject
{
    [Obsolete("Use ExplorerSolutionFile instead")]
    public class SolutionFile : SolutionOrProjectFileBase
    {
        public const string FILE_EXTENSION = ".tsln";
        public const string SOLUTION_NAME_TAG = "SolutionName";

        /// <summary>
        /// Keys ignore case, so "Alpha" and "alpha" count as the same project name.
        /// </summary>
        SortedList<string, IProjectFile> m_projectsByName = new SortedList<string, IProjectFile>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Keys are extensions including the leading dot and are compared case-sensitively, so each
        /// spelling that Path.GetExtension may return must be registered.
        /// </summary>
        SortedList<string, Type> m_supportedProjectFileTypes = new SortedList<string, Type>();

        #region Constructors

        public SolutionFile(string a_name)
            : base(a_name)
        {
        }

        #endregion

        public override string FileExtension
        {
            get
            {
                return SolutionFile.FILE_EXTENSION;
            }
        }

        public override string GetFileDialogFilterString()
        {
            return FileDialogFilterString;
        }

        #region Load / Save

        private const string PROJECTS_TABLE_NAME = "_Projects";
        private const string DISPLAY_NAME_COLUMN_NAME = "DisplayName";
        private const string RELATIVE_FILE_NAME_COLUMN_NAME = "RelativeFileName";

        protected override void Load(CTurboDataSet a_turboDataSet)
        {
            lock (this)
            {
                try
                {
                    // The base Load reads _Main and the Guid before any project is touched.
                    base.Load(a_turboDataSet);

                    CTurboDataTable projectsTable = a_turboDataSet.getTable(PROJECTS_TABLE_NAME);
                    // An empty _Projects table ends loading with no projects.
                    if (projectsTable.rowCount < 1)
                    {
                        return;
                    }

                    // Relative paths in the table are resolved against the directory of the
                    // solution file.
                    string solutionPath = Path.GetDirectoryName(this.AbsoluteFileName);
                    int idColumnIndex = projectsTable.indexOfColumn(ID_COLUMN_NAME);
                    int relativeFileNameColumnIndex = projectsTable.indexOfColumn(SolutionFile.RELATIVE_FILE_NAME_COLUMN_NAME);

                    projectsTable.foreachRowDo(delegate (string[] a_rowData)
                    {
                        string relativeFileName = a_rowData[relativeFileNameColumnIndex];
                        string fullProjectFileName = Path.Combine(solutionPath, relativeFileName);

                        string projectName = Path.GetFileNameWithoutExtension(fullProjectFileName);
                        // The list is not cleared before loading, so a name already present,
                        // compared without regard to case, makes the load fail.
                        if (this.ContainsProjectWithName(projectName))
                        {
                            throw new InvalidOperationException("The solution contains already a project with the name '" + projectName + "'!");
                        }

                        // The project file is loaded before its Guid is compared with the one in
                        // the solution row.
                        IProjectFile projectFile = this.LoadProjectFile(fullProjectFileName);
                        Guid projectGuid = new Guid(a_rowData[idColumnIndex]);

                        if (projectFile.Guid.Equals(projectGuid) == false)
                        {
                            throw new InvalidDataException("The Guid of the project file '" + projectFile.FileName + "' does not fit to the one stored in the solution file!");
                        }

                        // AddProject also rejects duplicate Guids and sets IsModified.
                        this.AddProject(projectFile);
                    }, false);
                }
                catch (Exception e)
                {
                    // Every error, including the duplicate and Guid checks above, reaches the
                    // caller as a plain Exception that carries only the original message.
                    throw new Exception("Could not load solution! Reason: '" + e.Message + "'");
                }
            }
        }

        protected override void Save(CTurboDataSet a_newTurboDataSet)
        {
            lock (this)
            {
                base.Save(a_newTurboDataSet);

                CTurboDataTable projectsTable = new CTurboDataTable(SolutionFile.PROJECTS_TABLE_NAME);
                projectsTable.addColumn(ID_COLUMN_NAME);
                projectsTable.addColumn(SolutionFile.DISPLAY_NAME_COLUMN_NAME);
                projectsTable.addColumn(SolutionFile.RELATIVE_FILE_NAME_COLUMN_NAME);

                string solutionPath = Path.GetDirectoryName(this.AbsoluteFileName);

                foreach (IProjectFile projectFile in m_projectsByName.Values)
                {
                    // The path is stored relative to the solution directory, the form that Load
                    // combines back with that directory.
                    string relativeFileName = CFileTool.getRelativePath(projectFile.AbsoluteFileName, solutionPath);
                    // The DisplayName column is written here, but Load does not read it.
                    projectsTable.addRow(projectFile.Guid.ToString().ToUpperInvariant(), projectFile.Name, relativeFileName);
                }

                a_newTurboDataSet.addTable(projectsTable);
            }
        }

        #endregion

        #region ISolutionFile

        public IEnumerable<IProjectFile> Projects
        {
            get
            {
                // This is the live, name-ordered value list, so adding or removing a project while
                // callers enumerate it makes the enumeration fail.
                return m_projectsByName.Values;
            }
        }

        public IEnumerable<Type> SupportedProjectFileTypes { get => this.m_supportedProjectFileTypes.Values; }

        public void AddProject(IProjectFile a_project)
        {
            lock (this)
            {
                if (m_projectsByName.ContainsKey(a_project.Name))
                {
                    throw new ArgumentException("A project with the name '" + a_project.Name + "' is already part of the solution!");
                }

                // The name and Guid checks together keep the list free of duplicate Guids, so
                // SingleOrDefault finds at most one match.
                IProjectFile existingProject = m_projectsByName.Values.SingleOrDefault(a_existingProject => a_existingProject.Guid.Equals(a_project.Guid));
                if (existingProject != null)
                {
                    throw new ArgumentException("The project '" + a_project.Name + "' has the same Guid as project '" + existingProject.Name + "'!");
                }

                // The checks above throw before this line, so a rejected project never marks the
                // solution as modified.
                this.IsModified = true;
                m_projectsByName.Add(a_project.Name, a_project);
            }
        }

        public bool ContainsProjectWithName(string a_projectName)
        {
            lock (this)
            {
                return m_projectsByName.ContainsKey(a_projectName);
            }
        }

        /// <summary>
        /// Let the real project file type instance be created here
        /// </summary>
        protected virtual IProjectFile LoadProjectFile(string a_fullProjectFileName)
        {
            string extension = Path.GetExtension(a_fullProjectFileName);
            if (!this.m_supportedProjectFileTypes.ContainsKey(extension))
                throw new ArgumentException("Unknown project file extension '" + extension + "'!");

            // The registered type needs a public constructor that takes one string; it gets the
            // full path and is then loaded from that same path.
            IProjectFile projectFile = (IProjectFile)Activator.CreateInstance(this.m_supportedProjectFileTypes[extension], a_fullProjectFileName);
            projectFile.Load(a_fullProjectFileName);

            return projectFile;
        }

        public void RegisterProjectFileType(string a_projectFileTypeExtension, Type a_projectFileType)
        {
            // The first registration for an extension wins, and later ones for it are ignored.
            // This method takes no lock.
            if (!this.m_supportedProjectFileTypes.ContainsKey(a_projectFileTypeExtension))
                this.m_supportedProjectFileTypes.Add(a_projectFileTypeExtension, a_projectFileType);
        }

        public bool RemoveProject(string a_projectName)
        {
            lock (this)
            {
                // The name lookup ignores case, as the list's comparer does.
                if (!m_projectsByName.ContainsKey(a_projectName))
                {
                    return false;
                }

                this.IsModified = true;
                m_projectsByName.Remove(a_projectName);
                return true;
            }
        }

        /// <summary>
        /// Uses the "description | pattern" form that file dialogs expect.
        /// </summary>
        public static string FileDialogFilterString { get; } = @"TROVIS Solution File | *.tsln";
        #endregion
    }
}
