/*
 * Animates a double along a trapezoidal speed profile. Speed rises linearly over accelerationRatio
 * of the progress, holds constant, then falls over decelerationRatio. The start is from or else
 * the base value. The end is to, else start plus by, else the base value.
 */
using System;
using System.Linq;

namespace IXRIRIO.GARNOTEC
{
    public class CDoubleAnimation : CAnimationTimeline<double>
    {
        private double m_fAcc = 0.0;
        private double m_fDec = 0.0;

        public override double getValue(double? a_fProgress, double a_fBaseValue)
        {
            // Ratios summing above 1 leave no constant phase; the setters accept them, and the
            // error appears here, on evaluation.
            if (constTime < 0.0)
                throw new InvalidOperationException();

            // Null progress means a stopped clock, so the start value is returned.
            if (a_fProgress == null)
                return getEffectiveFrom(a_fBaseValue);

            double t1 = getEffectiveFrom(a_fBaseValue);
            double s = getEffectiveTo(a_fBaseValue) - t1;
            double vMax = getVmax(s);
            double v = getV(a_fProgress.Value, vMax);
            double x = 0.0;

            if (a_fProgress.Value < m_fAcc)
            {
                x = 0.5 * a_fProgress.Value * v;
            }
            else if (a_fProgress.Value < (1.0 - m_fDec))
            {
                x = 0.5 * m_fAcc * vMax + (a_fProgress.Value - m_fAcc) * v;
            }
            else
            {
                // Time elapsed within the deceleration phase.
                double t2 = a_fProgress.Value - constTime - m_fAcc;
                double xCurr = t2 * v + 0.5 * (t2 * (vMax - v));
                x = 0.5 * m_fAcc * vMax + constTime * vMax + xCurr;
            }

            return t1 + x;
        }

        private double getVmax(double a_fSGes)
        {
            // Chooses peak speed so the area under the profile equals the distance. With both
            // ratios at 0.2 and a distance of 100, vMax = 100 / (0.1 + 0.6 + 0.1) = 125, and
            // progress 0.5 gives x = 12.5 + 0.3 × 125 = 50.
            return a_fSGes / (0.5 * m_fAcc + constTime + 0.5 * m_fDec);
        }

        private double getV(double a_fProgress, double a_fVMax)
        {
            // With a zero ratio this branch is never reached, because progress is not below zero,
            // so there is no division by zero.
            if (a_fProgress < m_fAcc)
                return a_fVMax * (a_fProgress / m_fAcc);
            if (a_fProgress > 1.0 - m_fDec)
                return a_fVMax - a_fVMax * ((a_fProgress - m_fAcc - constTime) / m_fDec);
            return a_fVMax;
        }

        private double getEffectiveFrom(double a_fBaseValue)
        {
            if (from != null)
                return from.Value;
            return a_fBaseValue;
        }

        /// <summary>
        /// to wins over by; with neither set, start and end are both the base value and nothing
        /// moves.
        /// </summary>
        private double getEffectiveTo(double a_fBaseValue)
        {
            if (to != null)
                return to.Value;
            if (by != null)
                return getEffectiveFrom(a_fBaseValue) + by.Value;
            return a_fBaseValue;
        }

        public double? from { get; set; }
        public double? to { get; set; }
        public double? by { get; set; }

        public double accelerationRatio
        {
            get
            {
                return m_fAcc;
            }
            set
            {
                if (value < 0.0 || value > 1.0)
                    throw new ArgumentException();
                m_fAcc = value;
            }
        }

        public double decelerationRatio
        {
            get
            {
                return m_fDec;
            }
            set
            {
                if (value < 0.0 || value > 1.0)
                    throw new ArgumentException();
                m_fDec = value;
            }
        }

        /// <summary>
        /// The share of progress spent at peak speed.
        /// </summary>
        private double constTime
        {
            get
            {
                return 1.0 - m_fAcc - m_fDec;
            }
        }

    }
}
