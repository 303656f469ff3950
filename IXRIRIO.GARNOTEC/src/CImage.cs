/*
 * Image element whose size and drawing depend on the stretch mode. Measuring picks a size from the
 * source's natural size and the available size, and rendering scales the source into the render
 * rectangle using the same mode. None uses the natural size and Fill uses the whole area. Uniform
 * keeps the aspect ratio inside the area, while UniformToFill keeps it while covering the area.
 */
namespace IXRIRIO.GARNOTEC
{
    public class CImage : CUIElement
    {
        public static readonly CUIDependencyProperty<CImageSource> sourceProperty = new CUIDependencyProperty<CImageSource>( "source", "Sonstiges", default(CImageSource), UIDependencyPropertyFlags.UIDPF_MEASURE | UIDependencyPropertyFlags.UIDPF_ARRANGE | UIDependencyPropertyFlags.UIDPF_RENDER, false );

        public static readonly CUIDependencyProperty<Stretch> stretchProperty = new CUIDependencyProperty<Stretch>( "stretch", "Sonstiges", Stretch.Uniform, UIDependencyPropertyFlags.UIDPF_MEASURE | UIDependencyPropertyFlags.UIDPF_ARRANGE, false );

        public CImageSource source
        {
            get { return getValue( sourceProperty ); }
            set { setValue( sourceProperty, value ); }
        }

        public Stretch stretch
        {
            get { return getValue( stretchProperty ); }
            set { setValue( stretchProperty, value ); }
        }

        public override TSize measureOverride( TSize a_availableSize )
        {
            // Copied to a local so Fill can fall back to Uniform during measuring without changing
            // the property.
            Stretch stretch = this.stretch;
            if ( source == null )
                return new TSize();

            if ( stretch == Stretch.None )
                return new TSize( source.width, source.height );

            if ( stretch == Stretch.Fill )
            {
                double fWidth = a_availableSize.width;
                double fHeight = a_availableSize.height;

                // An infinite available size cannot be filled, so measuring continues as Uniform.
                if ( double.IsInfinity( fWidth ) || double.IsInfinity( fHeight ) )
                    stretch = Stretch.Uniform;
                else
                    return new TSize( fWidth, fHeight );
            }

            // An infinite available dimension gives an infinite scale factor, which each mode
            // below handles.
            double fScaleX = a_availableSize.width / source.width;
            double fScaleY = a_availableSize.height / source.height;

            if ( stretch == Stretch.UniformToFill )
            {
                // Infinite factors are set to 0 so the finite one wins; if both were infinite, the
                // natural size is used.
                if ( double.IsInfinity( fScaleX ) )
                    fScaleX = 0;

                if ( double.IsInfinity( fScaleY ) )
                    fScaleY = 0;

                if ( fScaleX == 0 && fScaleY == 0 )
                    return new TSize( source.width, source.height );

                // The larger factor makes the image cover the area: an available 200 by 100 with a
                // 100 by 100 source gives factors 2 and 1, so the result is 200 by 200.
                if ( fScaleX > fScaleY )
                    return new TSize( a_availableSize.width, source.height * fScaleX );
                else
                    return new TSize( source.width * fScaleY, a_availableSize.height );
            }
            else
            {
                if ( double.IsInfinity( fScaleX ) && double.IsInfinity( fScaleY ) )
                    return new TSize( source.width, source.height );

                // The smaller factor keeps the image inside: the same 200 by 100 area gives 100 by
                // 100. With only the width infinite, its factor is the larger one and the height
                // limits the size.
                if ( fScaleX > fScaleY )
                    return new TSize( source.width * fScaleY, a_availableSize.height );
                else
                    return new TSize( a_availableSize.width, source.height * fScaleX );
            }
        }

        protected override void renderOverride( IRenderContext a_renderContext )
        {
            if ( source == null )
                return;

            double fScaleX = renderRect.size.width / source.width;
            double fScaleY = renderRect.size.height / source.height;
            switch ( stretch )
            {
                case Stretch.None:
                    a_renderContext.drawImage( source, new TRectangle( new TSize( source.width, source.height ) ) );
                    break;
                case Stretch.Fill:
                    a_renderContext.drawImage( source, new TRectangle( renderRect.size ) );
                    break;
                case Stretch.Uniform:
                    if ( fScaleX > fScaleY )
                    {
                        TSize size = new TSize( source.width * fScaleY, source.height * fScaleY );
                        // The image is centred along the axis with spare room: a 200 by 100 render
                        // area and a 100 by 100 source give a 100 by 100 image at left (200 - 100)
                        // / 2 = 50.
                        a_renderContext.drawImage( source, new TRectangle( ( renderRect.width - size.width ) / 2, 0, size ) );
                    }
                    else
                    {
                        TSize size = new TSize( source.width * fScaleX, source.height * fScaleX );
                        a_renderContext.drawImage( source, new TRectangle( 0, ( renderRect.height - size.height ) / 2, size ) );
                    }
                    break;

                case Stretch.UniformToFill:
                    // The image is drawn from the origin scaled by the larger factor, so it may
                    // extend beyond the render rectangle on one axis.
                    if ( fScaleX > fScaleY )
                        a_renderContext.drawImage( source, new TRectangle( new TSize( source.width * fScaleX, source.height * fScaleX ) ) );
                    else
                        a_renderContext.drawImage( source, new TRectangle( new TSize( source.width * fScaleY, source.height * fScaleY ) ) );
                    break;
            }
        }
    }
}
