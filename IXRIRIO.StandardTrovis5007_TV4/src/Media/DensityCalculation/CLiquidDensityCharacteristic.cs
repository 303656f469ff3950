/*
 * Supplies the liquid-density curve as one lazily created shared instance, using the base class's
 * default critical table with its own atmospheric table. The normalized curve falls from 1000 to
 * 0, while DenormalizeValue measures upward from the critical value. The two inversions cancel, so
 * normalized pressure 0 yields the atmospheric density and 1000 yields the critical density.
 */
using System;
using System.Drawing;

namespace IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation
{
    internal class CLiquidDensityCharacteristic : CCharacteristicBase
    {
        private static readonly Lazy<CLiquidDensityCharacteristic> m_instance = new Lazy<CLiquidDensityCharacteristic>(() => new CLiquidDensityCharacteristic());

        public static CLiquidDensityCharacteristic Instance
        {
            get
            {
                return m_instance.Value;
            }
        }

        /// <summary>
        /// Y must fall as X rises, because DenormalizeValue applies the reversed mapping to these
        /// points.
        /// </summary>
        private readonly Point[] m_normalizedLiquidDensity = new Point[]
        {
            new Point(0, 1000),
            new Point(10, 975),
            new Point(28, 937),
            new Point(60, 890),
            new Point(91, 853),
            new Point(120, 822),
            new Point(180, 773),
            new Point(272, 706),
            new Point(293, 691),
            new Point(463, 586),
            new Point(682, 454),
            new Point(810, 364),
            new Point(920, 266),
            new Point(975, 160),
            new Point(990, 114),
            new Point(1000, 0)
        };

        protected override Point[] NormalizedCharacteristic
        {
            get
            {
                return this.m_normalizedLiquidDensity;
            }
        }

        private readonly int[] m_atmosphericLiquidDensity = new int[] { 1394000, 1141000, 808500, 1260300, 422600, 567900, 422600 };

        protected override int[] AtomsphericCharacteristic
        {
            get
            {
                return this.m_atmosphericLiquidDensity;
            }
        }

        protected override int DenormalizeValue(int a_normalizedDensity, EDensityMedium a_densityMedium)
        {
            // Maps normalized 0 to the critical entry and 1000 to the atmospheric entry, the
            // reverse of the gas classes.
            return MulDiv(a_normalizedDensity, this.AtomsphericCharacteristic[(int)a_densityMedium] - this.CriticalCharacteristic[(int)a_densityMedium], DECIMAL_FACTOR) + this.CriticalCharacteristic[(int)a_densityMedium];
        }
    }
}
