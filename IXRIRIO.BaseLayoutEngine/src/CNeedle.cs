using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.BaseLayoutEngine
{
  /// <summary>
  /// A round gauge: the dial image (its point imageCenterX/Y laid on centerX/Y), the scale arcs at
  /// innerRadius and outerRadius, large and small ticks, and a needle from the centre that points
  /// at currentValue. Angles are in degrees, clockwise from the positive x axis; minValue lies at
  /// startAngle and maxValue at endAngle.
  /// </summary>
  public class CNeedle : FrameworkElement
  {
    private const FrameworkPropertyMetadataOptions RENDER = FrameworkPropertyMetadataOptions.AffectsRender;
    private const FrameworkPropertyMetadataOptions LAYOUT = FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender;

    public static readonly DependencyProperty imageSourceProperty = register( "imageSource", typeof( ImageSource ), null, LAYOUT );
    public static readonly DependencyProperty centerXProperty = register( "centerX", typeof( double ), 50.0, LAYOUT );
    public static readonly DependencyProperty centerYProperty = register( "centerY", typeof( double ), 50.0, LAYOUT );
    public static readonly DependencyProperty imageCenterXProperty = register( "imageCenterX", typeof( double ), 0.0, LAYOUT );
    public static readonly DependencyProperty imageCenterYProperty = register( "imageCenterY", typeof( double ), 0.0, LAYOUT );
    public static readonly DependencyProperty innerRadiusProperty = register( "innerRadius", typeof( double ), 0.0, LAYOUT );
    public static readonly DependencyProperty outerRadiusProperty = register( "outerRadius", typeof( double ), 50.0, LAYOUT );
    public static readonly DependencyProperty innerRadiusBrushProperty = register( "innerRadiusBrush", typeof( Brush ), null, RENDER );
    public static readonly DependencyProperty outerRadiusBrushProperty = register( "outerRadiusBrush", typeof( Brush ), null, RENDER );
    public static readonly DependencyProperty needleShrinkFactorProperty = register( "needleShrinkFactor", typeof( double ), 1.0, RENDER );
    public static readonly DependencyProperty needleStrokeProperty = register( "needleStroke", typeof( Brush ), Brushes.Red, RENDER );
    public static readonly DependencyProperty needleStrokeThicknessProperty = register( "needleStrokeThickness", typeof( double ), 2.0, RENDER );
    public static readonly DependencyProperty startAngleProperty = register( "startAngle", typeof( double ), 135.0, RENDER );
    public static readonly DependencyProperty endAngleProperty = register( "endAngle", typeof( double ), 405.0, RENDER );
    public static readonly DependencyProperty minValueProperty = register( "minValue", typeof( double ), 0.0, RENDER );
    public static readonly DependencyProperty maxValueProperty = register( "maxValue", typeof( double ), 100.0, RENDER );
    public static readonly DependencyProperty currentValueProperty = register( "currentValue", typeof( double ), 0.0, RENDER );
    public static readonly DependencyProperty limitCurrentValueOnMinMaxProperty = register( "limitCurrentValueOnMinMax", typeof( bool ), true, RENDER );
    public static readonly DependencyProperty largeScaleCountProperty = register( "largeScaleCount", typeof( int ), 0, RENDER );
    public static readonly DependencyProperty largeScaleShrinkFactorProperty = register( "largeScaleShrinkFactor", typeof( double ), 0.85, RENDER );
    public static readonly DependencyProperty smallScaleInnerCountProperty = register( "smallScaleInnerCount", typeof( int ), 0, RENDER );
    public static readonly DependencyProperty smallScaleShrinkFactorProperty = register( "smallScaleShrinkFactor", typeof( double ), 0.92, RENDER );

    private static DependencyProperty register( string a_strName, Type a_type, object a_defaultValue, FrameworkPropertyMetadataOptions a_options )
    {
      return DependencyProperty.Register( a_strName, a_type, typeof( CNeedle ), new FrameworkPropertyMetadata( a_defaultValue, a_options ) );
    }

    public ImageSource imageSource { get { return (ImageSource)GetValue( imageSourceProperty ); } set { SetValue( imageSourceProperty, value ); } }
    public double centerX { get { return (double)GetValue( centerXProperty ); } set { SetValue( centerXProperty, value ); } }
    public double centerY { get { return (double)GetValue( centerYProperty ); } set { SetValue( centerYProperty, value ); } }
    public double imageCenterX { get { return (double)GetValue( imageCenterXProperty ); } set { SetValue( imageCenterXProperty, value ); } }
    public double imageCenterY { get { return (double)GetValue( imageCenterYProperty ); } set { SetValue( imageCenterYProperty, value ); } }
    public double innerRadius { get { return (double)GetValue( innerRadiusProperty ); } set { SetValue( innerRadiusProperty, value ); } }
    public double outerRadius { get { return (double)GetValue( outerRadiusProperty ); } set { SetValue( outerRadiusProperty, value ); } }
    public Brush innerRadiusBrush { get { return (Brush)GetValue( innerRadiusBrushProperty ); } set { SetValue( innerRadiusBrushProperty, value ); } }
    public Brush outerRadiusBrush { get { return (Brush)GetValue( outerRadiusBrushProperty ); } set { SetValue( outerRadiusBrushProperty, value ); } }
    public double needleShrinkFactor { get { return (double)GetValue( needleShrinkFactorProperty ); } set { SetValue( needleShrinkFactorProperty, value ); } }
    public Brush needleStroke { get { return (Brush)GetValue( needleStrokeProperty ); } set { SetValue( needleStrokeProperty, value ); } }
    public double needleStrokeThickness { get { return (double)GetValue( needleStrokeThicknessProperty ); } set { SetValue( needleStrokeThicknessProperty, value ); } }
    public double startAngle { get { return (double)GetValue( startAngleProperty ); } set { SetValue( startAngleProperty, value ); } }
    public double endAngle { get { return (double)GetValue( endAngleProperty ); } set { SetValue( endAngleProperty, value ); } }
    public double minValue { get { return (double)GetValue( minValueProperty ); } set { SetValue( minValueProperty, value ); } }
    public double maxValue { get { return (double)GetValue( maxValueProperty ); } set { SetValue( maxValueProperty, value ); } }
    public double currentValue { get { return (double)GetValue( currentValueProperty ); } set { SetValue( currentValueProperty, value ); } }
    public bool limitCurrentValueOnMinMax { get { return (bool)GetValue( limitCurrentValueOnMinMaxProperty ); } set { SetValue( limitCurrentValueOnMinMaxProperty, value ); } }
    public int largeScaleCount { get { return (int)GetValue( largeScaleCountProperty ); } set { SetValue( largeScaleCountProperty, value ); } }
    public double largeScaleShrinkFactor { get { return (double)GetValue( largeScaleShrinkFactorProperty ); } set { SetValue( largeScaleShrinkFactorProperty, value ); } }
    public int smallScaleInnerCount { get { return (int)GetValue( smallScaleInnerCountProperty ); } set { SetValue( smallScaleInnerCountProperty, value ); } }
    public double smallScaleShrinkFactor { get { return (double)GetValue( smallScaleShrinkFactorProperty ); } set { SetValue( smallScaleShrinkFactorProperty, value ); } }

    /// <summary>
    /// Large enough for the dial image and the outer circle.
    /// </summary>
    protected override Size MeasureOverride( Size availableSize )
    {
      double fWidth = centerX + outerRadius;
      double fHeight = centerY + outerRadius;
      if( imageSource != null )
      {
        fWidth = Math.Max( fWidth, centerX - imageCenterX + imageSource.Width );
        fHeight = Math.Max( fHeight, centerY - imageCenterY + imageSource.Height );
      }
      return new Size( fWidth, fHeight );
    }

    protected override void OnRender( DrawingContext dc )
    {
      Point center = new Point( centerX, centerY );
      if( imageSource != null )
        dc.DrawImage( imageSource, new Rect( centerX - imageCenterX, centerY - imageCenterY, imageSource.Width, imageSource.Height ) );

      if( innerRadiusBrush != null && innerRadius > 0 )
        drawArc( dc, new Pen( innerRadiusBrush, 1 ), center, innerRadius );
      if( outerRadiusBrush != null && outerRadius > 0 )
        drawArc( dc, new Pen( outerRadiusBrush, 1 ), center, outerRadius );

      Brush scaleBrush = outerRadiusBrush ?? needleStroke;
      if( largeScaleCount > 1 && scaleBrush != null )
      {
        Pen largePen = new Pen( scaleBrush, 2 );
        Pen smallPen = new Pen( scaleBrush, 1 );
        int nSteps = largeScaleCount - 1;
        for( int i = 0; i <= nSteps; i++ )
        {
          double fAngle = startAngle + ( endAngle - startAngle ) * i / nSteps;
          dc.DrawLine( largePen, pointAt( center, fAngle, outerRadius * largeScaleShrinkFactor ), pointAt( center, fAngle, outerRadius ) );
          if( i == nSteps )
            break;
          for( int j = 1; j <= smallScaleInnerCount; j++ )
          {
            double fSmallAngle = fAngle + ( endAngle - startAngle ) / nSteps * j / ( smallScaleInnerCount + 1 );
            dc.DrawLine( smallPen, pointAt( center, fSmallAngle, outerRadius * smallScaleShrinkFactor ), pointAt( center, fSmallAngle, outerRadius ) );
          }
        }
      }

      if( needleStroke != null )
        dc.DrawLine( new Pen( needleStroke, needleStrokeThickness ) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round },
          center, pointAt( center, getValueAngle(), outerRadius * needleShrinkFactor ) );
    }

    /// <summary>
    /// The needle's angle for currentValue, kept between startAngle and endAngle when
    /// limitCurrentValueOnMinMax is set.
    /// </summary>
    private double getValueAngle()
    {
      double fRange = maxValue - minValue;
      double fPart = fRange == 0 ? 0 : ( currentValue - minValue ) / fRange;
      if( limitCurrentValueOnMinMax )
        fPart = Math.Max( 0.0, Math.Min( 1.0, fPart ) );
      return startAngle + ( endAngle - startAngle ) * fPart;
    }

    private void drawArc( DrawingContext dc, Pen a_pen, Point a_center, double a_fRadius )
    {
      double fSweep = endAngle - startAngle;
      if( Math.Abs( fSweep ) >= 360 )
      {
        dc.DrawEllipse( null, a_pen, a_center, a_fRadius, a_fRadius );
        return;
      }
      StreamGeometry geometry = new StreamGeometry();
      using( StreamGeometryContext context = geometry.Open() )
      {
        context.BeginFigure( pointAt( a_center, startAngle, a_fRadius ), false, false );
        context.ArcTo( pointAt( a_center, endAngle, a_fRadius ), new Size( a_fRadius, a_fRadius ), 0, Math.Abs( fSweep ) > 180,
          fSweep > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, false );
      }
      geometry.Freeze();
      dc.DrawGeometry( null, a_pen, geometry );
    }

    private static Point pointAt( Point a_center, double a_fAngle, double a_fRadius )
    {
      double fRadians = a_fAngle * Math.PI / 180.0;
      return new Point( a_center.X + a_fRadius * Math.Cos( fRadians ), a_center.Y + a_fRadius * Math.Sin( fRadians ) );
    }
  }
}
