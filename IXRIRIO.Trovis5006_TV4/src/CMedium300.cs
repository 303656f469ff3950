/*
 * Groups a gas name with fixed-length arrays of four density-at-base units and nine medium units,
 * allocated by the constructor.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5006_TV4
{
	public class CMedium300
	{
        public string gasName { get; set; }
        public CUnit[] a_densityAtBase { get; set; }
		public CUnit[] a_medium { get; set; }

        public CMedium300()
        {
            a_densityAtBase = new CUnit[4];
            a_medium = new CUnit[9];
        }
    }
}
