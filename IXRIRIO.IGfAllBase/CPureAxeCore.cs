using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// The axis logic without GUI. Setters store the value as given (no clamping), so the order in
    /// which an initializer sets them does not matter; every change raises axePropertyChanged for
    /// the property and for the values derived from it (currentMax, absoluteMax, scrollMax).
    /// Scales are "nice" intervals: a fraction from getFractions times a power of ten.
    /// </summary>
    public class CPureAxeCore : IAxeCore
    {
        private double m_fAbsoluteMin = 0.0;
        private double m_fAbsoluteRange = 100.0;
        private double m_fCurrentMin = 0.0;
        private double m_fCurrentRange = 100.0;
        private double m_fDefaultMin = double.NaN;
        private double m_fDefaultRange = double.NaN;
        private double m_fMinimumRange = 1.0;
        private bool m_bIsAnimated;
        private bool m_bInverseScreenDirection;
        private bool m_bAbsoluteScaleValues;
        private string m_strAxeName = string.Empty;
        private string m_strAxeUnit = string.Empty;
        private IList<double> m_calculatedScales = new List<double>();
        /// <summary>
        /// The interval of the scales last calculated for the current window; 0 before the first.
        /// </summary>
        private double m_fCurrentIntervall;

        public event PropertyChangedEventHandler axePropertyChanged;

        protected void onAxePropertyChanged(params string[] a_strNames)
        {
            foreach (string strName in a_strNames)
                axePropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strName));
        }

        #region ranges
        public double absoluteMin
        {
            get { return m_fAbsoluteMin; }
            set { if (m_fAbsoluteMin != value) { m_fAbsoluteMin = value; onAxePropertyChanged("absoluteMin", "absoluteMax", "scrollMax"); } }
        }

        public double absoluteRange
        {
            get { return m_fAbsoluteRange; }
            set { if (m_fAbsoluteRange != value) { m_fAbsoluteRange = value; onAxePropertyChanged("absoluteRange", "absoluteMax", "scrollMax"); } }
        }

        public double absoluteMax
        {
            get { return m_fAbsoluteMin + m_fAbsoluteRange; }
        }

        public double currentMin
        {
            get { return m_fCurrentMin; }
            set { if (m_fCurrentMin != value) { m_fCurrentMin = value; onAxePropertyChanged("currentMin", "currentMax"); } }
        }

        public double currentRange
        {
            get { return m_fCurrentRange; }
            set { if (m_fCurrentRange != value) { m_fCurrentRange = value; onAxePropertyChanged("currentRange", "currentMax", "scrollMax"); } }
        }

        public double currentMax
        {
            get { return m_fCurrentMin + m_fCurrentRange; }
        }

        /// <summary>
        /// The largest currentMin that keeps the window inside the absolute range.
        /// </summary>
        public double scrollMax
        {
            get { return absoluteMax - m_fCurrentRange; }
        }

        /// <summary>
        /// NaN means: the absolute min.
        /// </summary>
        public double defaultMin
        {
            get { return m_fDefaultMin; }
            set { if (!m_fDefaultMin.Equals(value)) { m_fDefaultMin = value; onAxePropertyChanged("defaultMin"); } }
        }

        /// <summary>
        /// NaN means: the absolute range.
        /// </summary>
        public double defaultRange
        {
            get { return m_fDefaultRange; }
            set { if (!m_fDefaultRange.Equals(value)) { m_fDefaultRange = value; onAxePropertyChanged("defaultRange"); } }
        }

        /// <summary>
        /// The smallest window a zoom may reach.
        /// </summary>
        public double minimumRange
        {
            get { return m_fMinimumRange; }
            set { if (m_fMinimumRange != value) { m_fMinimumRange = value; onAxePropertyChanged("minimumRange"); } }
        }

        public void setToDefault()
        {
            currentMin = double.IsNaN(m_fDefaultMin) ? m_fAbsoluteMin : m_fDefaultMin;
            currentRange = double.IsNaN(m_fDefaultRange) ? m_fAbsoluteRange : m_fDefaultRange;
        }
        #endregion ranges

        #region plain settings
        public bool isAnimated
        {
            get { return m_bIsAnimated; }
            set { if (m_bIsAnimated != value) { m_bIsAnimated = value; onAxePropertyChanged("isAnimated"); } }
        }

        /// <summary>
        /// True puts the min at the far end of the screen extent (a y axis grows upwards).
        /// </summary>
        public bool inverseScreenDirection
        {
            get { return m_bInverseScreenDirection; }
            set { if (m_bInverseScreenDirection != value) { m_bInverseScreenDirection = value; onAxePropertyChanged("inverseScreenDirection"); } }
        }

        /// <summary>
        /// True lays the scales at absoluteMin plus whole intervals instead of at whole multiples of
        /// the interval.
        /// </summary>
        public bool absoluteScaleValues
        {
            get { return m_bAbsoluteScaleValues; }
            set { if (m_bAbsoluteScaleValues != value) { m_bAbsoluteScaleValues = value; onAxePropertyChanged("absoluteScaleValues"); } }
        }

        public string axeName
        {
            get { return m_strAxeName; }
            set { if (m_strAxeName != value) { m_strAxeName = value; onAxePropertyChanged("axeName"); } }
        }

        public string axeUnit
        {
            get { return m_strAxeUnit; }
            set { if (m_strAxeUnit != value) { m_strAxeUnit = value; onAxePropertyChanged("axeUnit"); } }
        }

        public int maxScalesCount { get; set; } = 10;
        #endregion plain settings

        #region screen conversion
        public virtual double convertValueToScreenValue(double a_fValue, double a_fScreenExtend)
        {
            double fScreen = (a_fValue - m_fCurrentMin) / m_fCurrentRange * a_fScreenExtend;
            return m_bInverseScreenDirection ? a_fScreenExtend - fScreen : fScreen;
        }

        public virtual double convertScreenValueToValue(double a_fScreenValue, double a_fScreenExtend)
        {
            if (m_bInverseScreenDirection)
                a_fScreenValue = a_fScreenExtend - a_fScreenValue;
            return m_fCurrentMin + a_fScreenValue / a_fScreenExtend * m_fCurrentRange;
        }
        #endregion screen conversion

        #region scales
        public IList<double> calculatedScales
        {
            get { return m_calculatedScales; }
        }

        public int currentScalesCount
        {
            get { return m_calculatedScales.Count; }
        }

        /// <summary>
        /// Values closer to a scale than this count as lying on it (a thousandth of the interval).
        /// </summary>
        public double currentPrecition
        {
            get { return (m_fCurrentIntervall > 0 ? m_fCurrentIntervall : Math.Abs(m_fCurrentRange)) / 1000.0; }
        }

        /// <summary>
        /// The interval of the current scales.
        /// </summary>
        protected double currentIntervall
        {
            get { return m_fCurrentIntervall; }
        }

        public bool applyNewScaleListIfDifferent(IList<double> a_newScales)
        {
            if (m_calculatedScales.SequenceEqual(a_newScales))
                return false;
            m_calculatedScales = a_newScales;
            onAxePropertyChanged("calculatedScales");
            return true;
        }

        public virtual IList<double> getFractions()
        {
            return new double[] { 1.0, 2.0, 2.5, 5.0 };
        }

        /// <summary>
        /// A fraction is not recommended where it needs one decimal more than its power of ten
        /// (2.5 is, 25 is not), so scales keep short numbers.
        /// </summary>
        public virtual bool isFractionRecommended(double a_fScale, int a_nFractionNr)
        {
            double fDecade = a_fScale / getFractions()[a_nFractionNr];
            return getCommaCountForValue(a_fScale) <= getCommaCountForValue(fDecade);
        }

        /// <summary>
        /// The smallest recommended interval with which a_fRange needs at most a_nMaxScales steps.
        /// a_nScalesCount is the number of steps of that interval in the range.
        /// </summary>
        public virtual double calculateScale(int a_nMaxScales, double a_fRange, out int a_nFractionNr, out int a_nScalesCount)
        {
            a_nFractionNr = 0;
            if (a_nMaxScales < 1)
                a_nMaxScales = 1;
            if (!(a_fRange > 0.0) || double.IsInfinity(a_fRange))
            {
                a_nScalesCount = 1;
                return 1.0;
            }

            double fRough = a_fRange / a_nMaxScales;
            double fDecade = Math.Pow(10.0, Math.Floor(Math.Log10(fRough)));
            IList<double> fractions = getFractions();
            while (true)
            {
                for (int i = 0; i < fractions.Count; i++)
                {
                    double fScale = fractions[i] * fDecade;
                    if (fScale < fRough * (1.0 - 1e-9) || !isFractionRecommended(fScale, i))
                        continue;
                    a_nFractionNr = i;
                    a_nScalesCount = (int)Math.Floor(a_fRange / fScale + 1e-9);
                    return fScale;
                }
                fDecade *= 10.0;
            }
        }

        /// <summary>
        /// The scale values from a_fMin to a_fMin + a_fRange in steps of a_fIntervall; a_nScaleCount
        /// only sizes the list. Each value is computed from its step number, so no error adds up.
        /// </summary>
        public virtual List<double> getScalesArray(int a_nScaleCount, double a_fMin, double a_fRange, double a_fIntervall)
        {
            List<double> scales = new List<double>(Math.Max(0, a_nScaleCount));
            if (!(a_fIntervall > 0.0) || double.IsInfinity(a_fRange) || double.IsNaN(a_fRange))
                return scales;

            double fOrigin = m_bAbsoluteScaleValues ? m_fAbsoluteMin : 0.0;
            double fEpsilon = a_fIntervall * 1e-9;
            long nFirst = (long)Math.Ceiling((a_fMin - fOrigin - fEpsilon) / a_fIntervall);
            for (long n = nFirst; fOrigin + n * a_fIntervall <= a_fMin + a_fRange + fEpsilon; n++)
                scales.Add(fOrigin + n * a_fIntervall);
            return scales;
        }

        /// <summary>
        /// Lays scales over the current window with at most a_nMaxValues (and maxScalesCount)
        /// steps. Returns whether the scale list changed; the list is only replaced when
        /// a_bApplyNewScales is set.
        /// </summary>
        public bool calculateCurrentScale(int a_nMaxValues, bool a_bApplyNewScales)
        {
            int nFractionNr, nScalesCount;
            double fIntervall = calculateScale(Math.Min(a_nMaxValues, maxScalesCount), m_fCurrentRange, out nFractionNr, out nScalesCount);
            List<double> scales = getScalesArray(nScalesCount + 1, m_fCurrentMin, m_fCurrentRange, fIntervall);
            if (!a_bApplyNewScales)
                return !m_calculatedScales.SequenceEqual(scales);

            m_fCurrentIntervall = fIntervall;
            return applyNewScaleListIfDifferent(scales);
        }
        #endregion scales

        #region number strings
        /// <summary>
        /// The decimals needed to write whole multiples of a_fIntervall exactly (0.25 needs 2).
        /// </summary>
        public virtual int getCommaCountForValue(double a_fIntervall)
        {
            double fValue = Math.Abs(a_fIntervall);
            if (fValue == 0.0 || double.IsNaN(fValue) || double.IsInfinity(fValue))
                return 0;
            for (int n = 0; n < 15; n++)
            {
                double fShifted = fValue * Math.Pow(10.0, n);
                if (Math.Abs(fShifted - Math.Round(fShifted)) < 1e-6 * Math.Max(1.0, fShifted))
                    return n;
            }
            return 15;
        }

        /// <summary>
        /// The decimals that tell apart two values one screen unit apart on a_fScreenSize units.
        /// </summary>
        public virtual int getCommaCountForScreenSize(double a_fScreenSize)
        {
            double fValuePerUnit = Math.Abs(m_fCurrentRange) / a_fScreenSize;
            if (!(fValuePerUnit > 0.0) || double.IsInfinity(fValuePerUnit))
                return 0;
            return getCommaCountForValue(Math.Pow(10.0, Math.Floor(Math.Log10(fValuePerUnit))));
        }

        public virtual string getFormatString(int a_nCommaCount)
        {
            if (a_nCommaCount <= 0)
                return "0";
            return "0." + new string('0', a_nCommaCount);
        }

        public virtual string getFixedFormatNumber(double a_fValue, string a_strFixedFormat)
        {
            return getNumberStringWithFormat(a_fValue, a_strFixedFormat);
        }

        public virtual string getNumberStringWithFormat(double a_fValue, string a_strFormat)
        {
            return a_fValue.ToString(a_strFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A scale value with the decimals of the current interval; a value within currentPrecition
        /// of 0 is written as 0, never as -0.
        /// </summary>
        public virtual string getScaleNumberString(double a_fValue)
        {
            if (Math.Abs(a_fValue) < currentPrecition)
                a_fValue = 0.0;
            return getNumberStringWithFormat(a_fValue, getFormatString(getCommaCountForValue(m_fCurrentIntervall)));
        }

        public virtual string getMarkNumberString(double a_fValue, double a_fScreenSize)
        {
            return getNumberStringWithFormat(a_fValue, getFormatString(getCommaCountForScreenSize(a_fScreenSize)));
        }

        /// <summary>
        /// a_fValue written with the decimals the scales get when at most a_nMaxValues are laid over
        /// the current window.
        /// </summary>
        public virtual string getMaxLengthNumberString(double a_fValue, int a_nMaxValues)
        {
            int nFractionNr, nScalesCount;
            double fIntervall = calculateScale(a_nMaxValues, m_fCurrentRange, out nFractionNr, out nScalesCount);
            return getNumberStringWithFormat(a_fValue, getFormatString(getCommaCountForValue(fIntervall)));
        }

        /// <summary>
        /// The widest scale string of the current window, with every digit written as 0, for
        /// measuring the room the scales need.
        /// </summary>
        public virtual string getLongestFormatString(int a_nMaxValues)
        {
            string strMin = getMaxLengthNumberString(m_fCurrentMin, a_nMaxValues);
            string strMax = getMaxLengthNumberString(currentMax, a_nMaxValues);
            string strLongest = strMin.Length >= strMax.Length ? strMin : strMax;
            return new string(strLongest.Select(c => char.IsDigit(c) ? '0' : c).ToArray());
        }
        #endregion number strings

        /// <summary>
        /// A copy with the same settings and scales; it has no listeners.
        /// </summary>
        public virtual IAxeCore clone()
        {
            CPureAxeCore copy = (CPureAxeCore)MemberwiseClone();
            copy.axePropertyChanged = null;
            copy.m_calculatedScales = new List<double>(m_calculatedScales);
            return copy;
        }
    }
}
