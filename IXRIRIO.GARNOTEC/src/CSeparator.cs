/*
 * Draws a 2-pixel line through the middle of its arranged area, horizontal or vertical as
 * separatorOrientation says. It asks for only 2 by 2 in measure, so the line's length comes from
 * the space the parent arranges for it.
 */
namespace IXRIRIO.GARNOTEC
{
  using System;

  public class CSeparator : CUIElement
  {
    public static readonly CUIDependencyProperty<SeparatorOrientation> separatorOrientationProperty = new CUIDependencyProperty<SeparatorOrientation>( "separatorOrientation", "Layout", SeparatorOrientation.Horizontal, UIDependencyPropertyFlags.UIDPF_MEASURE | UIDependencyPropertyFlags.UIDPF_ARRANGE | UIDependencyPropertyFlags.UIDPF_RENDER, true );

    public SeparatorOrientation separatorOrientation
    {
      get { return getValue( separatorOrientationProperty ); }
      set { setValue( separatorOrientationProperty, value ); }
    }


    /// <summary>
    /// Adds separatorOrientation to whatever the base reports.
    /// </summary>
    protected override bool isOwnerOfOrAttachedToInheritDependencyProperty( CBaseDependencyProperty a_dependencyProperty )
    {
      if ( base.isOwnerOfOrAttachedToInheritDependencyProperty( a_dependencyProperty ) )
      {
        return true;
      }
      return a_dependencyProperty.Equals( separatorOrientationProperty );
    }

    /// <summary>
    /// Fixed 2 by 2 whatever the available size, matching the pen width; the line's length is
    /// decided at arrange time.
    /// </summary>
    public override TSize measureOverride( TSize a_availableSize )
    {
      return new TSize( 2, 2 );
    }


    protected override void renderOverride( IRenderContext a_renderContext )
    {
      var brush = getRenderingForeground();
      if ( brush == null )
      {
        return;
      }
      // Nothing is drawn without a foreground. Example: a horizontal separator arranged at 100 by
      // 10 draws at y 5 from x 0 to 99; vertical is the same about the x middle.
      switch ( separatorOrientation )
      {
        case SeparatorOrientation.Horizontal:
          double y = renderRect.height / 2;
          a_renderContext.drawLine( a_renderContext.factory.createPen( brush, 2 ), new TPoint( 0, y ), new TPoint( renderRect.width - 1, y ) );
          break;
        case SeparatorOrientation.Vertical:
          double x = renderRect.width / 2;
          a_renderContext.drawLine( a_renderContext.factory.createPen( brush, 2 ), new TPoint( x, 0 ), new TPoint( x, renderRect.height - 1 ) );
          break;
      }
    }

  }
}
