namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// How the trend viewer gets its values: with the main application's online mode, over its own
  /// connection, or (NONE) not at all.
  /// </summary>
  public enum TTrendViewOnlineModeType
  {
    NONE,
    ONLINE_WITH_MAINAPP,
    INDIVIDUAL_ONLINE_MODE,
  }

  /// <summary>
  /// The time between two reads in individual online mode; the value is the number of seconds.
  /// MAX reads as fast as the device answers, INVALID is no sampling time (online with the main
  /// application).
  /// </summary>
  public enum TTrendViewerSamplingTimes
  {
    INVALID = -1,
    MAX = 0,
    EVERY_5_SEC = 5,
    EVERY_10_SEC = 10,
    EVERY_30_SEC = 30,
    EVERY_1_MIN = 60,
    EVERY_5_MIN = 300,
  }
}
