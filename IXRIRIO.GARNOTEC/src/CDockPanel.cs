/*
 * Docks children one after another against the edges of the space that remains, with the last
 * child taking whatever is left. Measure adds Left/Right children's widths to a running x offset
 * and Top/Bottom children's heights to a running y offset, and returns the extent those offsets
 * cover. Arrange keeps a running offset for each of the four edges, so each docked child shrinks
 * the rectangle for the next. In right-to-left flow, Left and Right docking swap during arrange.
 */
using System;
using System.Linq;

namespace IXRIRIO.GARNOTEC
{
    /// <summary>
    ///    Class CDockPanel
    /// </summary>
    public class CDockPanel
       : CPanel
    {
        /// <summary>
        /// Attached to each child, default Left; its UIDPF_PARENT_MEASURE flag makes a change
        /// invalidate the measure of the child's nearest UI ancestor.
        /// </summary>
        public static readonly CUIDependencyProperty<Dock> dockProperty =
            new CUIDependencyProperty<Dock>(
                "dock", "Layout", Dock.Left,
                UIDependencyPropertyFlags.UIDPF_PARENT_MEASURE);
              
        private Dock getEffectiveDock(Dock a_dock)
        {
            switch (this.flowDirection)
            {
                case FlowDirection.LeftToRight:
                    return a_dock;
                case FlowDirection.RightToLeft:
                    switch (a_dock)
                    {
                        case Dock.Left:
                            return Dock.Right;
                        case Dock.Right:
                            return Dock.Left;
                        default:
                            return a_dock;
                    }
            }
            return a_dock;
        }

        public override TSize measureOverride(TSize a_availableSize)
        {
            var width = 0.0;
            var height = 0.0;
            var x = 0.0;
            var y = 0.0;
            foreach (var uiElement in children)
            {
                // Each child is offered only what earlier children left, clamped so it is never
                // negative.
                var uiElementAvailableSize = new TSize(Math.Max(0.0, a_availableSize.width - x), Math.Max(0.0, a_availableSize.height - y));
                uiElement.measure(uiElementAvailableSize);

                var desiredSize = uiElement.desiredSize;

                // The raw dock is used here; Left and Right add widths the same way, so flow
                // direction does not change the result. Example: available 100x50, first child Top
                // 100x20, then Left 30x30: width 100 and y 20, then height max(0, 20+30) = 50 and
                // x 30; result 100x50.
                switch (uiElement.getValue(dockProperty))
                {
                    case Dock.Top:
                    case Dock.Bottom:
                        width = Math.Max(width, x + desiredSize.width);
                        y += desiredSize.height;
                        break;
                    default:
                        height = Math.Max(height, y + desiredSize.height);
                        x += desiredSize.width;
                        break;
                }
            }
            width = Math.Max(width, x);
            height = Math.Max(height, y);
            return new TSize(width, height);
        }

        public override void arrangeOverride(TSize a_finalSize)
        {
            var x = 0.0;
            var y = 0.0;
            var x2 = 0.0;
            var y2 = 0.0;
            foreach (var uiElement in children)
            {
                var uiElementDesiredSize = uiElement.desiredSize;
                var elementArrangeRectangleLeft = x;
                var elementArrangeRectangleTop = y;
                var arrangeRectangleWidth = Math.Max(0.0, a_finalSize.width - (x + x2));
                var arrangeRectangleHeight = Math.Max(0.0, a_finalSize.height - (y + y2));
                // The last child is not docked: it keeps the whole remaining rectangle whatever
                // its dock value. With no children the loop does not run and Last() is never
                // called.
                if (children.Last() != uiElement)
                {
                    switch (getEffectiveDock(uiElement.getValue(dockProperty)))
                    {
                        // Example: final size 200x100 and a first child docked Right and 50 wide:
                        // x2 becomes 50, so the child sits at left 150 with width 50 and height
                        // 100, and a last child then gets left 0 and width 150.
                        case Dock.Right:
                            x2 += uiElementDesiredSize.width;
                            elementArrangeRectangleLeft =
                                Math.Max(0.0, a_finalSize.width - x2);
                            arrangeRectangleWidth = uiElementDesiredSize.width;

                            break;
                        case Dock.Top:
                            y += uiElementDesiredSize.height;
                            arrangeRectangleHeight = uiElementDesiredSize.height;
                            break;
                        case Dock.Bottom:
                            y2 += uiElementDesiredSize.height;
                            elementArrangeRectangleTop =
                                Math.Max(0.0, a_finalSize.height - y2);
                            arrangeRectangleHeight = uiElementDesiredSize.height;
                            break;
                        default:
                            x += uiElementDesiredSize.width;
                            arrangeRectangleWidth = uiElementDesiredSize.width;
                            break;
                    }
                }

                uiElement.arrange(new TRectangle(
                    new TPoint(elementArrangeRectangleLeft, elementArrangeRectangleTop), 
                    new TSize(arrangeRectangleWidth, arrangeRectangleHeight)));
            }
        }
    }
}
