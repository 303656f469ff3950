/*
 * Builds text blocks for a fixed list of strings. The constructor copies the list into a read-only
 * wrapper, so later changes to the caller's list alter neither items nor itemCount. Releasing an
 * element does nothing.
 */
using System.Collections.Generic;

namespace IXRIRIO.GARNOTEC
{
    public class CTextBlockItemGenerator : IItemGenerator
    {
        public CTextBlockItemGenerator(IList<string> a_strItems)
        {
            // A null list is rejected, but an empty one is accepted and gives a count of zero.
            if (a_strItems == null)
                throw new System.ArgumentNullException();
            items = new List<string>(a_strItems).AsReadOnly();
        }

        public IList<string> items { get; private set; }

        public int itemCount { get { return items.Count; } }

        public CUIElement createUIElementForItem(int a_nIndex)
        {
            return new CTextBlock()
            {
                text = items[a_nIndex],
	            horizontalAlignment = HorizontalAlignment.Left,
            };
        }

        public void releaseUIElement(CUIElement a_uiElement)
        {
            // Do nothing
        }
    }
}
