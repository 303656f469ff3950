using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// A graph of the points of its data core, joined by a line in the graph's dash style and
	/// marked in its draw point style. An invisible point breaks the line.
	/// </summary>
	public class CPointLineGraph : CLineGraph
	{
		public static readonly DependencyProperty drawPointStyleProperty = DependencyProperty.Register("drawPointStyle", typeof(TDrawPointStyles),
			typeof(CPointLineGraph), new FrameworkPropertyMetadata(TDrawPointStyles.None, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty drawPointColorProperty = DependencyProperty.Register("drawPointColor", typeof(Color),
			typeof(CPointLineGraph), new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.AffectsRender));

		private const double POINT_SIZE = 3.0;
		private IGfDataCore m_dataCore;

		public CPointLineGraph()
		{
			dataCore = new CSimpleDataCore();
		}

		/// <summary>
		/// The points shown; several graphs may share one data core.
		/// </summary>
		public IGfDataCore dataCore
		{
			get { return m_dataCore; }
			set
			{
				if (m_dataCore != null)
					m_dataCore.dataUpdatedEvent -= dataCore_dataUpdatedEvent;
				m_dataCore = value;
				if (m_dataCore != null)
					m_dataCore.dataUpdatedEvent += dataCore_dataUpdatedEvent;
				invalidateRender();
			}
		}

		public TDrawPointStyles drawPointStyle
		{
			get { return (TDrawPointStyles)GetValue(drawPointStyleProperty); }
			set { SetValue(drawPointStyleProperty, value); }
		}

		public Color drawPointColor
		{
			get { return (Color)GetValue(drawPointColorProperty); }
			set { SetValue(drawPointColorProperty, value); }
		}

		/// <summary>
		/// Raised when the hosting graph control changes its language, so legend items translate
		/// again.
		/// </summary>
		public event EventHandler updateLanguageEvent;

		internal void onUpdateLanguage()
		{
			updateLanguageEvent?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Draws the data again after its points changed.
		/// </summary>
		public void dataUpdated()
		{
			invalidateRender();
		}

		private void dataCore_dataUpdatedEvent(object sender, EventArgs e)
		{
			if (CheckAccess())
				invalidateRender();
			else
				Dispatcher.BeginInvoke(new Action(invalidateRender));
		}

		/// <summary>
		/// The y values where the line between two visible neighbours crosses a_fX, points lying
		/// on a_fX included once.
		/// </summary>
		public override IList<double> getYs(double a_fX)
		{
			List<double> ys = new List<double>();
			IList<TGraphPoint> points = m_dataCore.graphPoints;
			for (int i = 0; i < points.Count; i++)
			{
				if (!points[i].isVisible)
					continue;
				if (points[i].x == a_fX)
				{
					ys.Add(points[i].y);
					continue;
				}
				if (i + 1 < points.Count && points[i + 1].isVisible && points[i + 1].x != a_fX
					&& Math.Min(points[i].x, points[i + 1].x) < a_fX && a_fX < Math.Max(points[i].x, points[i + 1].x))
				{
					double fPart = (a_fX - points[i].x) / (points[i + 1].x - points[i].x);
					ys.Add(points[i].y + fPart * (points[i + 1].y - points[i].y));
				}
			}
			return ys;
		}

		protected override void OnRender(DrawingContext a_drawingContext)
		{
			if (xAxeCore == null || yAxeCore == null || m_dataCore == null)
				return;

			a_drawingContext.PushClip(new RectangleGeometry(new Rect(RenderSize)));
			Pen linePen = new Pen(foreground, 1) { DashStyle = getDashStyleForTDashStyle(dashStyle) };
			Brush pointBrush = new SolidColorBrush(drawPointColor);
			Pen pointPen = new Pen(pointBrush, 1);
			bool bDrawLine = drawPointStyle != TDrawPointStyles.Point && drawPointStyle != TDrawPointStyles.Cross && drawPointStyle != TDrawPointStyles.PointAndCross;

			Point? lastPoint = null;
			foreach (TGraphPoint graphPoint in m_dataCore.graphPoints)
			{
				if (!graphPoint.isVisible)
				{
					lastPoint = null;
					continue;
				}
				Point point = new Point(xAxeCore.convertValueToScreenValue(graphPoint.x, ActualWidth), yAxeCore.convertValueToScreenValue(graphPoint.y, ActualHeight));
				if (bDrawLine && lastPoint.HasValue)
				{
					if (drawPointStyle == TDrawPointStyles.BrokenLine)
					{
						// A step: along x first, then to the new y.
						Point corner = new Point(point.X, lastPoint.Value.Y);
						a_drawingContext.DrawLine(linePen, lastPoint.Value, corner);
						a_drawingContext.DrawLine(linePen, corner, point);
					}
					else
					{
						a_drawingContext.DrawLine(linePen, lastPoint.Value, point);
					}
				}
				drawPoint(a_drawingContext, point, pointBrush, pointPen);
				lastPoint = point;
			}
			a_drawingContext.Pop();
			renderingOccured();
		}

		private void drawPoint(DrawingContext a_drawingContext, Point a_point, Brush a_brush, Pen a_pen)
		{
			double s = POINT_SIZE;
			switch (drawPointStyle)
			{
				case TDrawPointStyles.Point:
				case TDrawPointStyles.DPS_circle:
					a_drawingContext.DrawEllipse(a_brush, null, a_point, s, s);
					break;
				case TDrawPointStyles.DPS_rect:
					a_drawingContext.DrawRectangle(a_brush, null, new Rect(a_point.X - s, a_point.Y - s, 2 * s, 2 * s));
					break;
				case TDrawPointStyles.Cross:
				case TDrawPointStyles.DPS_x:
					a_drawingContext.DrawLine(a_pen, new Point(a_point.X - s, a_point.Y - s), new Point(a_point.X + s, a_point.Y + s));
					a_drawingContext.DrawLine(a_pen, new Point(a_point.X - s, a_point.Y + s), new Point(a_point.X + s, a_point.Y - s));
					break;
				case TDrawPointStyles.PointAndCross:
				case TDrawPointStyles.DPS_star:
					a_drawingContext.DrawEllipse(a_brush, null, a_point, s / 2, s / 2);
					a_drawingContext.DrawLine(a_pen, new Point(a_point.X - s, a_point.Y - s), new Point(a_point.X + s, a_point.Y + s));
					a_drawingContext.DrawLine(a_pen, new Point(a_point.X - s, a_point.Y + s), new Point(a_point.X + s, a_point.Y - s));
					if (drawPointStyle == TDrawPointStyles.DPS_star)
						a_drawingContext.DrawLine(a_pen, new Point(a_point.X, a_point.Y - s), new Point(a_point.X, a_point.Y + s));
					break;
				case TDrawPointStyles.DPS_plus:
					a_drawingContext.DrawLine(a_pen, new Point(a_point.X - s, a_point.Y), new Point(a_point.X + s, a_point.Y));
					a_drawingContext.DrawLine(a_pen, new Point(a_point.X, a_point.Y - s), new Point(a_point.X, a_point.Y + s));
					break;
				case TDrawPointStyles.DPS_diamond:
					drawPolygon(a_drawingContext, a_brush, new Point(a_point.X, a_point.Y - s), new Point(a_point.X + s, a_point.Y), new Point(a_point.X, a_point.Y + s), new Point(a_point.X - s, a_point.Y));
					break;
				case TDrawPointStyles.DPS_upTriangle:
					drawPolygon(a_drawingContext, a_brush, new Point(a_point.X, a_point.Y - s), new Point(a_point.X + s, a_point.Y + s), new Point(a_point.X - s, a_point.Y + s));
					break;
				case TDrawPointStyles.DPS_downTriangle:
					drawPolygon(a_drawingContext, a_brush, new Point(a_point.X, a_point.Y + s), new Point(a_point.X + s, a_point.Y - s), new Point(a_point.X - s, a_point.Y - s));
					break;
				case TDrawPointStyles.DPS_leftTriangle:
					drawPolygon(a_drawingContext, a_brush, new Point(a_point.X - s, a_point.Y), new Point(a_point.X + s, a_point.Y - s), new Point(a_point.X + s, a_point.Y + s));
					break;
				case TDrawPointStyles.DPS_rightTriangle:
					drawPolygon(a_drawingContext, a_brush, new Point(a_point.X + s, a_point.Y), new Point(a_point.X - s, a_point.Y - s), new Point(a_point.X - s, a_point.Y + s));
					break;
			}
		}

		private static void drawPolygon(DrawingContext a_drawingContext, Brush a_brush, params Point[] a_points)
		{
			StreamGeometry geometry = new StreamGeometry();
			using (StreamGeometryContext context = geometry.Open())
			{
				context.BeginFigure(a_points[0], true, true);
				for (int i = 1; i < a_points.Length; i++)
					context.LineTo(a_points[i], true, false);
			}
			geometry.Freeze();
			a_drawingContext.DrawGeometry(a_brush, null, geometry);
		}
	}

	/// <summary>
	/// A one-line legend entry: a sample of the graph's line and its name.
	/// </summary>
	public class CPointLineGraphSimpleLegendItem : System.Windows.Controls.StackPanel
	{
		public CPointLineGraphSimpleLegendItem(CPointLineGraph a_pointLineGraph)
		{
			Orientation = System.Windows.Controls.Orientation.Horizontal;
			System.Windows.Shapes.Line line = new System.Windows.Shapes.Line() { X1 = 0, Y1 = 8, X2 = 30, Y2 = 8, StrokeThickness = 1, VerticalAlignment = VerticalAlignment.Center };
			line.SetBinding(System.Windows.Shapes.Shape.StrokeProperty, new System.Windows.Data.Binding("foreground") { Source = a_pointLineGraph });
			System.Windows.Controls.TextBlock name = new System.Windows.Controls.TextBlock() { Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
			name.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("graphName") { Source = a_pointLineGraph });
			Children.Add(line);
			Children.Add(name);
		}
	}
}
