/*
 * Shows one line of text inside a 2-pixel rectangle. It reads and writes its font through
 * CTextBlockBase.fontProperty and adds maxLength as its own property. Measure takes the text
 * unwrapped at one font height and adds room for the border. Render draws the border over the full
 * area, then the text shifted inside it and clipped to it.
 */
namespace IXRIRIO.GARNOTEC
{
  public class CTextBox : CUIElement
  {
    public static readonly CUIDependencyProperty<int>     maxLengthProperty   = new CUIDependencyProperty<int>( "maxLength", "Sonstiges", int.MaxValue, UIDependencyPropertyFlags.UIDPF_RENDER, true );
    public static readonly CUIDependencyProperty<string>  textProperty        = new CUIDependencyProperty<string>( "text", "Sonstiges", "", UIDependencyPropertyFlags.UIDPF_MEASURE | UIDependencyPropertyFlags.UIDPF_ARRANGE | UIDependencyPropertyFlags.UIDPF_RENDER, false );

    public string text
    {
      get { return getValue( textProperty ); }
      set { setValue( textProperty, value ); }
    }

    public int maxLength
    {
      get { return getValue( maxLengthProperty ); }
      set { setValue( maxLengthProperty, value ); }
    }

    public IFont font
    {
      get { return getValue<IFont>( CTextBlockBase.fontProperty ); }
      set { setValue( CTextBlockBase.fontProperty, value ); }
    }

    protected override bool isOwnerOfOrAttachedToInheritDependencyProperty( CBaseDependencyProperty a_dependencyProperty )
    {
      if ( base.isOwnerOfOrAttachedToInheritDependencyProperty( a_dependencyProperty ) )
      {
        return true;
      }
      // Reports maxLength and the shared font property on top of the base's set.
      return a_dependencyProperty.Equals( maxLengthProperty ) || a_dependencyProperty.Equals( CTextBlockBase.fontProperty );
    }

    
    public override TSize measureOverride( TSize a_availableSize )
    {
      TSize measuredSize         = measureText( a_availableSize );
      measuredSize.width += 4;    // because line with is 2
      measuredSize.height += 4;    // because line with is 2

      return  measuredSize;
    }

    /// <summary>
    /// Ignores the available size: the width is the whole unwrapped text and the height one font
    /// line. Without a font the size is empty, so measureOverride returns just the border's 4 by 4.
    /// </summary>
    private TSize measureText( TSize a_availableSize )
    {
      if ( font == null )
      {
        return new TSize();
      }
      double nTextwidth       = font.getTextWidth( text, true );

      return new TSize( nTextwidth , font.height );
    }

    protected override void renderOverride( IRenderContext a_renderContext )
    {
      var brush = getRenderingForeground();
      if ( brush == null )
      {
        return;
      }

      // The 2-pixel border is drawn over the whole render rectangle before any size check, so even
      // a box too small for text gets it.
      var pen   = a_renderContext.factory.createPen( brush, 2 );
      a_renderContext.drawRectangle( pen, new TRectangle( renderRect.size ) );
      if ( renderRect.width < 4 )
      {
        return;
      }
      if ( renderRect.height < 4 )
      {
        return;
      }
      if ( font == null )
      {
        return;
      }
      // Text starts 2 pixels in and is clipped to the area inside the border; at 100 by 20 the
      // clip is 96 by 16. The two pops in finally undo the clip and the offset.
      a_renderContext.pushOffset( new TPoint( 2, 2 ) );
      a_renderContext.pushClipping( new TRectangle( 0, 0 , renderRect.width - 4, renderRect.height - 4 ) );
      try
      {
        a_renderContext.drawText( brush, new TPoint(), new CTextRun( text , font , FlowDirection.LeftToRight) );
      }
      finally
      {
        a_renderContext.pop();
        a_renderContext.pop();
      }
    }

  }
}
