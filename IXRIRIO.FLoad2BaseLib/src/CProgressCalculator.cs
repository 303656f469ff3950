namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Turns finished steps of a known step count into a percentage. With a_bKeepBelowHundred the
  /// result stays at 99 at most, so only the end of a function reports 100; more steps than
  /// counted (or a count of 0) give the maximum.
  /// </summary>
  public class CProgressCalculator
  {
    private int m_nTotalStepsCount;
    private int m_nFinishedStepsCount;
    private bool m_bKeepBelowHundred;

    public CProgressCalculator (int a_nTotalStepsCount, bool a_bKeepBelowHundred)
    {
      m_nTotalStepsCount = a_nTotalStepsCount;
      m_bKeepBelowHundred = a_bKeepBelowHundred;
    }

    public byte calculateProgressOfIncreasedStep ()
    {
      m_nFinishedStepsCount++;

      int nMaxProgress = m_bKeepBelowHundred ? 99 : 100;
      int nProgress = m_nTotalStepsCount > 0 ? 100 * m_nFinishedStepsCount / m_nTotalStepsCount : nMaxProgress;

      return (byte)(nProgress > nMaxProgress ? nMaxProgress : nProgress);
    }
  }
}
