/*
 * Keeps a map from assembly short names, with any version suffix removed, to their full strong
 * names, stored as one two-column table in a turbo dataset XML file. The map is filled either by
 * the base class's Load(string), which calls the Load override, or by GenerateFromDirectory from
 * the DLLs of one folder. Save writes one row per entry, and GetFullNameOfAssembly looks names up
 * in the map.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.Common
{
    public class StrongNamedAssembliesInfoFile : TurboDataSetFileBase<StrongNamedAssembliesInfoFile>
    {
        private const string ASSEMBLIES_INFO_TABLE_NAME = "_AssembliesInfo";

        private const string SHORT_NAME_COLUMN_NAME = "ShortName";

        private const string FULL_NAME_COLUMN_NAME = "FullName";

        public const string FILE_NAME = "StrongNamedAssembliesInfo.xml";

        private IDictionary<string, string> m_assembliesAssignment;

        public IDictionary<string, string> AssembliesAssignment
        {
            get { return m_assembliesAssignment; }
        }

        /// <summary>
        /// Needed by the new() constraint behind LoadFromXml; the map stays null until Load fills
        /// it.
        /// </summary>
        public StrongNamedAssembliesInfoFile()
        {
            // Nothing other to do
        }

        private StrongNamedAssembliesInfoFile(Dictionary<string, string> a_assembliesAssignment)
        {
            m_assembliesAssignment = a_assembliesAssignment;
        }

        protected override void Load(CTurboDataSet a_turboDataSet)
        {
            var assebliesInfoTable = a_turboDataSet.getTable(ASSEMBLIES_INFO_TABLE_NAME);
            // Keys are trimmed on load, and a repeated short name makes this call throw a wrapping
            // Exception.
            m_assembliesAssignment = assebliesInfoTable.loadContentToDictionary(SHORT_NAME_COLUMN_NAME, FULL_NAME_COLUMN_NAME);
        }

        protected override void Save(CTurboDataSet a_turboDataSet)
        {
            var assemblyInfoTable = new CTurboDataTable(ASSEMBLIES_INFO_TABLE_NAME);
            assemblyInfoTable.addColumn(SHORT_NAME_COLUMN_NAME);
            assemblyInfoTable.addColumn(FULL_NAME_COLUMN_NAME);

            foreach (var assemblyKVP in m_assembliesAssignment)
            {
                assemblyInfoTable.addRow(new[] { assemblyKVP.Key, assemblyKVP.Value });
            }
            a_turboDataSet.addTable(assemblyInfoTable);
        }

        public static StrongNamedAssembliesInfoFile GenerateFromDirectory(string a_sourceDirectory)
        {
            var assemblyFiles = Directory.GetFiles(a_sourceDirectory, "*.dll", SearchOption.TopDirectoryOnly);
            
            var assemblyDictinary = new Dictionary<string, string>();
            foreach (var assmelbyName in assemblyFiles)
            {
                // Reflection-only loading reads the assembly identity without running its code.
                AssemblyName name = Assembly.ReflectionOnlyLoadFrom(assmelbyName).GetName();
                string nameWithoutSuffix = VersionSuffix.RemoveVersionSuffix(name.Name);
                // An assembly named Lib.v1.2.3 gets the key Lib; a second file with the same key
                // makes Add throw ArgumentException.
                assemblyDictinary.Add(nameWithoutSuffix, name.FullName);
            }

            // Only FileName is set here; AbsoluteFileName stays null until Load or Save(string)
            // runs.
            return new StrongNamedAssembliesInfoFile(assemblyDictinary) { FileName = FILE_NAME };
        }

        public string GetFullNameOfAssembly(string a_shortAssemblyName)
        {
            // The suffix is stripped before the extension: Foo.v1.2.3 gives Foo, while stripping
            // the extension first would leave Foo.v1.2, which the suffix pattern no longer
            // matches.
            a_shortAssemblyName = VersionSuffix.RemoveVersionSuffix(a_shortAssemblyName);
            a_shortAssemblyName = Path.GetFileNameWithoutExtension(a_shortAssemblyName);
            if (m_assembliesAssignment.ContainsKey(a_shortAssemblyName))
            {
                return m_assembliesAssignment[a_shortAssemblyName];
            }
            return a_shortAssemblyName;
        }
    }
}
