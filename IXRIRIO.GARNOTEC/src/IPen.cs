namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// A pen object that can be used for drawing lines, outlines of rectangles and ellipses.
	/// </summary>
	public interface IPen
	{
		/// <summary>
		/// Gets the color of this pen.
		/// </summary>
		/// <value>The color.</value>
		TColor color { get; }
		/// <summary>
		/// Gets the thickness of this pen.
		/// </summary>
		/// <value>The thickness.</value>
		double thickness { get; }
		/// <summary>
		/// Gets the dash style of this pen.
		/// </summary>
		/// <value>The dash style.</value>
		DashStyle dashStyle { get; }
	}
}
