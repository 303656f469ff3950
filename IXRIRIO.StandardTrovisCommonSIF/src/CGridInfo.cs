/*
 * Pairs grid metadata with axis bounds, both created non-null by default.
 */
using IXRIRIO.IGfAllBase;


namespace IXRIRIO.StandardTrovisCommonSIF
{
    public class CGridInfo
    {
        public CGridMetaData gridMetaData {get; set; } = new CGridMetaData();
        public CAxeBound axeBound { get; set; } = new CAxeBound();
    } 
}
