/*
 * Supplies the gas-temperature curve as one lazily created shared instance, and overrides both the
 * critical and the atmospheric tables used by DenormalizeValue. Pressure is still normalized
 * against the base class's critical-pressure table, because NormalizeValue is not overridden.
 * CPipeDensity uses this class both to normalize pressure and to look up a temperature at factor
 * 1000, which leaves the denormalized value unscaled.
 */
using System;
using System.Drawing;

namespace IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation
{
    class CGasTemperatureCharacteristic : CCharacteristicBase
    {
        private static readonly Lazy<CGasTemperatureCharacteristic> m_instance = new Lazy<CGasTemperatureCharacteristic>(() => new CGasTemperatureCharacteristic());

        public static CGasTemperatureCharacteristic Instance
        {
            get
            {
                return m_instance.Value;
            }
        }

        /// <summary>
        /// The curve rises from (0,0) to (1000,1000) and is steep near zero: X 10 already gives 65.
        /// </summary>
        private readonly Point[] m_normalizedTemperature = new Point[]
        {
            new Point(0, 0),
            new Point(10, 65),
            new Point(20, 107),
            new Point(30, 145),
            new Point(40, 180),
            new Point(60, 236),
            new Point(80, 284),
            new Point(100, 325),
            new Point(150, 407),
            new Point(200, 475),
            new Point(300, 587),
            new Point(400, 673),
            new Point(600, 807),
            new Point(750, 890),
            new Point(850, 937),
            new Point(1000, 1000)
        };

        private readonly int[] m_atmosphericTemperature = new int[] { 87300, 90200, 76800, 191700, 111600, 169400, 111600 };

        private readonly int[] m_criticalTemperature = new int[] { 150900, 154600, 125700, 304200, 190600, 282300, 190600 };

        protected override int[] CriticalCharacteristic
        {
            get
            {
                return this.m_criticalTemperature;
            }
        }

        protected override Point[] NormalizedCharacteristic
        {
            get
            {
                return this.m_normalizedTemperature;
            }
        }

        protected override int[] AtomsphericCharacteristic
        {
            get
            {
                return this.m_atmosphericTemperature;
            }
        }

        protected override int DenormalizeValue(int a_normalizedDensity, EDensityMedium a_densityMedium)
        {
            // Normalized 0 returns the medium's atmospheric entry and 1000 returns its critical
            // entry.
            return MulDiv(a_normalizedDensity, this.CriticalCharacteristic[(int)a_densityMedium] - this.AtomsphericCharacteristic[(int)a_densityMedium], DECIMAL_FACTOR) + this.AtomsphericCharacteristic[(int)a_densityMedium];
        }
    }
}
