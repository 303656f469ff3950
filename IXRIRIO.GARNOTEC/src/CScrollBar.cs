/*
 * Holds a scroll bar's position, range, step and thumb size as render-affecting dependency
 * properties and turns them into thumb pixel geometry for derived classes. Changes to position,
 * maximum and thumb size first go through onUIDependencyPropertyChanged. A position change then
 * raises scrollPositionChanged. Maximum and thumb-size changes announce effectiveScrollMaximum,
 * the largest position the thumb can reach. getThumbStartPixelPos calls getThumbPixelSize, so the
 * thumb's length and its offset use the same pixel size.
 */
namespace IXRIRIO.GARNOTEC
{
  using System;

  public class CScrollBar : CControl
  {
    protected const double MIN_SCROLL_SIZE  = 5;

    /// <summary>
    /// Position, maximum and thumb size share one unit; the defaults give a range of 10 with a
    /// thumb of 1. scrollStep has no change callback here.
    /// </summary>
    public static readonly CUIDependencyProperty<double> scrollPositionProperty = new CUIDependencyProperty<double>( "scrollPosition", "Sonstiges"          , 0  , UIDependencyPropertyFlags.UIDPF_RENDER                                                              , false, onScrollPositionPropertyChanged );
    public static readonly CUIDependencyProperty<double> scrollMaximumProperty  = new CUIDependencyProperty<double>( "scrollMaximum" , "Sonstiges"          , 10 , UIDependencyPropertyFlags.UIDPF_RENDER                                                              , false, onScrollMaximumPropertyChanged );
    public static readonly CUIDependencyProperty<double> scrollStepProperty     = new CUIDependencyProperty<double>( "scrollStep"    , "Sonstiges"          , 1  , UIDependencyPropertyFlags.UIDPF_RENDER                                                              , false );
    public static readonly CUIDependencyProperty<double> thumbSizeProperty      = new CUIDependencyProperty<double>( "thumbSize"     , "Sonstiges"          , 1  , UIDependencyPropertyFlags.UIDPF_RENDER                                                              , false, onThumbSizePropertyChanged );

    public double scrollPosition
    {
      get { return getValue( scrollPositionProperty ); }
      set { setValue( scrollPositionProperty, value ); }
    }

    public double scrollMaximum
    {
      get { return getValue( scrollMaximumProperty ); }
      set { setValue( scrollMaximumProperty, value ); }
    }

    public double scrollStep
    {
      get { return getValue( scrollStepProperty ); }
      set { setValue( scrollStepProperty, value ); }
    }

    public double thumbSize
    {
      get { return getValue( thumbSizeProperty ); }
      set { setValue( thumbSizeProperty, value ); }
    }

    private static void onScrollPositionPropertyChanged( object a_sender, CDependencyPropertyChangedEventArgs a_args )
    {
      // The sender is the property object itself. It is forwarded to onUIDependencyPropertyChanged
      // before the event is raised, so the element's own handling runs first.
      CScrollBar scrollBar = (CScrollBar) a_args.dependencyObject;
      scrollBar.onUIDependencyPropertyChanged( (CUIDependencyProperty<double>) a_sender );
      scrollBar.onScrollPositionChanged();
    }

    private static void onThumbSizePropertyChanged( object a_sender, CDependencyPropertyChangedEventArgs a_args )
    {
      CScrollBar scrollBar = (CScrollBar) a_args.dependencyObject;
      scrollBar.onUIDependencyPropertyChanged( (CUIDependencyProperty<double>) a_sender );
      scrollBar.onThumbSizeChanged();
    }

    private static void onScrollMaximumPropertyChanged( object a_sender, CDependencyPropertyChangedEventArgs a_args )
    {
      CScrollBar scrollBar = (CScrollBar) a_args.dependencyObject;
      scrollBar.onUIDependencyPropertyChanged( (CUIDependencyProperty<double>) a_sender );
      scrollBar.onScrollMaximumChanged();
    }

    private void onThumbSizeChanged()
    {
      // effectiveScrollMaximum is computed rather than stored, so a change to either of its inputs
      // is announced under its name for anything observing it.
      onPropertyChanged( "effectiveScrollMaximum" );
    }

    private void onScrollMaximumChanged()
    {
      onPropertyChanged( "effectiveScrollMaximum" );
    }

    // the scrollmaximum MUST contains the thumbsize to get the realy distance you can scroll to!
    public double effectiveScrollMaximum
    {
      get { return scrollMaximum - thumbSize; }
    }

    private void onScrollPositionChanged()
    {
      scrollPositionChanged?.Invoke( this, EventArgs.Empty );
    }

    public event EventHandler scrollPositionChanged;

    protected double getThumbPixelSize()
    {
      double pxThumb;
      // The longer side is taken as the track. Example: 200 by 16 with thumbSize 10 and
      // scrollMaximum 100 gives 200*10/100 = 20 pixels. A result under MIN_SCROLL_SIZE is raised
      // to 5.
      if ( renderRect.width > renderRect.height )
      {
        pxThumb = renderRect.width * thumbSize / scrollMaximum;
      }
      else
      {
        pxThumb = renderRect.height * thumbSize / scrollMaximum;
      }
      if ( pxThumb < MIN_SCROLL_SIZE )
      {
        pxThumb = MIN_SCROLL_SIZE;
      }
      return pxThumb;
    }

    protected double getThumbStartPixelPos( double a_fSize )
    {
      // a_fSize is the track length in pixels. The thumb travels over a_fSize minus its own pixel
      // size as the position goes from 0 to scrollMaximum - thumbSize. Example: track 200, thumb
      // 20 px, position 45, maximum 100, thumbSize 10 gives 180*45/90 = 90. Position 90 gives 180,
      // so the thumb then ends exactly at 200.
      double pxThumb = getThumbPixelSize();

      // the scrollMaximum MUST contains the thumbSize, otherwise the thumb can exceed the pixelLength of the scrollBar. 
      // this is why we use scrollMaximum - thumbSize, to realy get the value we can scroll with
      if ( scrollMaximum - thumbSize <= 0 )
      {
        // When the thumb covers the whole range there is nowhere to move; this also avoids
        // dividing by zero or by a negative span.
        return 0;
      }
      return ( a_fSize - pxThumb ) * scrollPosition / ( scrollMaximum - thumbSize );
    }
  }
}
