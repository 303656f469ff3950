/*
 * One row of the overview's gas table: a row label and one text cell for each of four gas columns.
 */
namespace IXRIRIO.Trovis5006_TV4
{
	public class CGasDataRow
	{
		public string name { get; set; }

        public string gas1 { get; set; }

        public string gas2 { get; set; }

        public string gas3 { get; set; }

        public string gas4 { get; set; }

        public CGasDataRow()
        { }
	}
}
