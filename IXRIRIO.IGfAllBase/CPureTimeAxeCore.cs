using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// An axis of time in seconds. From one second up the scales step in clock units (seconds,
    /// minutes, hours, days) and are written as times ("1:30", "2:00:00", "1d 06:00:00"); below a
    /// second they step decimally and are written with the seconds' decimals.
    /// </summary>
    public class CPureTimeAxeCore : CPureAxeCore
    {
        private static readonly double[] TIME_STEPS =
        {
            1, 2, 5, 10, 15, 30,
            60, 2 * 60, 5 * 60, 10 * 60, 15 * 60, 30 * 60,
            3600, 2 * 3600, 3 * 3600, 6 * 3600, 12 * 3600,
            86400, 2 * 86400, 7 * 86400
        };

        public override double calculateScale(int a_nMaxScales, double a_fRange, out int a_nFractionNr, out int a_nScalesCount)
        {
            double fScale = base.calculateScale(a_nMaxScales, a_fRange, out a_nFractionNr, out a_nScalesCount);
            if (fScale < 1.0)
                return fScale;

            // The smallest clock step that needs no more steps than the decimal one allows; beyond
            // a week whole weeks are taken.
            double fRough = a_fRange / Math.Max(1, a_nMaxScales);
            double fTimeScale = Math.Ceiling(fRough / TIME_STEPS[TIME_STEPS.Length - 1] - 1e-9) * TIME_STEPS[TIME_STEPS.Length - 1];
            for (int i = 0; i < TIME_STEPS.Length; i++)
            {
                if (TIME_STEPS[i] >= fRough * (1.0 - 1e-9))
                {
                    fTimeScale = TIME_STEPS[i];
                    break;
                }
            }
            a_nScalesCount = (int)Math.Floor(a_fRange / fTimeScale + 1e-9);
            return fTimeScale;
        }

        public override string getScaleNumberString(double a_fValue)
        {
            return getTimeString(a_fValue, currentIntervall);
        }

        public override string getMaxLengthNumberString(double a_fValue, int a_nMaxValues)
        {
            int nFractionNr, nScalesCount;
            return getTimeString(a_fValue, calculateScale(a_nMaxValues, currentRange, out nFractionNr, out nScalesCount));
        }

        public override string getMarkNumberString(double a_fValue, double a_fScreenSize)
        {
            return getTimeString(a_fValue, Math.Abs(currentRange) / a_fScreenSize);
        }

        /// <summary>
        /// a_fSeconds as [-][d"d "][h:]mm:ss[.f], with as many second decimals as a_fResolution
        /// needs; minutes only from one minute on, days only from one day on.
        /// </summary>
        public string getTimeString(double a_fSeconds, double a_fResolution)
        {
            if (double.IsNaN(a_fSeconds) || double.IsInfinity(a_fSeconds))
                return a_fSeconds.ToString(CultureInfo.CurrentCulture);

            int nDecimals = a_fResolution > 0 && a_fResolution < 1.0 ? getCommaCountForValue(Math.Pow(10.0, Math.Floor(Math.Log10(a_fResolution)))) : 0;
            double fRounded = Math.Round(Math.Abs(a_fSeconds), nDecimals);
            string strSign = a_fSeconds < 0 && fRounded > 0 ? "-" : "";
            long nWhole = (long)Math.Floor(fRounded);
            double fSeconds = nWhole % 60 + (fRounded - nWhole);
            long nMinutes = nWhole / 60 % 60;
            long nHours = nWhole / 3600 % 24;
            long nDays = nWhole / 86400;

            string strSeconds = fSeconds.ToString(nDecimals > 0 ? "00." + new string('0', nDecimals) : "00", CultureInfo.CurrentCulture);
            if (nDays > 0)
                return strSign + nDays + "d " + nHours.ToString("00") + ":" + nMinutes.ToString("00") + ":" + strSeconds;
            if (nHours > 0)
                return strSign + nHours + ":" + nMinutes.ToString("00") + ":" + strSeconds;
            return strSign + nMinutes + ":" + strSeconds;
        }
    }
}
