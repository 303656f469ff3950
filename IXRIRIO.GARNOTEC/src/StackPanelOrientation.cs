namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// Specifies the mode in which the elements are added in <see cref="CStackPanel"/>.
	/// </summary>
	public enum StackPanelOrientation
	{
		/// <summary>
		/// Elements will be added vertically.
		/// Used for example in tool bar
		/// </summary>
		Vertical,
		/// <summary>
		/// Elements will be added horizontally.
		/// Used for vertical tool bars
		/// </summary>
		Horizontal
	}
}
