using System;
using System.Collections.Generic;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// An axis of named items: item i stands at i * stepWidth, and the scale strings are the item
    /// names. The axis spans all items, one step each.
    /// </summary>
    public class CPureFixedAxeCore : CPureAxeCore
    {
        public CPureFixedAxeCore(string[] a_strItems, double a_fStepWidth)
        {
            items = a_strItems;
            stepWidth = a_fStepWidth;
            absoluteMin = 0.0;
            absoluteRange = a_strItems.Length * a_fStepWidth;
            currentMin = absoluteMin;
            currentRange = absoluteRange;
            minimumRange = a_fStepWidth;
        }

        public string[] items { get; private set; }

        public double stepWidth { get; private set; }

        /// <summary>
        /// The name of the item at a_fValue, or an empty string between or beyond the items.
        /// </summary>
        public override string getScaleNumberString(double a_fValue)
        {
            double fIndex = a_fValue / stepWidth;
            int nIndex = (int)Math.Round(fIndex);
            if (Math.Abs(fIndex - nIndex) > 1e-6 || nIndex < 0 || nIndex >= items.Length)
                return string.Empty;
            return items[nIndex];
        }

        /// <summary>
        /// Items are never divided: the interval is a whole number of steps.
        /// </summary>
        public override double calculateScale(int a_nMaxScales, double a_fRange, out int a_nFractionNr, out int a_nScalesCount)
        {
            double fScale = base.calculateScale(a_nMaxScales, a_fRange, out a_nFractionNr, out a_nScalesCount);
            double fSteps = Math.Max(1.0, Math.Ceiling(fScale / stepWidth - 1e-9));
            a_nScalesCount = (int)Math.Floor(a_fRange / (fSteps * stepWidth) + 1e-9);
            return fSteps * stepWidth;
        }

        public override IAxeCore clone()
        {
            return (CPureFixedAxeCore)base.clone();
        }
    }
}
