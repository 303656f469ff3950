using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// One medium (liquefied gas) of the device: its name, contents unit, scale factor (S factor)
    /// and tank pressure, the contents and differential pressures computed for it, and its
    /// densities: liquid (FL), mixed liquid (FL_mix), gas at norm conditions (GN), gas in the tank
    /// (GB) and gas in the measuring line (GL), in kg/m³.
    /// </summary>
    public class CMedium
    {
        /// <summary>
        /// Standard gravity in m/s²; a height in m times a density in kg/m³ times this gives Pa,
        /// and Pa / 100 gives mbar.
        /// </summary>
        protected const double GRAVITY = 9.80665;

        private static readonly string[] s_strUnits = { "%", "kg", "m³", "l", "ft³", "lb", "%/min", "kg/min", "m³/min", "l/min", "ft³/min", "lb/min", "bar" };

        private TMediumUnit m_unit;
        private double m_fSFactor = 1.0;

        public string gasName { get; set; }
        public string gasUnit { get { return ((int)m_unit >= 0 && (int)m_unit < s_strUnits.Length) ? s_strUnits[(int)m_unit] : ""; } }
        /// <summary>
        /// Tank pressure in bar.
        /// </summary>
        public double rPressure { get; set; }
        public double RRho_FL { get; set; }
        public double RRho_FL_mix { get; set; }
        public double RRho_GN { get; set; }
        public double RRho_GB { get; set; }
        public double RRho_GL { get; set; }
        /// <summary>
        /// Maximum, safe and usable contents in the medium's unit.
        /// </summary>
        public double MCN { get; private set; }
        public double SCN { get; private set; }
        public double UCW { get; private set; }
        /// <summary>
        /// Differential pressure of the empty container and at the reference height, in mbar.
        /// </summary>
        public double DP0 { get; private set; }
        public double DP100 { get; private set; }
        /// <summary>
        /// Operating filling limit in percent.
        /// </summary>
        public int limitOperatingInPercent { get; set; }

        /// <summary>
        /// The units per minute give flow rates per minute, the others per hour.
        /// </summary>
        internal TMediumNUnits NUnit
        {
            get { return (m_unit >= TMediumUnit.UNIT_percent_min && m_unit <= TMediumUnit.UNIT_lbs_min) ? TMediumNUnits.NUNIT_N_M3_MIN : TMediumNUnits.NUNIT_N_M3_H; }
        }

        internal TMediumUnit GetUnit()
        {
            return m_unit;
        }

        /// <summary>
        /// Linear scale of the container's dimensions for this medium.
        /// </summary>
        internal double getSFactor()
        {
            return m_fSFactor;
        }

        /// <summary>
        /// Reads the medium's items: name, unit, S factor, tank pressure, the contents MCN, SCN
        /// and UCW, the operating limit, DP0, DP100, then the densities FL, FL_mix, GN, GB and GL;
        /// 15 items.
        /// </summary>
        internal virtual void ExtractData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            gasName = a_params[a_nOffset].Value; a_nOffset++;
            m_unit = (TMediumUnit)a_params[a_nOffset].intValue; a_nOffset++;
            m_fSFactor = a_params[a_nOffset].doubleValue; a_nOffset++;
            rPressure = a_params[a_nOffset].doubleValue; a_nOffset++;
            MCN = a_params[a_nOffset].doubleValue; a_nOffset++;
            SCN = a_params[a_nOffset].doubleValue; a_nOffset++;
            UCW = a_params[a_nOffset].doubleValue; a_nOffset++;
            limitOperatingInPercent = a_params[a_nOffset].intValue; a_nOffset++;
            DP0 = a_params[a_nOffset].doubleValue; a_nOffset++;
            DP100 = a_params[a_nOffset].doubleValue; a_nOffset++;
            RRho_FL = a_params[a_nOffset].doubleValue; a_nOffset++;
            RRho_FL_mix = a_params[a_nOffset].doubleValue; a_nOffset++;
            RRho_GN = a_params[a_nOffset].doubleValue; a_nOffset++;
            RRho_GB = a_params[a_nOffset].doubleValue; a_nOffset++;
            RRho_GL = a_params[a_nOffset].doubleValue; a_nOffset++;
        }

        /// <summary>
        /// Writes the medium back in the order ExtractData reads it.
        /// </summary>
        internal virtual void UpdateData(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            a_params[a_nOffset].Value = gasName; a_nOffset++;
            a_params[a_nOffset].intValue = (int)m_unit; a_nOffset++;
            a_params[a_nOffset].doubleValue = m_fSFactor; a_nOffset++;
            a_params[a_nOffset].doubleValue = rPressure; a_nOffset++;
            a_params[a_nOffset].doubleValue = MCN; a_nOffset++;
            a_params[a_nOffset].doubleValue = SCN; a_nOffset++;
            a_params[a_nOffset].doubleValue = UCW; a_nOffset++;
            a_params[a_nOffset].intValue = limitOperatingInPercent; a_nOffset++;
            a_params[a_nOffset].doubleValue = DP0; a_nOffset++;
            a_params[a_nOffset].doubleValue = DP100; a_nOffset++;
            a_params[a_nOffset].doubleValue = RRho_FL; a_nOffset++;
            a_params[a_nOffset].doubleValue = RRho_FL_mix; a_nOffset++;
            a_params[a_nOffset].doubleValue = RRho_GN; a_nOffset++;
            a_params[a_nOffset].doubleValue = RRho_GB; a_nOffset++;
            a_params[a_nOffset].doubleValue = RRho_GL; a_nOffset++;
        }

        internal void setInfoData(double a_fMCN, double a_fSCN, double a_fUCW, double a_fDP0, double a_fDP100)
        {
            MCN = a_fMCN;
            SCN = a_fSCN;
            UCW = a_fUCW;
            DP0 = a_fDP0;
            DP100 = a_fDP100;
        }

        /// <summary>
        /// Medium factor: the contents in the medium's unit of one m³ of liquid; in percent it is
        /// relative to the reference volume. Units per minute count as their base unit.
        /// </summary>
        internal double GetMF(double a_fVolumeRef)
        {
            switch (baseUnit())
            {
                case TMediumUnit.UNIT_percent: return 100.0 / a_fVolumeRef;
                case TMediumUnit.UNIT_kg: return RRho_FL;
                case TMediumUnit.UNIT_Cubic_m: return RRho_FL / RRho_GN;
                case TMediumUnit.UNIT_L: return 1000.0;
                case TMediumUnit.UNIT_Cubic_ft: return RRho_FL / RRho_GN * 35.314667;
                case TMediumUnit.UNIT_lbs: return RRho_FL * 2.2046226;
                // bar: the liquid volume itself
                default: return 1.0;
            }
        }

        /// <summary>
        /// Differential pressure in mbar at the filling height a_h of a container of height a_H
        /// (both unscaled): the liquid column over the tank gas plus the tank gas over the gas
        /// of the measuring line.
        /// </summary>
        internal double GetDP(double a_h, double a_H)
        {
            return (a_h * (RRho_FL - RRho_GB) + a_H * (RRho_GB - RRho_GL)) * GRAVITY * m_fSFactor / 100.0;
        }

        /// <summary>
        /// Liquid density from the contents at the reference volume (the usable contents over the
        /// operating limit); percent, liters and bar do not depend on it and leave it unchanged.
        /// </summary>
        internal void Set_rho_FL(double a_fVolumeRef)
        {
            double fPerVolume = UCW * 100.0 / limitOperatingInPercent / a_fVolumeRef;
            switch (baseUnit())
            {
                case TMediumUnit.UNIT_kg: RRho_FL = fPerVolume; break;
                case TMediumUnit.UNIT_Cubic_m: RRho_FL = fPerVolume * RRho_GN; break;
                case TMediumUnit.UNIT_Cubic_ft: RRho_FL = fPerVolume * RRho_GN / 35.314667; break;
                case TMediumUnit.UNIT_lbs: RRho_FL = fPerVolume / 2.2046226; break;
            }
        }

        /// <summary>
        /// Tank gas density from the span DP100 - DP0 over the (scaled) reference height.
        /// </summary>
        internal void Set_rho_GB(double a_fHeightRef)
        {
            RRho_GB = RRho_FL - (DP100 - DP0) * 100.0 / (GRAVITY * a_fHeightRef);
        }

        /// <summary>
        /// Measuring line gas density from DP0 over the (scaled) container height.
        /// </summary>
        internal void Set_rho_GL(double a_fHeightContainer)
        {
            RRho_GL = RRho_GB - DP0 * 100.0 / (GRAVITY * a_fHeightContainer);
        }

        private TMediumUnit baseUnit()
        {
            if (m_unit >= TMediumUnit.UNIT_percent_min && m_unit <= TMediumUnit.UNIT_lbs_min)
            {
                return (TMediumUnit)(m_unit - TMediumUnit.UNIT_percent_min);
            }
            return m_unit;
        }
    }
}
