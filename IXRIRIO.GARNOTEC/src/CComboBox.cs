/*
 * Shows only the element for the selected item, obtained from the item generator, as its single
 * child. When the selected index changes, the old element is released back to the generator and a
 * new one is created. The new element is parented to this control and the visual tree is notified.
 * Measure, arrange and baseline all delegate to that element, or fall back to a zero size or NaN
 * when nothing is selected.
 */
using System.Collections.Generic;

namespace IXRIRIO.GARNOTEC
{
    public class CComboBox : CSelector
    {
        public CComboBox( IItemGenerator a_itemGenerator ) : base( a_itemGenerator )
        {
        }

        public CUIElement selectedUIElement
        {
            get;
            private set;
        }

        public override IList<CUIElement> children
        {
            get
            {
                // A new array is built on each access, so changes to the returned list do not
                // affect the control.
                if ( selectedUIElement == null )
                    return new CUIElement[] { };
                else
                    return new[] { selectedUIElement };
            }
        }

        public override TSize measureOverride( TSize a_availableSize )
        {
            if ( selectedUIElement == null )
                return new TSize();

            selectedUIElement.measure( a_availableSize );

            return selectedUIElement.desiredSize;
        }

        public override void arrangeOverride( TSize a_finalSize )
        {
            selectedUIElement?.arrange( new TRectangle( new TPoint(), a_finalSize ) );
        }

        /// <summary>
        /// Ruft die Grundlinie des <see cref="CComboBox"/> oder double.NaN ab, wenn keine Grundlinie vorhanden ist.
        /// </summary>
        public override double baseline
        {
            get
            {
                if ( selectedUIElement == null )
                    return double.NaN;
                else
                    return selectedUIElement.baseline;
            }
        }

        protected override void onSelectedIndexChanged( int a_nOldIndex )
        {
            // The new element is already in place before base.onSelectedIndexChanged runs, so
            // anything that call triggers sees the updated selectedUIElement.
            createSelectedUIElement();
            base.onSelectedIndexChanged( a_nOldIndex );
        }

        private void createSelectedUIElement()
        {
            // The old element goes back to the generator. The property is empty when
            // selectedIndex is negative.
            if ( selectedUIElement != null )
            {
                itemGenerator.releaseUIElement( selectedUIElement );
                selectedUIElement = null;
            }

            if ( selectedIndex >= 0 )
            {
                selectedUIElement = itemGenerator.createUIElementForItem( selectedIndex );
                // Setting parent attaches the generated element to this combo box.
                selectedUIElement.parent = this;
            }

            // Also raised when the selection was cleared, because the old child was removed.
            onVisualTreeChanged();
        }
    }
}
