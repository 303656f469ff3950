/*
 * Shows the rounded minimum and maximum differential pressure of one medium and checks them
 * against a measuring cell's limits. ValidateMeasuringRange writes validity flags back onto the
 * CMedium it holds, refreshes both shown values, then sets IsValid. Each property setter raises a
 * change notification through setProperty.
 */
using IXRIRIO.Common;
using IXRIRIO.StandardTrovis5007_TV4.Media;

namespace IXRIRIO.Trovis5007_TV4.ViewModels
{
  internal class CDifferentialPressureDataViewModel : CNotifyPropertyChangedObject
  {
    public CDifferentialPressureDataViewModel(CMedium a_medium)
    {
      m_medium = a_medium;
    }

    public void ValidateMeasuringRange(CFillingLevelEvaluationDialogViewModel.MeasuringCellInfo a_measuringCellInfo)
    {
      // The minimum is not tested here; its flag is set true, so IsValid depends only on the
      // maximum.
      m_medium.IsMinDP100Valid = true;
      // Both bounds are inclusive: with limits 0 to 250, a maximum of 250 passes and 250.1 fails.
      m_medium.IsMaxDP100Valid =
        a_measuringCellInfo.LowerLimit <= m_medium.maxDifferentialPressure && a_measuringCellInfo.UpperLimit >= m_medium.maxDifferentialPressure;

      // Rounds to a whole number with Math.Round's default to-even rule, so 12.5 becomes 12,
      // replacing the two-decimal value set at construction.
      MinDifferentialPressure = System.Math.Round(m_medium.minDifferentialPressure);
      MaxDifferentialPressure = System.Math.Round(m_medium.maxDifferentialPressure);

      IsValid = m_medium.IsMinDP100Valid && m_medium.IsMaxDP100Valid;
    }

    public double MaxDifferentialPressure
    {
      get
      {
        return m_maxValue;
      }

      set
      {
        setProperty(ref m_maxValue, value, nameof(MaxDifferentialPressure));
      }
    }

    private double m_maxValue;
    private CMedium m_medium;

    public double MinDifferentialPressure
    {
      get
      {
        return m_minValue;
      }

      set
      {
        setProperty(ref m_minValue, value, nameof(MinDifferentialPressure));
      }
    }

    private double m_minValue;

    public bool IsValid
    {
      get
      {
        return m_isValid;
      }

      set
      {
        setProperty(ref m_isValid, value, nameof(IsValid));
      }
    }
    /// <summary>
    /// Starts true, so an item counts as valid until its first validation.
    /// </summary>
    private bool m_isValid = true;
  }
}
