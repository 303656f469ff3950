/*
 * Computes a gas density in a pipe from pressure, temperature and a 0..100 X factor, using the
 * rounded integer arithmetic of CCharacteristicBase. CalculateDensity combines a
 * pressure-dependent correction factor, a blended temperature and the medium's specific gas
 * constant, then divides the shifted pressure by their product. The shared instance keeps the last
 * gas temperature in a field that GetGasTemperature reads, so GetGasTemperature must run after
 * CalculateDensity.
 */
using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation
{
    internal class CPipeDensity
    {
        private static readonly Lazy<CPipeDensity> m_instance = new Lazy<CPipeDensity>(() => new CPipeDensity());

        public static CPipeDensity Instance
        {
            get
            {
                return m_instance.Value;
            }
        }

        private const int ABSOLUTE_KELVIN = 273150;
        private readonly int[] m_specific_gas_constant = new int[] { 208110, 259810, 296820, 188910, 518330, 296400, 518330 };

        private readonly (int q, int r, int s, int t)[] m_factor_b = new (int, int, int, int)[]
        {
            (89,-200,157,954),
            (85,-198,162,951),
            (144,-307,217,946),
            (49,-91,63,951),
            (51,-135,133,949),
            (38,-88,80,955),
            (51,-135,133,949),
        };

        private readonly (int q, int r, int s, int t)[] m_factor_m = new (int, int, int, int)[]
        {
            (1039,-2211,1659,-520),
            (1006,-2139,1609,-511),
            (1324,-2741,1915,-495),
            (-187,356,-60,-531),
            (619,-1368,1159,-517),
            (-156,254,72,-539),
            (619,-1368,1159,-517),
        };

        private int m_gasTemperature;

        private const int X_FACTOR_DIGITS = 100;

        public int CalculateDensity(int a_pressure, int a_densityFactor, EDensityMedium a_densityMedium, int a_temperature, int a_xFactor)
        {
            if (a_densityMedium == EDensityMedium.Unknown)
            {
                a_densityMedium = EDensityMedium.AR;
            }

            // ff = m(x) * normalized pressure / 1000 + b(x). At x = 100, medium index 0 gives b =
            // 89-200+157+954 = 1000 and m = -33.
            int ff = this.CalculateFactor(a_xFactor, a_densityMedium, this.m_factor_m) * CGasTemperatureCharacteristic.Instance.NormalizeValue(a_pressure, a_densityMedium) / 1000 + this.CalculateFactor(a_xFactor, a_densityMedium, this.m_factor_b);
            this.m_gasTemperature = CGasTemperatureCharacteristic.Instance.CalculatePressuredDependendValue(a_pressure, 1000, a_densityMedium);
            // An X factor of 0 keeps the looked-up gas temperature and 100 uses a_temperature plus
            // ABSOLUTE_KELVIN, with truncated integer steps in between.
            int fTemperature = ((a_temperature + ABSOLUTE_KELVIN - this.m_gasTemperature) * a_xFactor / X_FACTOR_DIGITS) + this.m_gasTemperature;
            int fSpecificGasConstant = CCharacteristicBase.MulDiv(ff * this.m_specific_gas_constant[(int)a_densityMedium], fTemperature, 1000000);
            // Forced to 1 so that the following MulDiv cannot divide by zero.
            if (fSpecificGasConstant == 0)
            {
                fSpecificGasConstant = 1;
            }

            // Density = (a_pressure + 1013) * 1000 * 100000 / specific constant, then scaled by
            // a_densityFactor / 1000, with rounding at each step.
            return CCharacteristicBase.MulDiv(CCharacteristicBase.MulDiv((a_pressure + 1013) * 1000, 100000, fSpecificGasConstant), a_densityFactor, 1000);
        }

        /// <summary>
        /// Calculate the pipe factor.
        /// </summary>
        /// <param name="a_xFactor"> X parameter where the values lies between 0 - 100%!</param>
        /// <param name="a_densityMedium"> The density medium </param>
        /// <param name="a_factorMatrix"> Factor m or b matrix </param>
        /// <returns></returns>
        private int CalculateFactor(int a_xFactor, EDensityMedium a_densityMedium, (int q, int r, int s, int t)[] a_factorMatrix)
        {
            if (a_densityMedium == EDensityMedium.Unknown)
            {
                a_densityMedium = EDensityMedium.AR;
            }

            // Each term is divided and truncated on its own, so the result can differ by a few
            // units from exact evaluation.
            int ffactor = (a_factorMatrix[(int)a_densityMedium].q * (a_xFactor * a_xFactor * a_xFactor)) / 1000000 +
                (a_factorMatrix[(int)a_densityMedium].r * (a_xFactor * a_xFactor)) / 10000 +
                a_factorMatrix[(int)a_densityMedium].s * a_xFactor / X_FACTOR_DIGITS +
                a_factorMatrix[(int)a_densityMedium].t;
            return ffactor;
        }

        public float GetGasTemperature(int a_temperatureFactor)
        {
            // Uses the value stored by the last CalculateDensity call. Before any call that value
            // is zero. The integer division drops the fraction before the result is converted to
            // float.
            return ((this.m_gasTemperature - ABSOLUTE_KELVIN) * a_temperatureFactor) / 1000;
        }
    }
}
