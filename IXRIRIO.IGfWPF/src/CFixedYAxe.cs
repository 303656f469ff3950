using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.IGfAllBase;
using System.Linq;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// A axe defined by a fixed range of elements forming a Y-Axe, 
	/// </summary>
	public class CFixedYAxe : CYAxe
	{
		/// <summary>
		/// Registration of dependency property "rangeStrings".
		/// </summary>
		public static readonly DependencyProperty rangeStringsProperty;

		private List<double> m_fScalesScreenY;

		static CFixedYAxe()
		{
			// Declared as bool, so rangeStrings only switches between labels placed on the step
			// lines and labels centred in the band between two steps. Any change re-runs measure,
			// arrange and render, because it changes the number of scales built and where their
			// labels go.
			rangeStringsProperty = DependencyProperty.Register("rangeStrings", typeof(bool),
				typeof(CFixedYAxe),
				new FrameworkPropertyMetadata(false,
					FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

		}

		/// <summary>
		/// "rangeStrings" property accessor.
		/// </summary>
		public bool rangeStrings
		{
			get { return (bool)GetValue(rangeStringsProperty); }
			set { SetValue(rangeStringsProperty, value); }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IXRIRIO.IGfWPF.CFixedYAxe"/> class.
		/// </summary>
		/// <param name="a_strItems">A_str items.</param>
		/// <param name="a_fStepWidth">A_f step width.</param>
		public CFixedYAxe(string[] a_strItems, double a_fStepWidth)
		{
			// The axis core is built from the item list and step width given here. The stepWidth
			// property below casts pureAxeCore to CPureFixedAxeCore, so a core of any other type
			// fails on first layout.
			axeCore = CAxeCore.createFromIAxeCore(new CPureFixedAxeCore (a_strItems, a_fStepWidth));
			// Items count from the top of the panel down, so the screen direction is inverted. The
			// two other constructors keep whatever direction their core already has.
			axeCore.inverseScreenDirection = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IXRIRIO.IGfWPF.CFixedYAxe"/> class.
		/// </summary>
		/// <param name="a_axeCore">A_axe core.</param>
		public CFixedYAxe(CAxeCore a_axeCore) {
			axeCore = a_axeCore;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IXRIRIO.IGfWPF.CFixedYAxe"/> class.
		/// </summary>
		/// <param name="a_pureAxeCure">A_pure axe cure.</param>
		public CFixedYAxe(CPureFixedAxeCore a_pureAxeCure) {
			axeCore = CAxeCore.createFromIAxeCore(a_pureAxeCure);
		}

		/// <summary>
		/// Gets the step width.
		/// </summary>
		/// <value>The step width.</value>
		private double stepWidth { 
			get {
				// Throws InvalidCastException if the core passed to the CAxeCore constructor does
				// not wrap a CPureFixedAxeCore.
				return ((CPureFixedAxeCore)axeCore.pureAxeCore).stepWidth;
			}
		}
		
		/// <summary>
		/// Uses the current axe min and max values and computes a list of scale
		/// values in steps of the step width, spreading the elements evenly
		/// over the window/panel height.
		/// </summary>
		/// <param name="a_fHeight">Height of the window/panel.</param>
		/// <param name="a_bApplyScales">SHould the calculated new scales eb activated in axeCore.</param>
		/// <returns>Returns the number of scales calculated as new precisition marker.</returns>
		protected override int scale(double a_fHeight, bool a_bApplyScales)
		{
			// round to the number in steps of stepWidth that is greater or equal to min
			int indexOfStartElement = (int)Math.Ceiling(axeCore.currentMin / stepWidth);

			// number of elements to show
			int elementCount = (int)Math.Ceiling (axeCore.currentMax / stepWidth - indexOfStartElement);

			// elementCount is only a capacity hint here. The loop below can add more entries than
			// this and stops on screen distance, not on this count.
			var calculatedScales = new List<double> (elementCount);
			var calculatedScalesScreenY = new List<Double> (elementCount);

			// The first scale is the smallest multiple of stepWidth at or above currentMin. For
			// example, currentMin 0.3 with stepWidth 1 starts at 1.
			calculatedScales.Add(indexOfStartElement * stepWidth);

			// The returned size is discarded.
			getScaleSize(indexOfStartElement);
			// Screen positions run from 0 at the top and grow by a_fHeight / elementCount per
			// step. For example, height 200 with 4 elements gives 0, 50, 100, 150, 200.
			calculatedScalesScreenY.Add(0.0D);

			// The do/while always adds at least one scale after the start value, so the result has
			// two entries or more. If elementCount is 0, the step becomes infinite and the loop
			// ends after one pass.
			int nIndex = 0;
			do
			{
				nIndex++;
 
				// in steps of 1 (since we only wish to show integer numbers)
				calculatedScales.Add((int)(calculatedScales[nIndex-1] + stepWidth));

				getScaleSize(calculatedScales[calculatedScales.Count - 1]);
				// Each position is added to the previous one, so rounding accumulates down the
				// axis. The loop ends when the remaining height falls to currentPrecition or
				// below.
				calculatedScalesScreenY.Add(calculatedScalesScreenY[nIndex-1] + a_fHeight / elementCount);

				// let'S use a transparent range around (0..side can be used etc...)
				if (rangeStrings && nIndex == elementCount - 1)
					break;

			} while (a_fHeight - calculatedScalesScreenY[nIndex] > axeCore.currentPrecition);


			// Measure-only passes (a_bApplyScales false) still return the count, so the layout can
			// compare scale counts without changing the axis.
			if (a_bApplyScales)
			{
				axeCore.applyNewScaleListIfDifferent (calculatedScales);
				m_fScalesScreenY = calculatedScalesScreenY;
			}
			
				// The count is reported as the new precision marker and is used by the layout
				// manager's isotrope pass.
				return calculatedScales.Count;
		}

		/// <summary>
		/// Caluclates the width of the Y-Axis.
		/// </summary>
		/// <returns>The width.</returns>
		/// <param name="nMaxScaleCount">N max scale count.</param>
		protected override double calcutateWidth(int nMaxScaleCount)
		{
			// The width must fit the widest scale label or item, with 10 px on the left and 4 px
			// on the right, and must be at least the title width plus 4.
			Typeface typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);
			double width = 0.0;
			// create a string which has maxiumum width (zeros) in the used font
			if (keepScalesSmall)
			{
				double dblCurScaleValue = axeCore.currentMin;
				do
				{
					FormattedText formattedText = new CFormattedTextEx(this,
						axeCore.getScaleNumberString(dblCurScaleValue),
						CultureInfo.InvariantCulture,
						FlowDirection.LeftToRight,
						typeface,
						FontSize,
						this.Foreground);
					// For example, a label 30 px wide gives a width of 44.
					width = Math.Max(width, 10 + formattedText.Width + 4);

					// This walks from currentMin in stepWidth steps up to currentMax plus
					// currentPrecition, so the last value is measured even when floating-point
					// error leaves it a little short.
					dblCurScaleValue += stepWidth;
				}
				while (dblCurScaleValue < axeCore.currentMax + axeCore.currentPrecition);
			}
			else
			{
				// Without keepScalesSmall every item string is measured, whatever the current
				// range, so the width stays constant while the user scrolls or zooms.
				foreach (string item in ((CPureFixedAxeCore)axeCore.pureAxeCore).items)
				{
					// create a string which has maxiumum width (zeros) in the used font
					FormattedText formattedText = new CFormattedTextEx(this,
						item,
						CultureInfo.InvariantCulture,
						FlowDirection.LeftToRight,
						typeface,
						FontSize,
						this.Foreground);
					width = Math.Max(width, 10 + formattedText.Width + 4);
				}
			}

			FormattedText formattedTextTitle = new CFormattedTextEx(this,
				axeTitle,
				CultureInfo.InvariantCulture,
				FlowDirection.LeftToRight,
				typeface, FontSize,
				this.Foreground);
			// The title only needs 4 px of padding, with no 10 px tick margin.
			width = Math.Max(width, formattedTextTitle.Width + 4);


			return width;
		}

		/// <summary>
		/// Calculates the size for the scale string. The dependency properties setting
		/// for this string are completely ignored.
		/// </summary>
		/// <param name="a_fScaleValue">The scale value to show.</param>
		/// <returns>The visual size needed for the scale string []px.</returns>
		private Size getScaleSize(double a_fScaleValue)
		{
			Typeface typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);

			FormattedText formattedText = new CFormattedTextEx(this,
				axeCore.getScaleNumberString(a_fScaleValue),
				CultureInfo.InvariantCulture,
				FlowDirection.LeftToRight,
				typeface,
				FontSize,
				this.Foreground);

			// 4 px of padding is added to the text width, the same as the label padding in
			// calcutateWidth.
			return new Size(formattedText.Width + 4, formattedText.Height);
		}


		/// <summary>
		/// Renders the scale strings and the axe using the current calculated scale values.
		/// </summary>
		/// <param name="a_drawingContext">The current drawing context.</param>
		protected override void renderScales(DrawingContext a_drawingContext)
		{
			Pen blackPen = new Pen(this.Foreground, 1);
			Typeface typeface = new Typeface (FontFamily, FontStyle, FontWeight, FontStretch);
			// Scales are drawn top-down in list order. Each drawn label lowers this bound, and a
			// later label is skipped when its bottom would reach past it, so labels never overlap.
			double currentUpperBound = double.MaxValue;
			for (int i = 0; i < axeCore.calculatedScales.Count; i++) {
				double dblCurScaleValue = axeCore.calculatedScales[i];
				// A scale that maps above innerTop by more than the precision gets neither tick
				// nor label.
				double dblCurScaleYScreen = convertValueToScreenValueInternal(dblCurScaleValue);

				// for values that are smaller than top+border do not paint scale (has already been painted) (including scales for df1)
				if (dblCurScaleYScreen > innerTop - axeCore.currentPrecition) {
					// vertical connectors
					a_drawingContext.DrawLine (blackPen, new Point (XMiddle - 5, dblCurScaleYScreen), new Point (XMiddle + 5, dblCurScaleYScreen));

					FormattedText formattedText = new CFormattedTextEx (this,
						                             axeCore.getScaleNumberString (dblCurScaleValue),
						                             CultureInfo.InvariantCulture,
						                             FlowDirection.LeftToRight,
						                             typeface, FontSize,
						                             Foreground);

					// Apply text size related adaption of text position
					double xPos = XMiddle - 5 - 2 - formattedText.Width;
					// Labels sit to the left of the 10 px tick by default and move to its right
					// for right-placed axes, with a 2 px gap either way.
					if (yAxePlacement == TYAxePlacement.Right) {
						xPos = XMiddle + 2 + 5;
					}
					Point pnt = new Point (xPos, dblCurScaleYScreen - formattedText.Height / 2);
					
					double heightAdjust=0;
					if (rangeStrings){
						// In range mode the label is raised by half a band so it is centred
						// between two tick lines. For example, an inner height of 300 with 6
						// scales shifts it 25 px up.
						heightAdjust = (innerBottom - innerTop) / axeCore.calculatedScales.Count / 2;
						// make the new postion for the string
						pnt.Y -= heightAdjust;
					}
					// if there is a string conflict use the current string with a higher scale value
					// avoids crash because of difference between originally rounded axeCore.calculatedScales[] 
					// and this one
					if (formattedText.Height + pnt.Y < currentUpperBound) {
						a_drawingContext.DrawText (formattedText, pnt);
						// 2 px of spacing is kept above the label just drawn.
						currentUpperBound = pnt.Y - 2;
					}
				}
			}
		}
}
}
