using System;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// An axis of seconds whose scales are written as times, e.g. 3725 as "01:02:05".
    /// </summary>
    public class CPureTimeAxeCore : CPureAxeCore
    {
        public override string getScaleNumberString(double a_fValue)
        {
            return TimeSpan.FromSeconds(Math.Round(a_fValue)).ToString();
        }
    }
}
