/*
 * Data manager modes; Disrupted is zero, so it is the default.
 */
namespace IXRIRIO.View4.LorraVia.ViewModels {
  public enum DataManagerMode {
    Disrupted = 0,
    Oracle    = 1,
    Mock      = 2,
  }
}
