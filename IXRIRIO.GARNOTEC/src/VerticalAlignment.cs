namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// Vertical alignment of a UI element inside an another one.
	/// </summary>
	public enum VerticalAlignment
	{
		/// <summary>
		/// The element is vertically stretched to fill the whole available size.
		/// </summary>
		Stretch,
		/// <summary>
		/// The element is aligned to the middle. The desired size is used.
		/// </summary>
		Center,
		/// <summary>
		/// The element is aligned to the top. The desired size is used.
		/// </summary>
		Top,
		/// <summary>
		/// The element is aligned to the bottom. The desired size is used.
		/// </summary>
		Bottom,
	}
}
