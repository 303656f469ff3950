using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// A horizontal axis below the plot area: the axis line at YMiddle, the scale labels below it
	/// and the title at the right end. The first x axis lies on the plot's bottom edge; further
	/// ones are stacked below it.
	/// </summary>
	public class CXAxe : CAxeBase
	{
		private const double TICK_SIZE = 5.0;
		private double m_fInnerLeft;
		private double m_fInnerRight;

		/// <summary>
		/// True keeps the rightmost label away from the axis title when a right y axis stands there.
		/// </summary>
		public bool avoidAxeTextCollision { get; set; }

		/// <summary>
		/// The y of the axis line in the axis.
		/// </summary>
		public double YMiddle
		{
			get { return TICK_SIZE; }
		}

		/// <summary>
		/// The height the axis needs: tick, label and title rows.
		/// </summary>
		public double measureHeight
		{
			get { return TICK_SIZE * 2 + 2 + createText("0").Height * 2; }
		}

		/// <summary>
		/// Narrows the plot area so that the first and last label fit inside the control, then lays
		/// the scales out for the resulting width. Called twice by the layout manager, so the
		/// narrowing can follow the labels' new widths.
		/// </summary>
		public void preArrangeSetInners(ref double a_fLeft, ref double a_fRight, double a_fWidth)
		{
			double fHalfLabel = getLongestScaleWidth(Math.Max(1, axeCore.currentScalesCount)) / 2 + 2;
			a_fLeft = Math.Max(a_fLeft, fHalfLabel);
			double fRightRoom = fHalfLabel;
			if (avoidAxeTextCollision)
				fRightRoom += createText(axeTitle).Width;
			a_fRight = Math.Min(a_fRight, a_fWidth - fRightRoom);
			if (a_fRight < a_fLeft)
				a_fRight = a_fLeft;

			m_fInnerLeft = a_fLeft;
			m_fInnerRight = a_fRight;
			double fLabelWidth = getLongestScaleWidth(Math.Max(1, axeCore.currentScalesCount)) + 4;
			int nMaxScales = Math.Max(1, (int)((a_fRight - a_fLeft) / (fLabelWidth * SCALE_SPACING / 1.5)));
			axeCore.calculateCurrentScale(nMaxScales, true);
		}

		protected double convertValueToScreenValueInternal(double a_fValue)
		{
			return m_fInnerLeft + axeCore.convertValueToScreenValue(a_fValue, m_fInnerRight - m_fInnerLeft);
		}

		protected override Size MeasureOverride(Size constraint)
		{
			return new Size(0.0, measureHeight);
		}

		protected override void OnRender(DrawingContext a_drawingContext)
		{
			Pen pen = new Pen(Foreground, 1);
			a_drawingContext.DrawLine(pen, new Point(m_fInnerLeft, YMiddle), new Point(m_fInnerRight + TICK_SIZE, YMiddle));
			if (isArrowVisible)
			{
				a_drawingContext.DrawLine(pen, new Point(m_fInnerRight + TICK_SIZE, YMiddle), new Point(m_fInnerRight - 1, YMiddle - 3));
				a_drawingContext.DrawLine(pen, new Point(m_fInnerRight + TICK_SIZE, YMiddle), new Point(m_fInnerRight - 1, YMiddle + 3));
			}
			double fLabelTop = YMiddle + TICK_SIZE + 2;
			foreach (double fScale in axeCore.calculatedScales)
			{
				double fX = convertValueToScreenValueInternal(fScale);
				a_drawingContext.DrawLine(pen, new Point(fX, YMiddle - TICK_SIZE), new Point(fX, YMiddle + TICK_SIZE));
				FormattedText text = createText(axeCore.getScaleNumberString(fScale));
				a_drawingContext.DrawText(text, new Point(fX - text.Width / 2, fLabelTop));
			}
			FormattedText title = createText(axeTitle);
			a_drawingContext.DrawText(title, new Point(Math.Max(0.0, m_fInnerRight - title.Width), fLabelTop + title.Height));
		}
	}
}
