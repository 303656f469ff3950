namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// Visibility of a UI element.
	/// </summary>
	public enum Visibility
	{
		/// <summary>
		/// Element will be visible and will occupy the space in UI.
		/// </summary>
		Visible,
		/// <summary>
		/// Element will not be visible and will not occupy the space in UI.
		/// </summary>
		Hidden,
		/// <summary>
		/// Element will not be visible but will occupy the space in UI.
		/// </summary>
		Collapsed,
	}
}
