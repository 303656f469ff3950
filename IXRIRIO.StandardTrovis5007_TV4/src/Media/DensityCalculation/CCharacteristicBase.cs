/*
 * Turns a pressure into a medium-specific value through a piecewise-linear curve held in
 * fixed-point integers. CalculatePressuredDependendValue normalizes the pressure to 0..1000, GetY
 * interpolates the subclass's normalized curve, the subclass's DenormalizeValue maps the result
 * back to its own range, and MulDiv then scales it by a_factor/1000. Per-medium tables are indexed
 * by the enum's integer value, so each table position must match that value.
 */
using System.Drawing;

namespace IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation
{
    internal abstract class CCharacteristicBase
    {
        private const int ATMOSPHERE_PRESSURE = 1013;
        internal const int DECIMAL_FACTOR = 1000;
        private readonly int[] m_criticalPressure = new int[]{ 49100, 50400, 34000, 73800, 46000, 50400, 46000 };

        protected virtual int[] CriticalCharacteristic { get; } = new int[]
            {
                535700, 436100, 314100, 466000, 162800, 214600, 162800
            };

        protected abstract int[] AtomsphericCharacteristic { get; }

        protected abstract Point[] NormalizedCharacteristic { get; }
        
        public virtual int NormalizedCharacteristicLength
        {
            get
            {
                return this.NormalizedCharacteristic.Length;
            }
        }

        public int CalculatePressuredDependendValue(int a_pressure, int a_factor, EDensityMedium a_densityMedium)
        {
            // Unknown falls back to AR so that it never reaches a table index.
            if (a_densityMedium == EDensityMedium.Unknown)
            {
                a_densityMedium = EDensityMedium.AR;
            }

            int fnormalizedPressure = this.NormalizeValue(a_pressure, a_densityMedium);
            int fnormalizedDensity = this.GetY(fnormalizedPressure);
            return MulDiv(this.DenormalizeValue(fnormalizedDensity, a_densityMedium), a_factor, DECIMAL_FACTOR);
        }

        internal virtual int NormalizeValue(int a_value, EDensityMedium a_densityMedium)
        {
            if (a_densityMedium == EDensityMedium.Unknown)
            {
                a_densityMedium = EDensityMedium.AR;
            }

            // Gives rounded thousandths of (critical pressure - ATMOSPHERE_PRESSURE), clamped to
            // 0..1000. For medium index 0 the span is 48087, so an input of 24044 gives 500.
            int fnormalizedValue = MulDiv((a_value), DECIMAL_FACTOR, this.m_criticalPressure[(int)a_densityMedium] - ATMOSPHERE_PRESSURE);
            if (fnormalizedValue < 0)
            {
                fnormalizedValue = 0;
            }

            if (fnormalizedValue > DECIMAL_FACTOR)
            {
                fnormalizedValue = DECIMAL_FACTOR;
            }

            return fnormalizedValue;
        }

        protected virtual int GetCharacteristicPointX(int a_index)
        {
            return this.NormalizedCharacteristic[a_index].X;
        }

        protected virtual int GetCharacteristicPointY(int a_index)
        {
            return this.NormalizedCharacteristic[a_index].Y;
        }

        protected int GetY(int a_pressure)
        {
            int fy = a_pressure;
            // Takes the highest segment whose start X is at or below the input, or segment 0 for
            // any lower input. A table with fewer than two points skips the loop and returns the
            // input unchanged.
            for (int point = this.NormalizedCharacteristicLength - 2; point >= 0; point--)
            {
                int fpointX = this.GetCharacteristicPointX(point);
                if (a_pressure >= fpointX || point == 0)
                {
                    int fdenominator = this.GetCharacteristicPointX(point + 1) - fpointX;
                    // A zero-width segment returns the input instead of dividing by zero.
                    if (fdenominator == 0)
                    {
                        break;
                    }
                    int fpointY = this.GetCharacteristicPointY(point);
                    // The interpolation truncates. In the gas density table, 500 lies on
                    // (460,210)-(534,250), which gives 40*40/74 = 21 plus 210, so 231.
                    fy = ((this.GetCharacteristicPointY(point + 1) - fpointY) * (a_pressure - fpointX) / fdenominator) + fpointY;
                    break;
                }
            }
            return fy;
        }

        protected abstract int DenormalizeValue(int a_normalizedValue, EDensityMedium a_densityMedium);

        public static int MulDiv(int a_a, int a_b, int a_c)
        {
            // Computes a*b/c in tenths with 64-bit math, then rounds half away from zero.
            // MulDiv(7,1,2) gives 35 tenths, so 4, and MulDiv(-7,1,2) gives -4.
            long value = ((a_a * 10L) * (a_b)) / (a_c);
       
            if (value < 0)
            {
                return (int)((value - 5) / 10);
            }

            return (int)((value + 5) / 10);
        }
    }
}
