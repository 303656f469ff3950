namespace IXRIRIO.TrovisCommonSIF {
  using IXRIRIO.BaseLayoutEngine;
  using IXRIRIO.TV4Interfaces;

  /// <summary>
  /// The layout of a SIF view that shows several graphs and values (e.g. a report): laid out from
  /// its data model by the base layout manager, with the application's remote control at hand for
  /// the SIF that shows it.
  /// </summary>
  public class CMultiGraphManagerControl : CBaseLayoutManagerControl { // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
    public IApplicationControlManagerBase appRemoteControl { get; set; }
  } // %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
} // namespace
