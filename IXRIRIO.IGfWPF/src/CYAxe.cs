using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
	public enum TYAxePlacement
	{
		Left,
		Right
	}

	/// <summary>
	/// A vertical axis beside the plot area: the axis line at XMiddle, the title above the plot,
	/// the scale labels on the outer side. The layout manager gives it its height with
	/// preArrangeSetHeight and then places it so that innerTop meets the top of the plot area.
	/// </summary>
	public class CYAxe : CAxeBase
	{
		public static readonly DependencyProperty yAxePlacementProperty = DependencyProperty.Register("yAxePlacement", typeof(TYAxePlacement),
			typeof(CYAxe), new FrameworkPropertyMetadata(TYAxePlacement.Left, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender));

		private const double TICK_SIZE = 5.0;
		private Size m_arrangeSize;
		private double m_fInnerBottom;

		public CYAxe()
		{
			// Values grow upwards, the screen coordinates downwards.
			axeCore.inverseScreenDirection = true;
		}

		public TYAxePlacement yAxePlacement
		{
			get { return (TYAxePlacement)GetValue(yAxePlacementProperty); }
			set { SetValue(yAxePlacementProperty, value); }
		}

		/// <summary>
		/// True for the axis next to the plot area on its side; the others stand further out.
		/// </summary>
		public bool isInner { get; set; }

		/// <summary>
		/// The size the axis takes, known after preArrangeSetHeight.
		/// </summary>
		public Size arrangeSize
		{
			get { return m_arrangeSize; }
		}

		/// <summary>
		/// The x of the axis line in the axis: right edge for a left axis, left edge for a right one.
		/// </summary>
		public double XMiddle
		{
			get { return yAxePlacement == TYAxePlacement.Left ? m_arrangeSize.Width : 0.0; }
		}

		/// <summary>
		/// The room above the plot area: the title and the arrow.
		/// </summary>
		public double innerTop
		{
			get { return createText(axeTitle).Height + TICK_SIZE * 2; }
		}

		/// <summary>
		/// The y of the plot area's bottom in the axis.
		/// </summary>
		public double innerBottom
		{
			get { return m_fInnerBottom; }
		}

		/// <summary>
		/// The room below the plot area for the lowest label's lower half.
		/// </summary>
		public double bottomSpace
		{
			get { return createText("0").Height / 2; }
		}

		/// <summary>
		/// Lays the scales out for the given total height and fixes the size of the axis.
		/// </summary>
		public void preArrangeSetHeight(double a_fHeight)
		{
			m_fInnerBottom = Math.Max(innerTop, a_fHeight - bottomSpace);
			int nScales = scale(m_fInnerBottom - innerTop, true);
			m_arrangeSize = new Size(calcutateWidth(nScales), Math.Max(0.0, a_fHeight));
		}

		protected double convertValueToScreenValueInternal(double a_fValue)
		{
			return innerTop + axeCore.convertValueToScreenValue(a_fValue, m_fInnerBottom - innerTop);
		}

		/// <summary>
		/// Calculates the scales for a plot area of the given height, one label height apart at
		/// least, and returns their number.
		/// </summary>
		protected virtual int scale(double a_fHeight, bool a_bApplyScales)
		{
			int nMaxScales = Math.Max(1, (int)(a_fHeight / (createText("0").Height * SCALE_SPACING)));
			if (a_bApplyScales)
			{
				axeCore.calculateCurrentScale(nMaxScales, true);
				return axeCore.currentScalesCount;
			}
			int nFractionNr, nScalesCount;
			axeCore.calculateScale(Math.Min(nMaxScales, axeCore.maxScalesCount), axeCore.currentRange, out nFractionNr, out nScalesCount);
			return nScalesCount + 1;
		}

		/// <summary>
		/// The width for the widest label with tick and gaps, and at least the title's width.
		/// </summary>
		protected virtual double calcutateWidth(int nMaxScaleCount)
		{
			double fWidth = 2 * TICK_SIZE + 4 + getLongestScaleWidth(Math.Max(1, nMaxScaleCount));
			return Math.Max(fWidth, createText(axeTitle).Width + 4);
		}

		protected virtual void renderScales(DrawingContext a_drawingContext)
		{
			Pen pen = new Pen(Foreground, 1);
			foreach (double fScale in axeCore.calculatedScales)
			{
				double fY = convertValueToScreenValueInternal(fScale);
				a_drawingContext.DrawLine(pen, new Point(XMiddle - TICK_SIZE, fY), new Point(XMiddle + TICK_SIZE, fY));
				FormattedText text = createText(axeCore.getScaleNumberString(fScale));
				double fX = yAxePlacement == TYAxePlacement.Left ? XMiddle - TICK_SIZE - 2 - text.Width : XMiddle + TICK_SIZE + 2;
				a_drawingContext.DrawText(text, new Point(fX, fY - text.Height / 2));
			}
		}

		protected override Size MeasureOverride(Size constraint)
		{
			return new Size(m_arrangeSize.Width, 0.0);
		}

		protected override void OnRender(DrawingContext a_drawingContext)
		{
			Pen pen = new Pen(Foreground, 1);
			a_drawingContext.DrawLine(pen, new Point(XMiddle, TICK_SIZE), new Point(XMiddle, m_fInnerBottom));
			if (isArrowVisible)
			{
				a_drawingContext.DrawLine(pen, new Point(XMiddle, TICK_SIZE), new Point(XMiddle - 3, TICK_SIZE + 6));
				a_drawingContext.DrawLine(pen, new Point(XMiddle, TICK_SIZE), new Point(XMiddle + 3, TICK_SIZE + 6));
			}
			FormattedText title = createText(axeTitle);
			double fTitleX = yAxePlacement == TYAxePlacement.Left ? XMiddle - TICK_SIZE - title.Width : XMiddle + TICK_SIZE;
			a_drawingContext.DrawText(title, new Point(Math.Max(0.0, fTitleX), 0.0));
			renderScales(a_drawingContext);
		}
	}
}
