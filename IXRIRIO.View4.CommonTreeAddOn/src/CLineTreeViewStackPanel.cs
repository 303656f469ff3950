/*
 * Stacks its children the way a StackPanel does and draws tree-style connector lines beside them.
 * ArrangeOverride records each child's layout slot in m_itemRects. OnRender reads those slots, so
 * it draws nothing until an arrange pass has run. It draws a vertical line at x 9 from the top
 * down to the header middle of the last child, then a horizontal tick from x 9 to 19 at each
 * child's header middle.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.View4.CommonTreeAddOn
{
    /// <summary>
    /// StackPanel that can render lines which similar to the ones like a treeview.
    /// </summary>
    public class CLineTreeViewStackPanel : StackPanel 
    {
        private const double ADD_Y_OFFSET = 2;
        private const double X_OFFSET_LEFT = 9;
        private const double X_OFFSET_RIGHT = 19;
        private Rect[] m_itemRects;

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var pen = new Pen(Brushes.LightGray, 1);
		    pen.Freeze();

            if (m_itemRects == null || m_itemRects.Length == 0)
                return;

            // The vertical line ends at the last child's branch, so it does not run past the final
            // tick.
            double dMiddle = getMiddleOfHeader(m_itemRects.Length - 1) + ADD_Y_OFFSET;

            // The guideline set together with the 0.5 offsets keeps the 1-pixel lines aligned to
            // device pixels.
            dc.PushGuidelineSet(new GuidelineSet(new double[]{0, dMiddle}, new double[]{X_OFFSET_LEFT}));

            dc.DrawLine(pen, new Point(X_OFFSET_LEFT + 0.5, 0), new Point(X_OFFSET_LEFT + 0.5, dMiddle+0.5));

            int nIndex = 0;
            foreach (Rect itemRect in m_itemRects)
            {
                dMiddle = getMiddleOfHeader(nIndex) + ADD_Y_OFFSET;
                  
                dc.DrawLine(pen, new Point(X_OFFSET_LEFT + 0.5, dMiddle + 0.5), new Point(X_OFFSET_RIGHT + 0.5, dMiddle+0.5));
                nIndex++;
            }

            dc.Pop();
        }

        /// <summary>
        /// The middle of the whole slot is used by default. If the item's template root is a
        /// two-row Grid, the middle of the first row (the header) is used instead, so expanded
        /// children below do not move the tick. For example, Top 40, height 100 and row 0 height 20
        /// give 50 instead of 90.
        /// </summary>
        private double getMiddleOfHeader(int a_nIndex)
        {
            var rect = m_itemRects[a_nIndex];
            var dMiddle = rect.Top + rect.Height / 2;

            var child = VisualTreeHelper.GetChild(this.Children[a_nIndex] as TreeViewItem, 0);
            if (child is Grid)
            {
                var grid = (child as Grid);
                var rowCollection = grid.RowDefinitions;
                if (rowCollection.Count == 2)
                {
                    dMiddle = rect.Top + rowCollection[0].ActualHeight / 2;
                }
            }

            return Math.Round(dMiddle);
        }

        /// <summary>
        /// Each child's slot starts where the previous child's slot ended. For example, vertical
        /// heights of 20 and 30 give slots at Y 0 and Y 20. A null child is skipped and does not
        /// advance the position, and its entry in m_itemRects keeps the default empty Rect.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var children = this.Children;
            var layoutSlotSize = new Rect(arrangeSize);
            double dPreviousChildPos = 0;

            m_itemRects = new Rect[children.Count];
            
            for (int i = 0; i < children.Count; i++)
            {
                var child = children[i];
                if (child != null)
                {
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        layoutSlotSize.X += dPreviousChildPos;
                        dPreviousChildPos = child.DesiredSize.Width;
                        layoutSlotSize.Width = dPreviousChildPos;
                        layoutSlotSize.Height = Math.Max(arrangeSize.Height, child.DesiredSize.Height);
                    }
                    else
                    {
                        layoutSlotSize.Y += dPreviousChildPos;
                        dPreviousChildPos = child.DesiredSize.Height;
                        layoutSlotSize.Height = dPreviousChildPos;
                        layoutSlotSize.Width = Math.Max(arrangeSize.Width, child.DesiredSize.Width);
                    }
                    child.Arrange(layoutSlotSize);

                    m_itemRects[i] = layoutSlotSize;
                }
            }

            return arrangeSize;
        }
    }
}
