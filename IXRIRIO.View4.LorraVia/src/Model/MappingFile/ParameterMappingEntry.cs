namespace IXRIRIO.View4.LorraVia.Model.MappingFile {
  /// <summary>
  /// One row of a mapping file: which TV4 parameter an Oracle parameter goes to, what is done with
  /// it, and, for a row that the mapping file fills itself, the value.
  /// </summary>
  public class ParameterMappingEntry {
    public ParameterMappingEntryFlags Flags { get; }
    public string OracleParameterId { get; }
    public string TrovisViewParameterId { get; }
    /// <summary>
    /// Null unless the mapping file sets the value itself.
    /// </summary>
    public string Value { get; }

    public ParameterMappingEntry(string a_oracleParameterId, string a_trovisViewParameterId, ParameterMappingEntryFlags a_flags, string a_value) {
      OracleParameterId = a_oracleParameterId;
      TrovisViewParameterId = a_trovisViewParameterId;
      Flags = a_flags;
      Value = a_value;
    }
  }
}
