namespace IXRIRIO.GARNOTEC
{
	/// <summary>
	/// A generator that returns specified item. Useful for e.g. canvas and overflowable panel that will display subset of those children with specified index range.
	/// </summary>
	public interface IItemGenerator
	{
		/// <summary>
		/// Gets the number of items.
		/// </summary>
		int itemCount { get; }
		/// <summary>
		/// Creates a new instance of element corresponding to given index.
		/// </summary>
		CUIElement createUIElementForItem(int a_nIndex);
		/// <summary>
		/// Releases the given UI element.
		/// </summary>
		/// <param name="a_uiElement">The element.</param>
		void releaseUIElement(CUIElement a_uiElement);
	}
}
