/*
 * Assigns fixed integer codes to media for density correction, with zero meaning NONE.
 */
namespace IXRIRIO.StandardTrovis5007_TV4.Media
{
    public enum EMediumForDensityCorrection
    {
        NONE = 0,
        AR = 1,
        O2 = 2,
        N2 = 3,
        CO2 = 4,
        CH4 = 5,
        C2H4 = 6,
        LNG = 7
    }
}
