/*
 * Check box with a 14-pixel square box, optional content beside it and three states. Measuring
 * reserves the box width next to the content. For left-to-right flow, arranging puts the content
 * right of the box; for right-to-left it puts the content at the left edge, leaving the box on the
 * opposite side. Rendering draws the box, then an inner square for Undef or a check mark for
 * Checked; Unchecked shows the empty box.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
    public enum CheckState
    {
        Unchecked,
        Undef,
        Checked
    }

    /// <summary>
    /// Stellt ein Steuerelement dar, mit dessen Hilfe Optionen zwischen zwei sich einander ausschließenden Zuständen umgeschaltet werden können.
    /// </summary>
    public class CCheckBox : CToggleButton
    {
        private const double CHECKBOX_SIZE = 14.0d;

        public override TSize measureOverride(TSize a_availableSize)
        {
            // Without content the size is just the box; padding is not added.
            if (content == null)
                return new TSize(CHECKBOX_SIZE, CHECKBOX_SIZE);
            else
            {
                double availableWidth = a_availableSize.width - CHECKBOX_SIZE - padding.width;
                double availableHeight = a_availableSize.height - padding.height;

                content.measure(new TSize(availableWidth, availableHeight));
                // The height is at least the box height: content of 40 by 10 with zero padding
                // measures 54 by 14.
                return new TSize(CHECKBOX_SIZE + padding.width + content.desiredSize.width, Math.Max(CHECKBOX_SIZE, padding.height + content.desiredSize.height));
            }
        }

        public override void arrangeOverride(TSize a_finalSize)
        {
            if (content == null)
                return;

            TThickness thickness = getEffectiveThickness(padding);

            switch (flowDirection)
            {
                case FlowDirection.LeftToRight:
                    content.arrange(new TRectangle(new TPoint(thickness.left + CHECKBOX_SIZE, thickness.top), new TSize(a_finalSize.width - thickness.width - CHECKBOX_SIZE, a_finalSize.height - thickness.height)));
                    break;
                case FlowDirection.RightToLeft:
                    content.arrange(new TRectangle(new TPoint(thickness.left, thickness.top), new TSize(a_finalSize.width - thickness.width - CHECKBOX_SIZE, a_finalSize.height - thickness.height)));
                    break;
            }
        }

        protected override void renderOverride(IRenderContext a_renderContext)
        {
            IBrush brush = getRenderingForeground();
            if (brush == null)
                return;

            TThickness thickness = getEffectiveThickness(padding);
            

            double fLeft = 0, fTop;
            // Subtracting half the box size (7) centres the 14-pixel box vertically.
            fTop = renderRect.height / 2 - 7;
            if (flowDirection == FlowDirection.RightToLeft) //the arrange override is not respected in rendering if dir == rightToLeft
                fLeft += renderRect.width - CHECKBOX_SIZE - 1;

            IPen pen = a_renderContext.factory.createPen(brush, 2);
            a_renderContext.drawRectangle(pen, new TRectangle(fLeft, fTop, CHECKBOX_SIZE, CHECKBOX_SIZE));

            switch (checkState)
            {
                case CheckState.Undef:
                    // The 6-pixel square sits 4 pixels inside on each side, so 4 + 6 + 4 fills the
                    // 14-pixel box evenly.
                    a_renderContext.fillRectangle(brush, new TRectangle(fLeft + 4, fTop + 4, 6, 6));
                    break;
                case CheckState.Checked:
                {
                    const double fAbs = 10;
                    const double hook = fAbs / 3;

                    // With L and T as the box corner, the first stroke runs from (L+2, T+7.67)
                    // down to (L+5.33, T+11) and the second rises to (L+12, T+4.33), since hook is
                    // 10/3 ≈ 3.33.
                    fLeft += 2;
                    fTop += 1;
                    double fMiddleX = fLeft + hook;

                    a_renderContext.drawLine(pen, new TPoint(fLeft, fTop + fAbs - hook), new TPoint(fMiddleX, fTop + fAbs));
                    a_renderContext.drawLine(pen, new TPoint(fMiddleX, fTop + fAbs), new TPoint(fLeft + fAbs, fTop + fAbs - (fLeft + fAbs - fMiddleX)));
                    break;
                }
            }
        }
    }
}
