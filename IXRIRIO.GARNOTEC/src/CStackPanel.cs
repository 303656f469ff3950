/*
 * Lays children out in one row or column, chosen by orientation. Orientation defaults to Vertical,
 * and a change invalidates both measure and arrange. Measure offers each child unlimited length
 * along the stacking axis and the panel's size across it. Arrange places the children in order at
 * their desired length, stretched across to at least the panel's size.
 */
namespace IXRIRIO.GARNOTEC
{
    /// <summary>
    /// Class CStackPanel implementiert das Stack mit ihren verschiedenen
    /// Orientierungsrichtungen horizontal und vertikal.
    /// </summary>
    public class CStackPanel
       : CPanel
    {
        public static readonly CUIDependencyProperty<StackPanelOrientation> orientationProperty =
            new CUIDependencyProperty<StackPanelOrientation>(
                "orientation", "Layout", StackPanelOrientation.Vertical,
                UIDependencyPropertyFlags.UIDPF_MEASURE | UIDependencyPropertyFlags.UIDPF_ARRANGE);

        public StackPanelOrientation orientation
        {
            get
            {
                return getValue(orientationProperty);
            }
            set
            {
                setValue(orientationProperty, value);
            }
        }

        public override TSize measureOverride(TSize a_availableSize)
        {
            var width = 0.0;
            var height = 0.0;

            foreach (var uiElement in children)
            {
                // Vertical: heights add up and the width is that of the widest child; for example
                // children 40x10 and 60x15 give 60x25.
                if (orientation == StackPanelOrientation.Vertical)
                {
                    uiElement.measure(new TSize(a_availableSize.width, double.PositiveInfinity));
                    var desiredSize = uiElement.desiredSize;
                    if (desiredSize.width > width)
                    {
                        width = desiredSize.width;
                    }
                    height += desiredSize.height;
                }
                else
                {
                    uiElement.measure(new TSize(double.PositiveInfinity, a_availableSize.height));
                    var desiredSize2 = uiElement.desiredSize;
                    if (desiredSize2.height > height)
                    {
                        height = desiredSize2.height;
                    }
                    width += desiredSize2.width;
                }
            }
            return new TSize(width, height);
        }

        public override void arrangeOverride(TSize a_finalSize)
        {
            var left = 0.0;
            var top = 0.0;

            // Right-to-left flow starts at the right edge and moves leftward; it affects only
            // horizontal stacking, since vertical children always start at x 0.
            if (flowDirection == FlowDirection.RightToLeft)
            {
                left = a_finalSize.width;
            }

            foreach (var uiElement in children)
            {
                var desiredSize = uiElement.desiredSize;
                if (orientation == StackPanelOrientation.Vertical)
                {
                    // The cross size is the larger of the panel width and the child's desired
                    // width, so a wide child can extend past the panel.
                    var width = a_finalSize.width;
                    if (width < desiredSize.width)
                    {
                        width = desiredSize.width;
                    }
                    uiElement.arrange(new TRectangle(new TPoint(0.0, top), new TSize(width, desiredSize.height)));
                    top += desiredSize.height;
                }
                else
                {
                    if (flowDirection == FlowDirection.RightToLeft)
                    {
                        // The offset shrinks before the child is arranged, so each child ends
                        // where the previous one starts; final width 100 with children 30 and 20
                        // puts them at 70 and 50, while left-to-right puts them at 0 and 30.
                        left -= desiredSize.width;
                    }
                    var height = a_finalSize.height;
                    if (height < desiredSize.height)
                    {
                        height = desiredSize.height;
                    }
                    uiElement.arrange(new TRectangle(new TPoint(left, 0.0), new TSize(desiredSize.width, height)));
                    if (flowDirection == FlowDirection.LeftToRight)
                    {
                        left += desiredSize.width;
                    }
                }
            }
        }
    }
}
