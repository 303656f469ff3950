namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// Specifies the theme of temporary text that is displayed when the text is trimmed.
	/// </summary>
	public enum TextTrimming
	{
		/// <summary>
		/// Text will not be trimmed.
		/// </summary>
		None,
		/// <summary>
		/// Display a character ellipsis (…) at the end of text that has been trimmed.
		/// Ellipses with this setting are placed after the last character that fits in the element.
		/// </summary>
		CharacterEllipsis,
		/// <summary>
		/// Display a word ellipsis (…) at the end of text that has been trimmed. Ellipses with this setting are placed
		/// at the line break just before characters that won't fit in the element.
		/// </summary>
		WordEllipsis,
	}
}
