using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.BaseLayoutEngine
{
  /// <summary>
  /// A table of cells: each child names its cell with the attached row and column. A row is as
  /// high as its highest child, a column as wide as its widest; grid lines of the given brushes
  /// and thicknesses run between the rows and columns. rowCount and columnCount give the least
  /// size of the table; children further out widen it.
  /// </summary>
  public class CTablePanel : Panel
  {
    public static readonly DependencyProperty rowProperty = DependencyProperty.RegisterAttached( "row", typeof( int ), typeof( CTablePanel ),
      new FrameworkPropertyMetadata( 0, FrameworkPropertyMetadataOptions.AffectsParentMeasure ) );
    public static readonly DependencyProperty columnProperty = DependencyProperty.RegisterAttached( "column", typeof( int ), typeof( CTablePanel ),
      new FrameworkPropertyMetadata( 0, FrameworkPropertyMetadataOptions.AffectsParentMeasure ) );
    public static readonly DependencyProperty rowCountProperty = DependencyProperty.Register( "rowCount", typeof( int ), typeof( CTablePanel ),
      new FrameworkPropertyMetadata( 0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
    public static readonly DependencyProperty columnCountProperty = DependencyProperty.Register( "columnCount", typeof( int ), typeof( CTablePanel ),
      new FrameworkPropertyMetadata( 0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
    public static readonly DependencyProperty rowGridBrushProperty = DependencyProperty.Register( "rowGridBrush", typeof( Brush ), typeof( CTablePanel ),
      new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsRender ) );
    public static readonly DependencyProperty columnGridBrushProperty = DependencyProperty.Register( "columnGridBrush", typeof( Brush ), typeof( CTablePanel ),
      new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsRender ) );
    public static readonly DependencyProperty rowGridThicknessProperty = DependencyProperty.Register( "rowGridThickness", typeof( double ), typeof( CTablePanel ),
      new FrameworkPropertyMetadata( 0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender ) );
    public static readonly DependencyProperty columnGridThicknessProperty = DependencyProperty.Register( "columnGridThickness", typeof( double ), typeof( CTablePanel ),
      new FrameworkPropertyMetadata( 0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender ) );

    private double[] m_fRowHeights = new double[0];
    private double[] m_fColumnWidths = new double[0];

    public static int getRow( UIElement a_element ) { return (int)a_element.GetValue( rowProperty ); }
    public static void setRow( UIElement a_element, int a_nRow ) { a_element.SetValue( rowProperty, a_nRow ); }
    public static int getColumn( UIElement a_element ) { return (int)a_element.GetValue( columnProperty ); }
    public static void setColumn( UIElement a_element, int a_nColumn ) { a_element.SetValue( columnProperty, a_nColumn ); }

    public int rowCount { get { return (int)GetValue( rowCountProperty ); } set { SetValue( rowCountProperty, value ); } }
    public int columnCount { get { return (int)GetValue( columnCountProperty ); } set { SetValue( columnCountProperty, value ); } }
    public Brush rowGridBrush { get { return (Brush)GetValue( rowGridBrushProperty ); } set { SetValue( rowGridBrushProperty, value ); } }
    public Brush columnGridBrush { get { return (Brush)GetValue( columnGridBrushProperty ); } set { SetValue( columnGridBrushProperty, value ); } }
    public double rowGridThickness { get { return (double)GetValue( rowGridThicknessProperty ); } set { SetValue( rowGridThicknessProperty, value ); } }
    public double columnGridThickness { get { return (double)GetValue( columnGridThicknessProperty ); } set { SetValue( columnGridThicknessProperty, value ); } }

    protected override Size MeasureOverride( Size availableSize )
    {
      int nRows = Math.Max( 0, rowCount );
      int nColumns = Math.Max( 0, columnCount );
      foreach( UIElement child in InternalChildren )
      {
        nRows = Math.Max( nRows, Math.Max( 0, getRow( child ) ) + 1 );
        nColumns = Math.Max( nColumns, Math.Max( 0, getColumn( child ) ) + 1 );
      }

      m_fRowHeights = new double[nRows];
      m_fColumnWidths = new double[nColumns];
      foreach( UIElement child in InternalChildren )
      {
        child.Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );
        int nRow = Math.Max( 0, getRow( child ) );
        int nColumn = Math.Max( 0, getColumn( child ) );
        m_fRowHeights[nRow] = Math.Max( m_fRowHeights[nRow], child.DesiredSize.Height );
        m_fColumnWidths[nColumn] = Math.Max( m_fColumnWidths[nColumn], child.DesiredSize.Width );
      }

      return new Size( sum( m_fColumnWidths ) + Math.Max( 0, nColumns - 1 ) * columnGridThickness,
                       sum( m_fRowHeights ) + Math.Max( 0, nRows - 1 ) * rowGridThickness );
    }

    protected override Size ArrangeOverride( Size finalSize )
    {
      foreach( UIElement child in InternalChildren )
      {
        int nRow = Math.Min( Math.Max( 0, getRow( child ) ), m_fRowHeights.Length - 1 );
        int nColumn = Math.Min( Math.Max( 0, getColumn( child ) ), m_fColumnWidths.Length - 1 );
        if( nRow < 0 || nColumn < 0 )
          continue;
        child.Arrange( new Rect( getColumnLeft( nColumn ), getRowTop( nRow ), m_fColumnWidths[nColumn], m_fRowHeights[nRow] ) );
      }
      return finalSize;
    }

    protected override void OnRender( DrawingContext dc )
    {
      base.OnRender( dc );
      double fWidth = sum( m_fColumnWidths ) + Math.Max( 0, m_fColumnWidths.Length - 1 ) * columnGridThickness;
      double fHeight = sum( m_fRowHeights ) + Math.Max( 0, m_fRowHeights.Length - 1 ) * rowGridThickness;
      if( columnGridBrush != null && columnGridThickness > 0 )
      {
        for( int i = 1; i < m_fColumnWidths.Length; i++ )
          dc.DrawRectangle( columnGridBrush, null, new Rect( getColumnLeft( i ) - columnGridThickness, 0, columnGridThickness, fHeight ) );
      }
      if( rowGridBrush != null && rowGridThickness > 0 )
      {
        for( int i = 1; i < m_fRowHeights.Length; i++ )
          dc.DrawRectangle( rowGridBrush, null, new Rect( 0, getRowTop( i ) - rowGridThickness, fWidth, rowGridThickness ) );
      }
    }

    private double getColumnLeft( int a_nColumn )
    {
      double fLeft = 0;
      for( int i = 0; i < a_nColumn; i++ )
        fLeft += m_fColumnWidths[i] + columnGridThickness;
      return fLeft;
    }

    private double getRowTop( int a_nRow )
    {
      double fTop = 0;
      for( int i = 0; i < a_nRow; i++ )
        fTop += m_fRowHeights[i] + rowGridThickness;
      return fTop;
    }

    private static double sum( double[] a_fValues )
    {
      double fSum = 0;
      foreach( double f in a_fValues )
        fSum += f;
      return fSum;
    }
  }
}
