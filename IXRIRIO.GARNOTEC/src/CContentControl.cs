using System;
using System.Collections.Generic;

namespace IXRIRIO.GARNOTEC
{
    public class CContentControl : CControl
    {
        /// <summary>
        /// Changing padding triggers a new measure and arrange.
        /// </summary>
        public static readonly CUIDependencyProperty<TThickness> paddingProperty = new CUIDependencyProperty<TThickness>( "padding", "Layout", new TThickness(), UIDependencyPropertyFlags.UIDPF_MEASURE | UIDependencyPropertyFlags.UIDPF_ARRANGE, false );

        public TThickness padding
        {
            get { return getValue( paddingProperty ); }
            set { setValue( paddingProperty, value ); }
        }

        private CUIElement m_content;

        public CUIElement content
        {
            get { return m_content; }
            set
            {
                // Assigning the same element again is a no-op, so it does not throw as
                // already-parented.
                if ( m_content == value )
                    return;

                if ( m_content != null )
                    m_content.parent = null;

                m_content = value;

                if ( m_content != null )
                {
                    // The element may have only one parent. Assigning one with a parent throws,
                    // but m_content has already been overwritten at that point.
                    if ( m_content.parent != null )
                        throw new InvalidOperationException();

                    // The previous content has been detached above, so only the new content
                    // points to this control.
                    m_content.parent = this;
                }

                onVisualTreeChanged();
            }
        }

        public override IList<CUIElement> children
        {
            get
            {
                if ( m_content == null )
                    return new CUIElement[] { };
                else
                    return new[] { m_content };
            }
        }

        public override TSize measureOverride( TSize a_availableSize )
        {
            if ( content == null )
                return new TSize( padding.width, padding.height );

            // The content is measured with the available size reduced by the padding; the padding
            // is added back to the result.
            content.measure( new TSize( Math.Max( 0, a_availableSize.width - padding.width ), Math.Max( 0, a_availableSize.height - padding.height ) ) );
            return new TSize( content.desiredSize.width + padding.width, content.desiredSize.height + padding.height );
        }

        public override void arrangeOverride( TSize a_finalSize )
        {
            // The content is offset by the padding and gets the final size reduced by the
            // padding, so it stays inside the right and bottom padding.
            content?.arrange( new TRectangle( new TPoint( padding.left, padding.top ), new TSize( Math.Max( 0, a_finalSize.width - padding.width ), Math.Max( 0, a_finalSize.height - padding.height ) ) ) );
        }

        /// <summary>
        /// Ruft die Grundlinie aus dem Inhalt des <see cref="CContentControl"/> ab.
        /// </summary>
        /// <returns>Die Grundlinie aus T<see cref="CContentControl"/>.Content (double.NaN wenn nicht vorhanden).</returns>
        public override double baseline
        {
            get
            {
                if ( content == null )
                    return double.NaN;
                // NaN means there is no baseline and is passed on unchanged.
                double r = content.baseline;
                if ( double.IsNaN( r ) )
                    return r;
                // The content baseline is shifted into this control's coordinates by the top
                // padding.
                r += padding.top;
                return r;
            }
        }
    }
}
