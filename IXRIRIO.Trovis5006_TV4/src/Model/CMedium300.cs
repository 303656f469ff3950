namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Medium from version 300 on: the container's upper datum plane Hs adds a column of liquid
    /// over the gas of the measuring line to the differential pressure.
    /// </summary>
    public class CMedium300 : CMedium
    {
        /// <summary>
        /// Factor from a differential pressure unit to mbar: mbar, bar, kPa, psi, inH2O; any
        /// other unit counts as mbar.
        /// </summary>
        internal static double getDimensionFactor(int a_nUnit)
        {
            switch (a_nUnit)
            {
                case 1: return 1000.0;
                case 2: return 10.0;
                case 3: return 68.947573;
                case 4: return 2.4884;
                default: return 1.0;
            }
        }

        internal double GetDP(double a_h, double a_H, double a_Hs)
        {
            return GetDP(a_h, a_H) + a_Hs * (RRho_FL - RRho_GL) * GRAVITY * getSFactor() / 100.0;
        }

        /// <summary>
        /// Measuring line gas density from DP0 over the (scaled) container height and the datum
        /// plane Hs.
        /// </summary>
        internal void Set_rho_GL(double a_fHeightContainer, double a_Hs)
        {
            double fHs = a_Hs * getSFactor();
            RRho_GL = (a_fHeightContainer * RRho_GB + fHs * RRho_FL - DP0 * 100.0 / GRAVITY) / (a_fHeightContainer + fHs);
        }
    }
}
