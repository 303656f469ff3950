using IXRIRIO.TurboDataSet;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile {
  /// <summary>
  /// The mapping file of a device type (a TurboDataSet XML file named after the device type in the
  /// LorraVia folder next to the add-on): the table "Module" names the TV4 module, its version and
  /// the mounting file; the table "Parameters" maps each Oracle parameter to a TV4 parameter ID with
  /// its flags (e.g. "Apply, Required") and, optionally, a value of its own.
  /// </summary>
  public class RenvirexExportMappingFile {
    public IList<ParameterMappingEntry> Entries { get; }
    public string FilePath { get; }
    public string MountingFileNameWithoutExtension { get; }
    public string TrovisViewModuleKey { get; }
    public int TrovisViewModuleVersion { get; }

    private RenvirexExportMappingFile(string a_filePath, CTurboDataSet a_dataSet) {
      FilePath = a_filePath;

      var module = a_dataSet.getTable("Module").rows.First();
      TrovisViewModuleKey = module["ModuleKey"];
      TrovisViewModuleVersion = int.Parse(module["ModuleVersion"]);
      MountingFileNameWithoutExtension = module["MountingFile"];

      Entries = a_dataSet.getTable("Parameters").rows.Select(a_row => new ParameterMappingEntry(
        a_row["OracleParameterId"],
        a_row["TV4ParameterId"],
        (ParameterMappingEntryFlags)Enum.Parse(typeof(ParameterMappingEntryFlags), a_row["Flags"]),
        string.IsNullOrEmpty(a_row["Value"]) ? null : a_row["Value"])).ToList();
    }

    public ParameterMappingEntry GetEntry(string a_oracleParameterId) => Entries.FirstOrDefault(a_entry => a_entry.OracleParameterId == a_oracleParameterId);

    /// <summary>
    /// Path of the mapping file for a device type, in the LorraVia folder next to the add-on.
    /// </summary>
    public static string GetFilePath(string a_deviceType) => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), nameof(LorraVia), a_deviceType + ".xml");

    /// <summary>
    /// Loads the mapping file of a device type; null when the device type has none.
    /// </summary>
    public static RenvirexExportMappingFile Load(string a_deviceType) {
      var filePath = string.IsNullOrWhiteSpace(a_deviceType) ? null : GetFilePath(a_deviceType);
      if (filePath == null || !File.Exists(filePath)) {
        return null;
      }

      var dataSet = new CTurboDataSet();
      dataSet.readXml(filePath);
      return new RenvirexExportMappingFile(filePath, dataSet);
    }
  }
}
