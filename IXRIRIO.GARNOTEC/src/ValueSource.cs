namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// The source of the value of the given dependency property.
	/// </summary>
	public enum ValueSource
	{
		/// <summary>
		/// The value is set to the default value.
		/// </summary>
		Default,
		/// <summary>
		/// The value is inherited from the parent.
		/// </summary>
		Inherited,
		/// <summary>
		/// The value is set locally.
		/// </summary>
		LocalValue,
		/// <summary>
		/// The value is set by an animation.
		/// </summary>
		Animation,
	}
}
