/*
 * Draws a horizontal bar gauge: a tick scale above a white plot area, a bar from baseValue to
 * Value with chevrons showing its direction, darker overflow segments where the bar passes min or
 * max, and red triangle markers, with name, short name and unit labels around it. ArrangeOverride
 * fixes the plot rectangle from the final size. OnRender reads that rectangle together with the
 * dependency properties, most of which request a re-render when they change. Any exception raised
 * while rendering, including the limit checks, is caught, and its text is painted in red in place
 * of the gauge.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.TrovisCommonTools3
{
    public class CBarGraph : FrameworkElement
    {
        public static readonly DependencyProperty nameProperty = DependencyProperty.Register("name", typeof(string), typeof(CBarGraph), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));
        public string name { get { return (string)GetValue(nameProperty); } set { SetValue(nameProperty, value); } }

        public static readonly DependencyProperty shortNameProperty = DependencyProperty.Register("shortName", typeof(string), typeof(CBarGraph), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));
        public string shortName { get { return (string)GetValue(shortNameProperty); } set { SetValue(shortNameProperty, value); } }

        public static readonly DependencyProperty unitProperty = DependencyProperty.Register("unit", typeof(string), typeof(CBarGraph), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));
        public string unit { get { return (string)GetValue(unitProperty); } set { SetValue(unitProperty, value); } }

        public static readonly DependencyProperty formatStringProperty = DependencyProperty.Register("formatString", typeof(string), typeof(CBarGraph), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));
        public string formatString { get { return (string)GetValue(formatStringProperty); } set { SetValue(formatStringProperty, value); } }

        /// <summary>
        /// Allowed range for the bar. The part of the bar outside min..max is drawn as a darker
        /// overflow segment, and OnRender requires minBar &lt;= min and max &lt;= maxBar.
        /// </summary>
        public static readonly DependencyProperty minProperty = DependencyProperty.Register("min", typeof(double), typeof(CBarGraph), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public double min { get { return (double)GetValue(minProperty); } set { SetValue(minProperty, value); } }
        public static readonly DependencyProperty maxProperty = DependencyProperty.Register("max", typeof(double), typeof(CBarGraph), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public double max { get { return (double)GetValue(maxProperty); } set { SetValue(maxProperty, value); } }

        /// <summary>
        /// Fill colour of the bar, while barColor2 colours its arrows; the overflow segments use
        /// both colours darkened.
        /// </summary>
        public static readonly DependencyProperty barColorProperty = DependencyProperty.Register("barColor", typeof(Color), typeof(CBarGraph), new FrameworkPropertyMetadata(Colors.Gray, FrameworkPropertyMetadataOptions.None));
        public Color barColor { get { return (Color)GetValue(barColorProperty); } set { SetValue(barColorProperty, value); } }

        public static readonly DependencyProperty barColor2Property = DependencyProperty.Register("barColor2", typeof(Color), typeof(CBarGraph), new FrameworkPropertyMetadata(Colors.Gray, FrameworkPropertyMetadataOptions.None));
        public Color barColor2 { get { return (Color)GetValue(barColor2Property); } set { SetValue(barColor2Property, value); } }

        /// <summary>
        /// Fixed end of the bar: the bar runs from here to Value and points right when Value &gt;=
        /// baseValue, otherwise left.
        /// </summary>
        public static readonly DependencyProperty baseValueProperty = DependencyProperty.Register("baseValue", typeof(double), typeof(CBarGraph), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public double baseValue { get { return (double)GetValue(baseValueProperty); } set { SetValue(baseValueProperty, value); } }

        /// <summary>
        /// Ends of the whole scale handed to CScale.calculateScale; the drawn scale runs from the
        /// first to the last value it returns.
        /// </summary>
        public static readonly DependencyProperty minBarProperty = DependencyProperty.Register("minBar", typeof(double), typeof(CBarGraph), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public double minBar { get { return (double)GetValue(minBarProperty); } set { SetValue(minBarProperty, value); } }
        public static readonly DependencyProperty maxBarProperty = DependencyProperty.Register("maxBar", typeof(double), typeof(CBarGraph), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public double maxBar { get { return (double)GetValue(maxBarProperty); } set { SetValue(maxBarProperty, value); } }

        /// <summary>
        /// Scale positions drawn as red triangles above the plot area; null means none, and values
        /// outside the drawn scale are skipped.
        /// </summary>
        public static readonly DependencyProperty markersProperty = DependencyProperty.Register("markers", typeof(double[]), typeof(CBarGraph), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public double[] markers { get { return (double[])GetValue(markersProperty); } set { SetValue(markersProperty, value); } }

        public static readonly DependencyProperty valueProperty = DependencyProperty.Register("Value", typeof(double), typeof(CBarGraph), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public double Value { get { return (double)GetValue(valueProperty); } set { SetValue(valueProperty, value); } }

        /// <summary>
        /// When non-empty, this text is centred in the plot area and no bar is drawn.
        /// </summary>
        public static readonly DependencyProperty valueTextProperty = DependencyProperty.Register("valueText", typeof(string), typeof(CBarGraph), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public string valueText { get { return (string)GetValue(valueTextProperty); } set { SetValue(valueTextProperty, value); } }

        /// <summary>
        /// Plot area in element coordinates, set in ArrangeOverride and read throughout OnRender.
        /// </summary>
        private Rect m_graphRect;

        /// <summary>
        /// Fills a strip with chevrons pointing right or left, starting at a_fXBasis and repeating
        /// toward the strip's far edge.
        /// </summary>
        private void drawArrows(DrawingContext a_drawingContext, Pen a_pen, double a_fX, double a_fY, double a_fWidth, double a_fHeight, bool a_bRight, double a_fXBasis)
        {
            // The clip cuts off chevrons that start near the far edge instead of letting them
            // spill out; Pop at the end removes it.
            a_drawingContext.PushClip(new RectangleGeometry(new Rect(a_fX, a_fY, a_fWidth, a_fHeight)));
            // Chevron spacing equals the strip height. With height 20, chevrons start at basis,
            // basis+20 and so on, and each tip lies 10 further on at mid-height.
            double step = a_fHeight;
            if (a_bRight)
                for (double x = a_fXBasis; x < a_fX + a_fWidth; x += step)
                {
                    a_drawingContext.DrawLine(a_pen, new Point(x, a_fY), new Point(x + a_fHeight / 2, a_fY + a_fHeight / 2));
                    a_drawingContext.DrawLine(a_pen, new Point(x, a_fY + a_fHeight), new Point(x + a_fHeight / 2, a_fY + a_fHeight / 2));
                }
            else
                for (double x = a_fXBasis; x > a_fX; x -= step)
                {
                    a_drawingContext.DrawLine(a_pen, new Point(x, a_fY), new Point(x - a_fHeight / 2, a_fY + a_fHeight / 2));
                    a_drawingContext.DrawLine(a_pen, new Point(x, a_fY + a_fHeight), new Point(x - a_fHeight / 2, a_fY + a_fHeight / 2));
                }
            a_drawingContext.Pop();
        }

        /// <summary>
        /// The left quarter is reserved for labels, and the plot is two thirds of the width and a
        /// quarter of the height, starting at height/1.6. For 300x80 this gives X 75, Y 50, width
        /// 200 and height 20, which leaves 25 px on the right for the unit.
        /// </summary>
        protected override Size ArrangeOverride(Size a_finalSize)
        {
            m_graphRect = new Rect(a_finalSize.Width / 4, a_finalSize.Height / 1.6, a_finalSize.Width / 1.5, a_finalSize.Height / 4);
            return base.ArrangeOverride(a_finalSize);
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            try
            {
                // Breaking either limit throws here, and the catch below paints the exception text
                // instead of the gauge.
                if (min < minBar) throw new ArgumentOutOfRangeException("Allowed minimum smaller than absolute minimum");
                if (max > maxBar) throw new ArgumentOutOfRangeException("Allowed maximum larger than absolute maximum");

                // Keeps all drawing inside the element's bounds; the matching Pop is at the end of
                // the try block.
                a_drawingContext.PushClip(new RectangleGeometry(new Rect(RenderSize)));

                a_drawingContext.DrawRectangle(SystemColors.ControlBrush, new Pen(SystemColors.ControlDarkBrush, 1.0), new Rect(new Point(0, 0), RenderSize));
                // The half-pixel outset puts the 1 px border just outside the plot area.
                a_drawingContext.DrawRectangle(Brushes.White, new Pen(SystemColors.ControlDarkBrush, 1.0), new Rect(new Point(m_graphRect.Left - 0.5, m_graphRect.Top - 0.5), new Point(m_graphRect.Right + 0.5, m_graphRect.Bottom + 0.5)));

                // formatPrecision comes back as a format string and is used for tick labels when
                // formatString is empty.
                var scale = CScale.calculateScale(minBar, maxBar, 8, 1e-10, new double[] { 0.1, 0.125, 0.2, 0.25, 0.5, 1 }, out string formatPrecision);
                double range = scale[scale.Length - 1] - scale[0];
                // Pixels per scale unit. With ticks 0..40 over a 200 px plot it is 5, so a value v
                // lies at X + 5*(v - 0).
                double rangeRatio = m_graphRect.Width / range;
                // Width of one label slot, used only to keep the name clear of the first tick
                // label.
                double scaleValueSize = m_graphRect.Width / scale.Length;

                Typeface font = new Typeface("Arial");

                for (int i = 0; i < scale.Length; i++)
                {
                    double x = rangeRatio * (scale[i] - scale[0]);
                    // A major tick rises a sixth of the element height above the plot, and its
                    // label is centred on it half the height above.
                    a_drawingContext.DrawLine(new Pen(SystemColors.ControlDarkBrush, 1.0), new Point(m_graphRect.X + x, m_graphRect.Y - ActualHeight / 6), new Point(m_graphRect.X + x, m_graphRect.Y));
                    string valueString;
                    if (formatString == "")
                        valueString = scale[i].ToString(formatPrecision, CultureInfo.InvariantCulture);
                    else
                        valueString = string.Format(new CoreObjects.CAnsiCFormatProvider(), "{0:" + formatString + "}", scale[i]);
                    // Font size grows with height as 8 + ActualHeight/12, which gives 18 for a
                    // height of 120; every label uses this size.
                    FormattedText scaleText = new FormattedText(valueString, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, font, 8 + ActualHeight / 12, SystemColors.ControlTextBrush, null,
                        TextOptions.GetTextFormattingMode(this), VisualTreeHelper.GetDpi(this).PixelsPerDip);
                    a_drawingContext.DrawText(scaleText, new Point(m_graphRect.X + x - scaleText.Width / 2, m_graphRect.Y - (ActualHeight / 2)));
                }
                for (int i = 0; i < scale.Length - 1; i++)
                {
                    // Minor ticks sit halfway between major ticks and use the first interval as
                    // the step. They are shorter, a tenth of the height.
                    double x = rangeRatio * (scale[i] - scale[0] + (scale[1] - scale[0]) / 2);
                    a_drawingContext.DrawLine(new Pen(SystemColors.ControlDarkBrush, 1.0), new Point(m_graphRect.X + x, m_graphRect.Y - (ActualHeight / 10)), new Point(m_graphRect.X + x, m_graphRect.Y));
                }
                if (String.IsNullOrEmpty(valueText))
                {
                    // Orders the ends so that barMin <= barMax, and barRight keeps the direction
                    // for the arrows.
                    double barMin = baseValue;
                    double barMax = Value;
                    bool barRight = true;
                    if (Value < baseValue)
                    {
                        barRight = false;
                        barMax = baseValue;
                        barMin = Value;
                    }
                    // Clamps the bar to min..max and keeps the amounts cut off. For example,
                    // baseValue 0, Value 30 and max 25 give barMax 25 and excessRight 5.
                    double excessLeft = 0;
                    if (barMin < min)
                    {
                        excessLeft = min - barMin;
                        barMin = min;
                    }
                    double excessRight = 0;
                    if (barMax > max)
                    {
                        excessRight = barMax - max;
                        barMax = max;
                    }
                    // Pixel offsets from the scale start, truncated to integers. With rangeRatio 5
                    // and a bar of 0..25, barStart is 0 and barLength is 125.
                    int barStart = (int)(rangeRatio * (barMin - scale[0]));
                    int barLength = (int)(rangeRatio * (barMax - scale[0])) - barStart;
                    Brush brush = new SolidColorBrush(barColor);
                    Pen arrowPen = new Pen(new SolidColorBrush(barColor2), 2.5);
                    a_drawingContext.DrawRectangle(brush, null, new Rect(barStart + m_graphRect.X, m_graphRect.Y, barLength, m_graphRect.Height));
                    // Chevrons are anchored at the baseValue end: the left edge for a bar going
                    // right, the right edge for a bar going left.
                    if (barRight)
                        drawArrows(a_drawingContext, arrowPen, barStart + m_graphRect.X, m_graphRect.Y, barLength, m_graphRect.Height, true, barStart + m_graphRect.X);
                    else
                        drawArrows(a_drawingContext, arrowPen, barStart + m_graphRect.X, m_graphRect.Y, barLength, m_graphRect.Height, false, barStart + m_graphRect.X + barLength);

                    // Overflow colours divide each channel by 1.3 and truncate, so 200 becomes
                    // 153.
                    var darkerBarColor = Color.FromArgb(255, (byte)(barColor.R / 1.3), (byte)(barColor.G / 1.3), (byte)(barColor.B / 1.3));
                    var darkerBarColor2 = Color.FromArgb(255, (byte)(barColor2.R / 1.3), (byte)(barColor2.G / 1.3), (byte)(barColor2.B / 1.3));
                    brush = new SolidColorBrush(darkerBarColor);
                    arrowPen = new Pen(new SolidColorBrush(darkerBarColor2), 2.5);
                    if (excessRight > 0)
                    {
                        // Overflow width in pixels, capped at the room between max and the end of
                        // the scale. In the example, min(5*5=25, 5*(40-25)=75) gives 25.
                        double ex = Math.Min(rangeRatio * excessRight, rangeRatio * (scale[scale.Length - 1] - max));
                        a_drawingContext.DrawRectangle(brush, null, new Rect(barStart + barLength + m_graphRect.X, m_graphRect.Y, ex, m_graphRect.Height));
                        drawArrows(a_drawingContext, arrowPen, barStart + barLength + m_graphRect.X, m_graphRect.Y, ex, m_graphRect.Height, true, barStart + m_graphRect.X);
                    }
                    if (excessLeft > 0)
                    {
                        // The left overflow grows leftward from barStart and is capped at the room
                        // between the start of the scale and min.
                        double ex = Math.Min(rangeRatio * excessLeft, rangeRatio * (min - scale[0]));
                        a_drawingContext.DrawRectangle(brush, null, new Rect(barStart - ex + m_graphRect.X, m_graphRect.Y, ex, m_graphRect.Height));
                        drawArrows(a_drawingContext, arrowPen, barStart - ex + m_graphRect.X, m_graphRect.Y, ex, m_graphRect.Height, false, barStart + m_graphRect.X + barLength);
                    }
                }
                else
                {
                    FormattedText txt = new FormattedText(valueText, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, font, 8 + ActualHeight / 12, SystemColors.ControlTextBrush, null,
                        TextOptions.GetTextFormattingMode(this), VisualTreeHelper.GetDpi(this).PixelsPerDip);
                    // Centred both ways in the plot area, using the line height for the vertical
                    // offset.
                    a_drawingContext.DrawText(txt, new Point(m_graphRect.Left + m_graphRect.Width / 2 - txt.Width / 2, m_graphRect.Top + m_graphRect.Height / 2 - txt.LineHeight / 2));
                }

                var nameLocation = new Point(ActualWidth / 100, ActualHeight / 8);
                FormattedText text = new FormattedText(name, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, font, 8 + ActualHeight / 12, SystemColors.ControlTextBrush, null,
                    TextOptions.GetTextFormattingMode(this), VisualTreeHelper.GetDpi(this).PixelsPerDip);
                // The name wraps to fit left of the plot, leaving a quarter label slot plus a
                // small gap.
                text.MaxTextWidth = m_graphRect.X - scaleValueSize / 4 - ActualWidth / 60;
                a_drawingContext.DrawText(text, nameLocation);

                var shortNameLocation = new Point(ActualWidth / 100, m_graphRect.Top);
                FormattedText shortText = new FormattedText(shortName, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, font, 8 + ActualHeight / 12, SystemColors.ControlTextBrush, null,
                    TextOptions.GetTextFormattingMode(this), VisualTreeHelper.GetDpi(this).PixelsPerDip);
                // The short name sits level with the plot top and wraps within the margin left of
                // the plot.
                shortText.MaxTextWidth = m_graphRect.X - ActualWidth / 150 - ActualWidth / 100;
                a_drawingContext.DrawText(shortText, shortNameLocation);

                var unitLocation = new Point(m_graphRect.Right + ActualWidth / 150, m_graphRect.Top);
                FormattedText unitText = new FormattedText(unit, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, font, 8 + ActualHeight / 12, SystemColors.ControlTextBrush, null,
                    TextOptions.GetTextFormattingMode(this), VisualTreeHelper.GetDpi(this).PixelsPerDip);
                // The unit sits just right of the plot and wraps within what is left of the width.
                unitText.MaxTextWidth = ActualWidth - ActualWidth / 150 - ActualWidth / 75 - m_graphRect.Right;
                a_drawingContext.DrawText(unitText, unitLocation);

                // Marker triangles are a hundredth of the element width, both wide and tall.
                double markerSize = (ActualWidth / 100);
                foreach (var marker in markers ?? new double[0])
                {
                    double x = rangeRatio * (marker - scale[0]);
                    if (marker >= scale[0] && marker <= scale[scale.Length - 1])
                    {
                        var triangleGeometry = new PathGeometry();
                        var triangleFigure = new PathFigure();
                        triangleFigure.IsFilled = true;
                        triangleFigure.IsClosed = true;
                        // A downward triangle: its base lies markerSize above the plot top and its
                        // tip touches the top at the marker's position.
                        triangleFigure.StartPoint = new Point { X = m_graphRect.X + x - markerSize / 2, Y = m_graphRect.Top - markerSize };
                        triangleFigure.Segments.Add(new LineSegment { Point = new Point { X = m_graphRect.X + x, Y = m_graphRect.Top } });
                        triangleFigure.Segments.Add(new LineSegment { Point = new Point { X = m_graphRect.X + x + markerSize / 2, Y = m_graphRect.Top - markerSize } });
                        triangleGeometry.Figures.Add(triangleFigure);
                        triangleGeometry.Freeze();
                        a_drawingContext.DrawGeometry(Brushes.Red, null, triangleGeometry);
                    }
                }

                a_drawingContext.Pop();
            }
            catch(Exception e)
            {
                // A render failure leaves only the full exception text, in red at the origin.
                a_drawingContext.DrawText(new FormattedText(e.ToString(), CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Tahoma"), 10, Brushes.Red, null,
                        TextOptions.GetTextFormattingMode(this), VisualTreeHelper.GetDpi(this).PixelsPerDip), new Point(0, 0));
            }
        }
    }
}
