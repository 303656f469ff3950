/*
 * Progress bar that also writes the progress as a whole percentage centred over the bar. The text
 * brush and font are dependency properties; the font reuses the text block's font property, and
 * both are reported as owned properties. Without a font it measures and renders exactly like the
 * base bar.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
    /// <summary>
    /// Stellt ein Progressbar Steuerelement dar, welches Ansicht, Füllung und Status von Prozessen anzeigt. Der Status wird in Prozent angezeigt.
    /// </summary>
    /// <seealso cref="CProgressBar" />
    /// <seealso cref="CProgressUIElement" />
    public class CPercentProgressBar : CProgressBar
    {
        /// <summary>
        /// Steuerelement-Sektor sämtlicher <see cref="IBrush"/>en. Farben und alles, was damit zusammenhängt.
        /// </summary>
        public static readonly CUIDependencyProperty<IBrush> textBrushProperty = new CUIDependencyProperty<IBrush>( "textBrush", "Brushes", default(IBrush), UIDependencyPropertyFlags.UIDPF_RENDER, true );

        /// <summary>
        /// Zusätzliche Pinselfarbe
        /// </summary>
        public IBrush textBrush
        {
            get { return getValue( textBrushProperty ); }
            set { setValue( textBrushProperty, value ); }
        }

        /// <summary>
        /// Ruft den Schriftart-Stil für Textausgabe ab.
        /// </summary>
        public IFont font
        {
            get { return getValue( CTextBlockBase.fontProperty ); }
            set { setValue( CTextBlockBase.fontProperty, value ); }
        }

        protected override bool isOwnerOfOrAttachedToInheritDependencyProperty( CBaseDependencyProperty a_dependencyProperty )
        {
            if ( base.isOwnerOfOrAttachedToInheritDependencyProperty( a_dependencyProperty ) )
                return true;

            return a_dependencyProperty.Equals( CTextBlockBase.fontProperty ) || a_dependencyProperty.Equals( textBrushProperty );
        }

        public override TSize measureOverride( TSize a_availableSize )
        {
            if ( font == null )
                return base.measureOverride( a_availableSize );

            // The width of "100%" plus 4 leaves room for the 2-pixel inset on each side that the
            // text is clipped to.
            return new TSize( font.getTextWidth( "100%", true ) + 4, font.height + 4 );
        }

        protected override void renderOverride( IRenderContext a_renderContext )
        {
            base.renderOverride( a_renderContext );
            if ( font == null )
                return;

            IBrush textBrush = this.textBrush;
            if ( textBrush == null )
                textBrush = a_renderContext.factory.createSolidColorBrush( CColors.black );

            // The scaled value is truncated to an int: minimum 0, maximum 200 and current 50 give
            // 50 * 100 / 200 = 25, shown as "25 %"; 33.9 would show 33.
            String strText = ((int) getScaledValue( 100 )).ToString();
            strText += " %";

            double fTextWidth = font.getTextWidth( strText, true );
            // Centring is clamped at 0, so text wider than the bar starts at the left edge and the
            // clip cuts it off on the right.
            double fTextLeft = Math.Max( 0, ( renderRect.width - fTextWidth ) / 2 );
            double fTextTop = Math.Max( 0, ( renderRect.height - font.height ) / 2 );

            // Below 4 pixels the clip rectangle would get a negative size, so no text is drawn.
            if ( renderRect.width < 4 )
                return;
            if ( renderRect.height < 4 )
                return;

            // The finally block pops the clip even if drawing throws, keeping pushes and pops
            // balanced.
            a_renderContext.pushClipping( new TRectangle( 2, 2, renderRect.width - 4, renderRect.height - 4 ) );
            try
            {
                a_renderContext.drawText( textBrush, new TPoint( fTextLeft, fTextTop ), font, strText );
            }
            finally
            {
                a_renderContext.pop();
            }
        }
    }
}
