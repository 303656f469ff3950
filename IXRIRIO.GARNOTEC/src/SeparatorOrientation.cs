namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// Orientation of separator.
	/// </summary>
	public enum SeparatorOrientation
	{
		/// <summary>
		/// Horizontal orientation.
		/// </summary>
		Horizontal,
		/// <summary>
		/// Vertical orientation.
		/// </summary>
		Vertical,
	}
}
