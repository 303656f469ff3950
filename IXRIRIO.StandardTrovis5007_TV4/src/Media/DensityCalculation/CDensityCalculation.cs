/*
 * Computes liquid, tank and measuring-pipe densities from a medium, a pressure and a gas column
 * correction mode. The constructor only stores the inputs and seeds the three density properties
 * with starting values. CalculateDensities then overwrites those values through the liquid, gas
 * and pipe characteristic singletons. The pipe density goes through calculateDensity, which
 * returns the tank density, a callback result or a pipe characteristic lookup, depending on the
 * correction mode. Because the Off mode reads TankDensity, each branch must set the tank density
 * before the pipe density.
 */
using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation
{
    /// <summary>
    /// Pressures are in integer units that take 1013 as atmosphere; densities are fixed-point
    /// integers.
    /// </summary>
    public class CDensityCalculation
    {
        internal const int DECIMAL_FACTOR = 1000;
        internal const short FLOATING_POINT_FACTOR_DENSTITY = 10000;
        internal const byte PERCENT_FACTOR = 100;
        internal const int PRESSURE_FACTOR = 1000;
        /// <summary>
        /// Subtracted from the absolute operating pressure in CalculateDensities to get a relative
        /// pressure.
        /// </summary>
        internal const int PRESSURE_ATMOSPHERE = 1013;

        private readonly bool m_isPipeInside;
        private readonly bool m_isDensityCalculationManual;
        private readonly EDensityMedium m_densityMedium;
        private readonly int m_operatingPressureAbsolute;
        private readonly int m_pressureSensorRelativValue;
        private readonly int m_ambientTemperature;
        private readonly EGasColumnCorrection m_manualGasColumnCorrection;
        private readonly EGasColumnCorrection m_automaticGasColumnCorretion;
        private readonly int m_hardwareTemperature;
        /// <summary>
        /// Passed as the X factor to the pipe density characteristic only when the pipe is inside;
        /// otherwise 100 is passed in its place.
        /// </summary>
        private readonly int m_faktorX;
        private readonly int m_liquidDensityFactor;
        private readonly int m_tankDensityFactor;
        private readonly int m_pipeDensityFactor;

        public int LiquidDensity
        {
            get; private set;
        }

        public int TankDensity
        {
            get; private set;
        }

        public int MeasuringPipeDensity
        {
            get; private set;
        }

        /// <summary>
        /// Stores the inputs without computing anything, so the density arguments stay as the
        /// property values until CalculateDensities runs, and with an unknown medium they can
        /// remain the results.
        /// </summary>
        public CDensityCalculation(bool a_isPipeInside, int a_liquidDensity, int a_liquidDensityFactor, int a_tankDensity, int a_tankDensityFactor, int a_measuringPipeDensity, int a_pipeDensityFactor, bool a_isDensityCalculationManual, EDensityMedium a_densityMedium, int a_operatingPressure, int a_pressureSensorValue, int a_ambientTemperature, EGasColumnCorrection a_manualGasColumnCorrection, EGasColumnCorrection a_automaticGasColumnCorretion, int a_hardwareTemperature, int a_faktorX)
        {
            m_isPipeInside           = a_isPipeInside;
            LiquidDensity            = a_liquidDensity;
            m_liquidDensityFactor    = a_liquidDensityFactor;
            m_tankDensityFactor      = a_tankDensityFactor;
            m_pipeDensityFactor      = a_pipeDensityFactor;
            TankDensity              = a_tankDensity;
            MeasuringPipeDensity     = a_measuringPipeDensity;
            m_isDensityCalculationManual = a_isDensityCalculationManual;
            m_densityMedium          = a_densityMedium;
            m_operatingPressureAbsolute = a_operatingPressure;
            m_pressureSensorRelativValue       = a_pressureSensorValue;
            m_ambientTemperature     = a_ambientTemperature;
            m_manualGasColumnCorrection  = a_manualGasColumnCorrection;
            m_automaticGasColumnCorretion = a_automaticGasColumnCorretion;
            m_hardwareTemperature    = a_hardwareTemperature;
            m_faktorX                = a_faktorX;
        }

        /// <summary>
        /// Each call starts from the stored readonly fields, but the unknown-medium paths return
        /// the current property values, which an earlier call may already have changed.
        /// </summary>
        public void CalculateDensities()
        {
            // The absolute operating pressure is made relative, with a floor of 0 below
            // atmosphere.
            int manualOperatingPressureRelative = this.m_operatingPressureAbsolute - PRESSURE_ATMOSPHERE;
            // For example, an absolute pressure of 1500 gives 487, while 900 gives -113 and is
            // clamped to 0.
            if (manualOperatingPressureRelative < 0)
            {
                manualOperatingPressureRelative = 0;
            }

            // Without an inside pipe the full factor of 100 is used.
            int xFactor = m_isPipeInside ? m_faktorX : 100;

            // Manual mode takes the liquid and tank densities from the clamped operating pressure,
            // and automatic mode takes them from the relative sensor value.
            if (this.m_isDensityCalculationManual)
            {
                if (this.m_densityMedium != EDensityMedium.Unknown)
                {
                    // The liquid density is scaled by the liquid density factor and the tank
                    // density by the tank density factor.
                    this.LiquidDensity = CLiquidDensityCharacteristic.Instance.CalculatePressuredDependendValue(manualOperatingPressureRelative, this.m_liquidDensityFactor, this.m_densityMedium);
                    // Set before calculateDensity below, so the Off correction returns this new
                    // tank density rather than the constructor value.
                    this.TankDensity = CGasDensityCharacteristic.Instance.CalculatePressuredDependendValue(manualOperatingPressureRelative, this.m_tankDensityFactor, this.m_densityMedium);

                    // Manual mode uses the operating pressure, and automatic mode with a known
                    // medium does too for the manual-correction path, instead of the sensor value.
                    this.MeasuringPipeDensity = this.calculateDensity(m_manualGasColumnCorrection, manualOperatingPressureRelative, m_ambientTemperature, () =>
                    {
                        // The ambient temperature is multiplied by 10 before it is passed to the
                        // pipe characteristic, the same scaling that calculateDensity applies to
                        // its temperature argument.
                        return CPipeDensity.Instance.CalculateDensity(manualOperatingPressureRelative, this.m_pipeDensityFactor, this.m_densityMedium, this.m_ambientTemperature * 10, xFactor);
                    });
                }
                else
                {
                    // With an unknown medium only the measuring-pipe density can change; the
                    // manual callback keeps the value passed to the constructor.
                    this.MeasuringPipeDensity = this.calculateDensity(m_manualGasColumnCorrection, m_pressureSensorRelativValue, m_ambientTemperature, () =>
                    {
                        // Read when the callback runs, before the assignment completes, so it
                        // yields the measuring-pipe density given to the constructor.
                        return MeasuringPipeDensity;
                    });
                }
            }
            else
            {
                if (this.m_densityMedium != EDensityMedium.Unknown)
                {
                    this.LiquidDensity = CLiquidDensityCharacteristic.Instance.CalculatePressuredDependendValue(m_pressureSensorRelativValue, m_liquidDensityFactor, m_densityMedium);
                    // As in manual mode, this runs before the pipe density so that an Off
                    // correction picks up the recalculated tank density.
                    this.TankDensity = CGasDensityCharacteristic.Instance.CalculatePressuredDependendValue(m_pressureSensorRelativValue, m_tankDensityFactor, m_densityMedium);

                    MeasuringPipeDensity = this.calculateDensity(m_manualGasColumnCorrection, m_operatingPressureAbsolute, m_ambientTemperature, () =>
                    {
                        return CPipeDensity.Instance.CalculateDensity(manualOperatingPressureRelative, this.m_pipeDensityFactor, this.m_densityMedium, this.m_ambientTemperature * 10, xFactor);
                    });
                }
                else
                {
                    // Only this branch uses the automatic correction mode and the hardware
                    // temperature. With an unknown medium, Automatic falls through and returns the
                    // unchanged pipe density, and Off returns the tank density given to the
                    // constructor.
                    MeasuringPipeDensity = this.calculateDensity(m_automaticGasColumnCorretion, m_pressureSensorRelativValue, m_hardwareTemperature, () =>
                    {
                        return MeasuringPipeDensity;
                    });
                }
            }
        }

        /// <summary>
        /// Off uses the tank density, and Manual uses the callback. Automatic with an unknown
        /// medium leaves the pipe density unchanged.
        /// </summary>
        private int calculateDensity(EGasColumnCorrection a_gasColumnCorrection, int a_pressure, int a_temperature, Func<int> a_manualFunction)
        {
            // Off and Manual ignore the pressure and temperature arguments; only Automatic with a
            // known medium uses them.
            switch (a_gasColumnCorrection)
            {
                case EGasColumnCorrection.Off:
                    return this.TankDensity;
                case EGasColumnCorrection.Manual:
                    return a_manualFunction();
                case EGasColumnCorrection.Automatic:
                    if (m_densityMedium != EDensityMedium.Unknown)
                    {
                        // Repeats the pipe-inside choice of X factor made in CalculateDensities,
                        // since this method receives no factor argument.
                        return CPipeDensity.Instance.CalculateDensity(a_pressure, this.m_pipeDensityFactor, this.m_densityMedium, a_temperature * 10, m_isPipeInside ? m_faktorX : 100);
                    }
                    break;
                default:
                    // Any value outside Off, Manual and Automatic, such as an unnamed value cast
                    // to the enum, throws here.
                    throw new NotSupportedException();
            }
            // Reached only from Automatic with an unknown medium, which leaves the pipe density as
            // it was.
            return MeasuringPipeDensity;
        }
    }
}
