namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// Text wrapping behavior.
	/// </summary>
	public enum TextWrapping
	{
		/// <summary>
		/// No wrapping is permitted. Clipping occurs if the text reaches the edge of the containing box.
		/// </summary>
		None,
		/// <summary>
		/// Wrap on the character (letter) level.
		/// </summary>
		CharacterWrap,
		/// <summary>
		/// Wrap at word boundaries.
		/// </summary>
		WordWrap
	}
}
