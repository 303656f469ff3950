namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// Vertical alignment of text inside a box.
	/// </summary>
	public enum VerticalTextAlignment
	{
		/// <summary>
		/// Vertically align to top.
		/// </summary>
		Top,
		/// <summary>
		/// Vertical align to center.
		/// </summary>
		Center,
		/// <summary>
		/// Vertically align to bottom.
		/// </summary>
		Bottom,
		/// <summary>
		/// Align to baseline on the left.
		/// </summary>
		BaselineLeft,
		/// <summary>
		/// Align to baseline on the right.
		/// </summary>
		BaselineRight
	}
}
