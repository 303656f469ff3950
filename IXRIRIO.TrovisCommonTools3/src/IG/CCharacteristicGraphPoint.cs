using IXRIRIO.IGfWPF;

namespace IXRIRIO.IG
{
	/// <summary>
	/// A point of an editable characteristic line; a point whose x is locked can only be moved up
	/// and down.
	/// </summary>
	public class CCharacteristicGraphPoint
	{
		public CCharacteristicGraphPoint(double a_fX, double a_fY, CPointLineGraph a_graph)
		{
			x = a_fX;
			y = a_fY;
			graph = a_graph;
		}

		public double x { get; set; }
		public double y { get; set; }
		public bool isXLocked { get; set; }
		/// <summary>The graph that shows the point.</summary>
		public CPointLineGraph graph { get; private set; }
	}
}
