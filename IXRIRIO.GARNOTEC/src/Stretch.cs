namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// Specifies how to handle the content of image source when the content is both stretched and scaled.
	/// </summary>
	public enum Stretch
	{
		/// <summary>
		/// Content is rendered with its original size.
		/// </summary>
		None,
		/// <summary>
		/// Scale application of content to make it filling the whole area.
		/// </summary>
		Fill,
		/// <summary>
		/// Scale application of content to make it fit inside the area.
		/// </summary>
		Uniform,
		/// <summary>
		/// Scale the content to fill the whole area without preserving its aspect ratio.
		/// </summary>
		UniformToFill,
	}
}
