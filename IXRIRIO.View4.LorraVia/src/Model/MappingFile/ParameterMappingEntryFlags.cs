/*
 * Combinable mapping-entry flags; None is bit 1, not zero, so it is a real flag.
 */
using System;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile {

  [Flags]
  public enum ParameterMappingEntryFlags {
    None        = 0X0001,
    Apply       = 0X0002,
    Compare     = 0X0004,
    Recommended = 0X0008,
    Required    = 0X0010,
  }
}
