using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using System.Globalization;

namespace IXRIRIO.Trovis6495_TV4
{
  /// <summary>
  /// This class provides conversion functions available from the configuration.
  /// </summary>
  public class CConvert
  {
    /// <summary>
    /// Scales a raw analog output value into the displayed process value. Voltage ranges map raw r
    /// to 125*r - 25, so 0.2 gives 0 and 1.0 gives 100. All other ranges map raw r to r*100, so 0.2
    /// gives 20.
    /// </summary>
    public static string ConvertOperatingAOToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
      string valueOperating = a_data[0].Value;
      string strFormatStringProcessed = a_data[1].Value;
      int iOutputRange = a_data[2].intValue;
      double dSignalConfiguredAdvanced = a_data[0].doubleValue;

      double dSignalProcessed = 0;
      if (iOutputRange == (int)CMain.TRangeSOAM.VOLTAGE_0_10_V || iOutputRange == (int)CMain.TRangeSOAM.VOLTAGE_MINUS_10_0_1_V)
      {
        //Voltage signals (-10 - 10V)
        dSignalProcessed = (125 * dSignalConfiguredAdvanced) - 25;
      }
      else
      {
        // Current signals (0/4 - 20mA) and potentiometer (100/200/500/1000 Ohm)
        dSignalProcessed = dSignalConfiguredAdvanced * 100;
      }

      // The format string comes from a_data[1]. Invariant culture keeps the decimal point
      // independent of the user's locale.
      string result = dSignalProcessed.ToString(strFormatStringProcessed, CultureInfo.InvariantCulture);
      return result;
    }

    /// <summary>
    /// Inverse of ConvertOperatingAOToProcessed. Voltage ranges give (p + 25) / 125, so 100 gives
    /// 1.0 and 0 gives 0.2. Other ranges give p / 100.
    /// </summary>
    public static string ConvertOperatingAOToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
      string valueOperating = a_data[0].Value;
      string strFormatStringProcessed = a_data[1].Value;
      int iOutputRange = a_data[2].intValue;
      double dSignalConfiguredAdvanced = a_data[0].doubleValue;

      double dSignalRaw = 0;
      if (iOutputRange == (int)CMain.TRangeSOAM.VOLTAGE_0_10_V || iOutputRange == (int)CMain.TRangeSOAM.VOLTAGE_MINUS_10_0_1_V)
      {
        //Voltage signals (-10 - 10V)
        dSignalRaw = (dSignalConfiguredAdvanced + 25) / 125;
      }
      else
      {
        // Current signals (0/4 - 20mA) and potentiometer (100/200/500/1000 Ohm)
        dSignalRaw = dSignalConfiguredAdvanced / 100;
      }

      // Round-trip format, so the raw value parses back to the same double.
      string result = dSignalRaw.ToString("r", NumberFormatInfo.InvariantInfo);
      return result;
    }
  }
}
