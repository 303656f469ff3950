/*
 * Shared constants for the medium and container code: gravity, counts, a bisection tolerance and
 * scaling factors between stored parameter values and SI units.
 */
namespace IXRIRIO.StandardTrovis5007_TV4
{
  public class CTrovis5007Constants
  {
    public const int FIRST_ITEM_POSITION = 0;


    public const double GRAVITY = 9.80665; // acceleration due to gravity [m/s²]
#pragma warning disable S1066 // Mergeable "if" statements should be combined
    public const int MIN_RELATIVE_HEIGHT = 0; // minimum of the allowed value range in percent for the property/element relative height
#pragma warning restore S1066 // Mergeable "if" statements should be combined

    // Medium
#pragma warning disable S1104 // Fields should not have public accessibility
    public static readonly string[] UNITS = { "%", "kg", "Nm³", "L", "ft³", "lbs" };
#pragma warning restore S1104 // Fields should not have public accessibility
    public const int MEDIA_COUNT_OLD = 8;
    public const int MEDIA_COUNT = 10;
    public const int TANKS_COUNT = MEDIA_COUNT;

    /// <summary>
    /// Ends the bisection in approximateValue once the target and computed values differ by no more
    /// than this.
    /// </summary>
    public const double PRECISION = 1e-7;

    public const double SCALING_FACTOR_THOUSAND = 1000.0;
    public const double SCALING_FACTOR_THOUSANDTH = 0.001;
    public const double SCALING_FACTOR_HUNDRED_THOUSAND = 100000.0;
    /// <summary>
    /// Stored values are multiplied by a factor to get SI units and divided to store them back, so
    /// a stored level of 150000 gives 1.5 m.
    /// </summary>
    public const double SCALING_FACTOR_HUNDREDTH_THOUSANDTH = 1e-5;

    public const double SCALING_FACTOR_TEN_THOUSAND = 10000.0;
    public const double SCALING_FACTOR_DENSITY = 0.0001;

    public const double SCALING_FACTOR_HUNDRED = 100.0;
    public const double SCALING_FACTOR_HUNDREDTH = 0.01;
  }
}
