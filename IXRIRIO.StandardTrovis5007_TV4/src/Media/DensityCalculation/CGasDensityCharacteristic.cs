/*
 * Supplies the gas-density curve to CCharacteristicBase as one shared, lazily created instance. It
 * uses the base class's default critical table together with its own atmospheric table.
 */
using System;
using System.Drawing;

namespace IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation
{
    internal class CGasDensityCharacteristic : CCharacteristicBase
    {
        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe creation, so concurrent first reads of Instance
        /// get the same object. That object holds only read-only tables.
        /// </summary>
        private static readonly Lazy<CGasDensityCharacteristic> m_instance = new Lazy<CGasDensityCharacteristic>(() => new CGasDensityCharacteristic());

        public static CGasDensityCharacteristic Instance
        {
            get
            {
                return m_instance.Value;
            }
        }

        /// <summary>
        /// The curve rises steadily from (0,0) to (1000,1000), so a higher normalized pressure
        /// always yields a higher normalized density.
        /// </summary>
        readonly Point[] m_normalizedGasDensity = new Point[]
        {
            new Point(0, 0),
            new Point(50, 22),
            new Point(140, 60),
            new Point(189, 81),
            new Point(319, 140),
            new Point(460, 210),
            new Point(534, 250),
            new Point(658, 330),
            new Point(800, 445),
            new Point(865, 520),
            new Point(896, 564),
            new Point(922, 610),
            new Point(949, 660),
            new Point(982, 778),
            new Point(992, 822),
            new Point(1000, 1000)
        };

        protected override Point[] NormalizedCharacteristic
        {
            get
            {
                return this.m_normalizedGasDensity;
            }
        }

        private readonly int[] m_atmosphericGasDensity = new int[] { 5800, 4500, 4600, 700, 1800, 2100, 1800 };

        protected override int[] AtomsphericCharacteristic
        {
            get
            {
                return this.m_atmosphericGasDensity;
            }
        }

        protected override int DenormalizeValue(int a_normalizedDensity, EDensityMedium a_densityMedium)
        {
            // Maps normalized 0 to the atmospheric entry and 1000 to the critical entry, with
            // MulDiv rounding the scaled span.
            return MulDiv(a_normalizedDensity, this.CriticalCharacteristic[(int)a_densityMedium] - this.AtomsphericCharacteristic[(int)a_densityMedium], DECIMAL_FACTOR) + this.AtomsphericCharacteristic[(int)a_densityMedium];
        }
    }
}
