/*
 * Builds a frozen WPF DrawingGroup that shows a tank outline with its fill level, reference lines,
 * current-loop labels and either limit legends or dimension arrows, all centred on the origin
 * inside a width × height frame. createTankDrawing is the entry point: it stacks a background,
 * three passes of tankDrawing, then lines, labels and arrows made by the smaller drawing helpers.
 * Every tank dimension is scaled by height / getMaxSize(), so the largest relevant size maps onto
 * the drawing height. All properties, including characteristic, must be set before
 * createTankDrawing is called. Every text is measured and drawn in Tahoma using the DPI of the
 * element passed to the constructor.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Trovis5006_TV4
{
    //-----------------------------------------------------------------------------------------
    public class CTankDrawingCreator
    {
        //=========================================================================================
        #region members
        Typeface m_typeFace;
        /// <summary>
        /// Element whose text formatting mode and DPI are read each time text is measured or drawn.
        /// </summary>
        FrameworkElement m_frameworkElement;
        #endregion
        //=========================================================================================

        //=========================================================================================
        #region constants
        const double fMargin = 5.0;
        /// <summary>
        /// Half the spread of an arrowhead's two tails, measured across the arrow direction.
        /// </summary>
        const double fArrowAcuteness = 5.0;
        /// <summary>
        /// Length of an arrowhead. It is also used as the font em size for all text.
        /// </summary>
        const double fArrowSize = 10.0;
        #endregion
        //=========================================================================================

        //=========================================================================================
        #region properties
        public double width
        {
            get;
            set;
        }

        public double height
        {
            get;
            set;
        }

        internal TContainerType type
        {
            get;
            set;
        }

        internal TContainerBottom bottom
        {
            get;
            set;
        }

        public double D
        {
            get;
            set;
        }

        public double L
        {
            get;
            set;
        }

        /// <summary>
        /// Tank height, taken from the X of the sixteenth characteristic point for every container
        /// type. characteristic must therefore hold at least 16 points even when the outline is not
        /// drawn from it.
        /// </summary>
        public double H
        {
            get { return characteristic[15].X; }
        }

        public double Hmark
        {
            get;
            set;
        }

        public double angle
        {
            get;
            set;
        }

        public double radius
        {
            get;
            set;
        }

        public double Hs
        {
            get;
            set;
        }

        public IList<Point> characteristic
        {
            get;
            set;
        }

        #endregion
        //=========================================================================================

        //=========================================================================================
        public CTankDrawingCreator(System.Windows.FrameworkElement a_frameworkElement)
        {
            // Defaults. characteristic, the texts and limit1/limit2 stay unset, so they must be
            // assigned before drawing.
            m_typeFace = new Typeface("Tahoma");
            width = 400.0;
            height = 180.0;
            D = 40.0;
            L = 100.0;
            angle = 0.0;
            radius = 0;
            bMCN = false;
            m_frameworkElement = a_frameworkElement;
        }
        //=========================================================================================
        public DrawingGroup createTankDrawing()
        {
            // In WPF, y grows downward: the tank top is at -fHmax and the bottom is at +fHmax.
            DrawingGroup drawingGroup = new DrawingGroup();

            // draw the background
            drawingGroup.Children.Add(backgroundDrawing(Brushes.Transparent, new Pen(new SolidColorBrush(Colors.Black), 0.0)));

            // draw the container
            drawingGroup.Children.Add(tankDrawing(new Point(0.0, 0.0), Brushes.Gray, new Pen(new SolidColorBrush(Colors.Black), 0.0), true));
            // Second pass: fills only the part below Hmark over the gray full shape, so the liquid
            // appears. The third pass strokes the outline on top of both fills.
            drawingGroup.Children.Add(tankDrawing(new Point(0.0, 0.0), Brushes.LightSteelBlue, new Pen(new SolidColorBrush(Colors.Black), 0.0), false));
            drawingGroup.Children.Add(tankDrawing(new Point(0.0, 0.0), Brushes.Transparent, new Pen(new SolidColorBrush(Colors.Black), 2.0), true));

            // positions of the tank
            double fMaxSize = getMaxSize();
            // fHmax is half the scaled tank height. With height 180, H 100 and fMaxSize 100 it is
            // 90. fHmin = 90 - Hmark/100*180, so Hmark 50 gives a level line at y 0. fHges is Hs
            // scaled the same way, so Hs 10 gives 18.
            double fHmax = H / fMaxSize * height / 2.0;
            double fHmin = fHmax - Hmark / fMaxSize * height;
            double fHges = Hs / fMaxSize * height;

            // Vertical line that extends from the tank bottom downward by the scaled Hs.
            drawingGroup.Children.Add(lineDrawing(new Point(0.0, fHmax), new Point(0.0, fHmax + fHges)));

            // The labels sit left of the frame. fLabelLeftX leaves room for "20 mA =", a 5-unit
            // gap, the widest name label and another gap before -width/2.
            Size size20mA = getTextSize("20 mA =");
            Size sizeStrOverviewMCN = getTextSize(CStaticLanguage.rm.getString("strOverviewMCN") + "/R");
            double fHalfLabelHeight = sizeStrOverviewMCN.Height / 2.0;
            double fLabelLeftX = -width / 2.0 - size20mA.Width - 5.0 - sizeStrOverviewMCN.Width - 5.0;
            // bMCN decides which name label carries "/R" and whether "20 mA =" sits at the top
            // line or the level line. Offsetting by half a label height puts each text just above
            // (-fHmax) or just below (fHmin) its line, because textDrawing centres text vertically
            // on its point.
            if (bMCN == true)
            {
                drawingGroup.Children.Add(textDrawing("20 mA =", new Point(fLabelLeftX, -fHmax - fHalfLabelHeight), TextAlignment.Left));
                drawingGroup.Children.Add(textDrawing(CStaticLanguage.rm.getString("strOverviewMCN") + "/R", new Point(fLabelLeftX + 5.0 + size20mA.Width, -fHmax - fHalfLabelHeight), TextAlignment.Left));
                drawingGroup.Children.Add(textDrawing(CStaticLanguage.rm.getString("strOverviewSCN"), new Point(fLabelLeftX + 5.0 + size20mA.Width, fHmin + fHalfLabelHeight), TextAlignment.Left));
            }
            else
            {
                // display text for switch point on left side
                drawingGroup.Children.Add(textDrawing("20 mA =", new Point(fLabelLeftX, fHmin + fHalfLabelHeight), TextAlignment.Left));
                drawingGroup.Children.Add(textDrawing(CStaticLanguage.rm.getString("strOverviewMCN"), new Point(fLabelLeftX + 5.0 + size20mA.Width, -fHmax - fHalfLabelHeight), TextAlignment.Left));
                drawingGroup.Children.Add(textDrawing(CStaticLanguage.rm.getString("strOverviewSCN") + "/R", new Point(fLabelLeftX + 5.0 + size20mA.Width, fHmin + fHalfLabelHeight), TextAlignment.Left));
            }

            // the sensor
            drawingGroup.Children.Add(lineDrawing(new Point(-width / 2.0, -fHmax)));
            drawingGroup.Children.Add(lineDrawing(new Point(-width / 2.0, fHmin)));
            drawingGroup.Children.Add(textDrawing("4 mA", new Point(fLabelLeftX, fHmax), TextAlignment.Left));
            drawingGroup.Children.Add(lineDrawing(new Point(-width / 2.0, fHmax)));

            // In the overview, right-aligned legends mark limit1 and limit2, converted from tank
            // units measured up from the bottom. Limit 1 is skipped when its text is empty, but
            // Limit 2 is always drawn.
            if (isOverview == true)
            {
                if (textLimit1 != "")
                {
                    // the Limit 1
                    drawLegend(drawingGroup, textLimit1, width / 2.0, fHmax - limit1 * height / fMaxSize, TextAlignment.Right);
                }

                // the Limit 2
                drawLegend(drawingGroup, textLimit2, width / 2.0, fHmax - limit2 * height / fMaxSize, TextAlignment.Right);
            }
            else
            {
                // Widths are padded by 5 so the two right-hand arrow labels keep apart. With width
                // 400, a padded H width of 25 and a padded Hvalid width of 40, fPosition = 200 -
                // (25 + 5 + 20) = 150, and the H arrow sits at 187.5.
                Size sizeH = getTextSize(textH);
                sizeH.Width += 5;
                Size sizeHvalid = getTextSize(textHvalid);
                sizeHvalid.Width += 5;
                double fPosition = width / 2.0 - (sizeH.Width + 5 + sizeHvalid.Width / 2.0);

                // right side
                drawingGroup.Children.Add(lineDrawing(new Point(width / 2.0, -fHmax)));
                drawingGroup.Children.Add(lineDrawing(new Point(fPosition + 5, fHmin)));

                String strGaugePipe = CStaticLanguage.rm.getString("strTankGaugePipe");
                // The gauge pipe label sits at the left frame edge, just below the level line.
                drawingGroup.Children.Add(textDrawing(strGaugePipe, new Point(-width / 2.0, fHmin + getTextSize(strGaugePipe).Height / 2.0), TextAlignment.Left));

                drawingGroup.Children.Add(lineDrawing(new Point(fPosition + getTextSize(strGaugePipe).Height / 2.0, fHmax)));
                // Full-width line at the lower end of the Hs segment. The H arrow starts from it.
                drawingGroup.Children.Add(lineDrawing(new Point(-width / 2.0, fHmax + fHges), new Point(width / 2.0, fHmax + fHges)));

                // Hvalid spans from the bottom to the level. H spans from the end of the Hs
                // segment to the top, so it includes Hs.
                drawLegendArrow(drawingGroup, textHvalid, new Point(fPosition, fHmax), new Point(fPosition, fHmin));
                drawLegendArrow(drawingGroup, textH, new Point(width / 2.0 - sizeH.Width / 2.0, fHmax + fHges), new Point(width / 2.0 - sizeH.Width / 2.0, -fHmax));
                if (Hs > 0.0)
                {
                    drawLegendArrow(drawingGroup, textHs, new Point(fPosition, fHmax + fHges), new Point(fPosition, fHmax));
                }

                // The diameter arrow is built in its own group and given the same 90 - angle
                // rotation as the cylindrical outlines, so it lies across the drawn diameter.
                // Other container types get no diameter arrow.
                switch(type)
                {
                    case TContainerType.TYPE_STEHEND:
                    case TContainerType.TYPE_LIEGEND:
                    case TContainerType.TYPE_KUGEL:
                        {
                            DrawingGroup drawingGroupDI = new DrawingGroup();
                            drawingGroupDI.Transform = new RotateTransform(90.0 - angle);
                            drawLegendArrow(drawingGroupDI, textDI, new Point(-D / 2.0 * height / fMaxSize, 0), new Point(D / 2.0 * height / fMaxSize, 0));
                            drawingGroup.Children.Add(drawingGroupDI);
                            
                            break;
                        }
 
                    default:
                        {
                            break;
                        }
                }


            }

            // Freezing makes the group read-only, so it cannot be changed after it is returned.
            drawingGroup.Freeze();

            return drawingGroup;
        }
        //=========================================================================================
        GeometryDrawing backgroundDrawing(Brush a_brush, Pen a_pen)
        {
            // The transparent rectangle centred on the origin gives the group a width × height
            // extent even where nothing visible is drawn.
            GeometryDrawing geometryDrawing = new GeometryDrawing();
            geometryDrawing.Brush = a_brush;
            geometryDrawing.Pen = a_pen;

            GeometryGroup geometryGroup = new GeometryGroup();
            RectangleGeometry rectangleGeometry = new RectangleGeometry(new Rect(-width / 2, -height / 2, width, height));
            geometryGroup.Children.Add(rectangleGeometry);

            geometryDrawing.Geometry = geometryGroup;

            return geometryDrawing;
        }
        //=========================================================================================
        private double getMaxSize()
        {
            // The scale reference is the largest of H and D. L is also included for lying tanks.
            // For example, L 200, H 100 and D 40 give 200 when lying, but only 100 when standing.
            Double fMaxSize = H;
            if ((type == TContainerType.TYPE_LIEGEND) && (L > H))
            {
                fMaxSize = L;
            }
            if (D > fMaxSize)
            {
                fMaxSize = D;
            }
            return fMaxSize;
        }
        //=========================================================================================
        GeometryDrawing tankDrawing(Point a_center, Brush a_brush, Pen a_pen, bool a_bTank)
        {
            // Builds one outline centred on a_center. When a_bTank is false, it returns only the
            // part of that outline below the Hmark level.
            GeometryDrawing geometryDrawing = new GeometryDrawing();
            geometryDrawing.Brush = a_brush;
            geometryDrawing.Pen = a_pen;

            GeometryGroup geometryGroup = new GeometryGroup();

            double fMaxSize = getMaxSize();

            // Half-diameter and half-height in drawing units, using the same scale as
            // createTankDrawing's fHmax.
            double fDDM = D * height / fMaxSize / 2;
            double fHHM = H * height / fMaxSize / 2;

            Geometry geometry;
            switch (type)
            {
                case TContainerType.TYPE_KUGEL:
                    geometry = new EllipseGeometry(a_center, fDDM, fDDM);
                    break;

                case TContainerType.TYPE_FROMCHARACTERISTIC:
                    {
                        geometry = new PathGeometry();
                        PathFigure figure = new PathFigure();
                        // The path starts at the bottom centre, climbs the left side through
                        // points 1 to 15, crosses to the top centre, descends the right side and
                        // closes at the bottom.
                        figure.StartPoint = new Point(a_center.X, a_center.Y + fHHM);

                        for (int i = 1; i < 16; ++i)
                        {
                            // Y increase per X increase is treated as a circle area, and its
                            // radius is sqrt(area/π). For example, ΔY 314.16 over ΔX 10 gives a
                            // radius of 10 tank units before scaling. Consecutive X values must
                            // differ, and the ratio must not be negative.
                            double fLHB = characteristic[i].Y - characteristic[i - 1].Y;
                            double fV = characteristic[i].X - characteristic[i - 1].X;

                            double fR = Math.Sqrt(fLHB / fV / Math.PI) * height / fMaxSize;
                            // Each radius is placed at the height of the segment's upper point.
                            // Point 15 lands at y = -fHHM because its X is H.
                            double fy = characteristic[i].X * height / fMaxSize;
                            figure.Segments.Add(new LineSegment(new Point(a_center.X - fR, a_center.Y + fHHM - fy), true));
                        }

                        figure.Segments.Add(new LineSegment(new Point(a_center.X, a_center.Y - fHHM), true));

                        for (int i = 15; i >= 1; --i)
                        {
                            double fLHB = characteristic[i].Y - characteristic[i - 1].Y;
                            double fV = characteristic[i].X - characteristic[i - 1].X;

                            double fR = Math.Sqrt(fLHB / fV / Math.PI) * height / fMaxSize;
                            double fy = characteristic[i].X * height / fMaxSize;
                            figure.Segments.Add(new LineSegment(new Point(a_center.X + fR, a_center.Y + fHHM - fy), true));
                        }

                        figure.Segments.Add(new LineSegment(new Point(a_center.X, a_center.Y + fHHM), true));

                        (geometry as PathGeometry).Figures.Add(figure);
                        break;
                    }

                case TContainerType.TYPE_LIEGEND:
                case TContainerType.TYPE_STEHEND:
                    {
                        geometry = new PathGeometry();
                        (geometry as PathGeometry).Transform = new RotateTransform(90.0 - angle);
                        PathFigure figure = new PathFigure();

                        if (type == TContainerType.TYPE_LIEGEND)
                        {
                            // For lying tanks, L replaces H as the drawn length. The whole path is
                            // then rotated by 90 - angle.
                            fHHM = L * height / fMaxSize / 2;
                        }
                        if (bottom == TContainerBottom.BOTTOM_FLAT)
                        {
                            figure.StartPoint = new Point(a_center.X - fDDM, a_center.Y - fHHM);
                            figure.Segments.Add(new LineSegment(new Point(a_center.X - fDDM, a_center.Y + fHHM), true));
                            figure.Segments.Add(new LineSegment(new Point(a_center.X + fDDM, a_center.Y + fHHM), true));
                            figure.Segments.Add(new LineSegment(new Point(a_center.X + fDDM, a_center.Y - fHHM), true));
                            figure.Segments.Add(new LineSegment(new Point(a_center.X - fDDM, a_center.Y - fHHM), true));
                        }
                        else
                        {
                            // fHBM is the scaled arc depth Hb. The straight sides are shortened by
                            // it at each end, and arcs of the scaled radius join the side ends.
                            double fRadius = radius * height / fMaxSize;
                            double fHBM = Hb * height / fMaxSize;
                            
                            figure.StartPoint = new Point(a_center.X - fDDM, a_center.Y - (fHHM - fHBM));
                            figure.Segments.Add(new LineSegment(new Point(a_center.X - fDDM, a_center.Y + (fHHM - fHBM)), true));
                            figure.Segments.Add(new ArcSegment(new Point(a_center.X + fDDM, a_center.Y + (fHHM - fHBM)), new Size(fRadius, fRadius), 0.0, false, SweepDirection.Counterclockwise, true));
                            figure.Segments.Add(new LineSegment(new Point(a_center.X + fDDM, a_center.Y - (fHHM - fHBM)), true));
                            figure.Segments.Add(new ArcSegment(new Point(a_center.X - fDDM, a_center.Y - (fHHM - fHBM)), new Size(fRadius, fRadius), 0.0, false, SweepDirection.Counterclockwise, true));
                        }

                        (geometry as PathGeometry).Figures.Add(figure);
                        break;
                    }

                default:
                    {
                        geometry = new EllipseGeometry(a_center, fDDM, fDDM);
                        break;
                    }
            }

            // The full outline is returned as is. Otherwise a full-width rectangle covering the
            // region above the level is cut away.
            if (a_bTank == true)
            {
                geometryGroup.Children.Add(geometry);
            }
            else
            {
                RectangleGeometry rectangleGeometry;
                // The level fraction is measured against D for lying and spherical tanks and
                // against H otherwise. For example, with fHHM 90 and Hmark/H 0.25, the rectangle
                // is 135 high from -90 to 45, leaving fill from 45 to 90.
                if (type == TContainerType.TYPE_LIEGEND || type == TContainerType.TYPE_KUGEL)
                {
                    rectangleGeometry = new RectangleGeometry(new Rect(new Point(a_center.X - width / 2, a_center.Y - fDDM), new Size(width, fDDM * 2 * (1 - Hmark / D))));                    
                }
                else
                {
                    rectangleGeometry = new RectangleGeometry(new Rect(new Point(a_center.X - width / 2, a_center.Y - fHHM), new Size(width, fHHM * 2 * (1 - Hmark / H))));
                }
                PathGeometry resultPathGeometry = PathGeometry.Combine(geometry, rectangleGeometry, GeometryCombineMode.Exclude, Transform.Identity);
                geometryGroup.Children.Add(resultPathGeometry);
            }

            geometryDrawing.Geometry = geometryGroup;

            return geometryDrawing;
        }
        //=========================================================================================
        void drawLegend(DrawingGroup drawingGroup, string a_strText, Double a_fPositionX, Double a_fPositionY, TextAlignment a_alignment)
        {
            Size textSize = getTextSize(a_strText);

            switch (a_alignment)
            {
                case TextAlignment.Left:
                    {
                        drawingGroup.Children.Add(textDrawing(a_strText, new Point(a_fPositionX, a_fPositionY), a_alignment));
                        drawingGroup.Children.Add(lineDrawing(new Point(a_fPositionX + textSize.Width + 5, a_fPositionY)));
                        break;
                    }
                case TextAlignment.Right:
                    {
                        drawingGroup.Children.Add(textDrawing(a_strText, new Point(a_fPositionX, a_fPositionY), a_alignment));
                        drawingGroup.Children.Add(lineDrawing(new Point(a_fPositionX - textSize.Width - 5, a_fPositionY)));
                        break;
                    }
            }
        }

        //=========================================================================================
        GeometryDrawing textDrawing(string a_strText, Point a_startPoint, TextAlignment a_textAlignement)
        {
            // Builds filled text outlines rather than a text run, so the result can live in a
            // geometry-only DrawingGroup.
            GeometryDrawing geometryDrawing = new GeometryDrawing();
            geometryDrawing.Brush = Brushes.Black;

            GeometryGroup geometryGroup = new GeometryGroup();

            FormattedText formattedText = new FormattedText(a_strText, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, m_typeFace, fArrowSize, Brushes.Black, null,
            TextOptions.GetTextFormattingMode(m_frameworkElement),VisualTreeHelper.GetDpi(m_frameworkElement).PixelsPerDip);
            formattedText.TextAlignment = a_textAlignement;
            // Shifting up by half the text height makes a_startPoint the vertical centre of the
            // text. The horizontal anchor follows the alignment.
            a_startPoint.Y -= formattedText.Height / 2.0;
            geometryGroup.Children.Add(formattedText.BuildGeometry(a_startPoint));
            geometryDrawing.Geometry = geometryGroup;
            return geometryDrawing;
        }
        //=========================================================================================
        GeometryDrawing lineDrawing(Point a_startPoint)
        {
            // Horizontal line from the point to the centre axis (x = 0) at the same height.
            return lineDrawing(a_startPoint, new Point(0.0, a_startPoint.Y));
        }

        //=========================================================================================
        GeometryDrawing lineDrawing(Point a_startPoint, Point a_endPoint)
        {
            // A LineGeometry has no area, so only the 1-unit black pen is visible.
            GeometryDrawing geometryDrawing = new GeometryDrawing();
            geometryDrawing.Brush = Brushes.Black;

            GeometryGroup geometryGroup = new GeometryGroup();

            geometryDrawing.Pen = new Pen(new SolidColorBrush(Colors.Black), 0.0);
            geometryDrawing.Pen.Thickness = 1;

            LineGeometry lineGeometry = new LineGeometry(a_startPoint, a_endPoint);
            geometryGroup.Children.Add(lineGeometry);
            geometryDrawing.Geometry = geometryGroup;
            return geometryDrawing;
        }

        //=========================================================================================
        Size getTextSize(string a_strText)
        {
            FormattedText formattedText = new FormattedText(a_strText, System.Globalization.CultureInfo.InvariantCulture, 
                FlowDirection.LeftToRight, m_typeFace, fArrowSize, Brushes.Black, null,
                TextOptions.GetTextFormattingMode(m_frameworkElement), VisualTreeHelper.GetDpi(m_frameworkElement).PixelsPerDip);
            return new Size(formattedText.Width, formattedText.Height);
        }

        //=========================================================================================
        GeometryDrawing rectangleTextDrawing(Point a_point, string a_strText)
        {
            // White box drawn behind an arrow label to hide the arrow line there. It is centred on
            // a_point with 2.5 padding per side. For example, text 30 × 12 at (150, 0) gives a
            // rect at (132.5, -8.5) sized 35 × 17.
            GeometryDrawing geometryDrawing = new GeometryDrawing();
            geometryDrawing.Brush = Brushes.White;

            GeometryGroup geometryGroup = new GeometryGroup();

            Size textSize = getTextSize(a_strText);

            geometryDrawing.Pen = new Pen(new SolidColorBrush(Colors.Black), 0.0);
            geometryDrawing.Pen.Thickness = 1;

            a_point.Offset(-textSize.Width / 2.0 - 2.5, -textSize.Height / 2.0 - 2.5);
            textSize.Width += 5.0;
            textSize.Height += 5.0;
            RectangleGeometry rectangleGeometry = new RectangleGeometry();
            rectangleGeometry.Rect = new Rect(a_point, textSize);
            geometryGroup.Children.Add(rectangleGeometry);
            geometryDrawing.Geometry = geometryGroup;
            return geometryDrawing;
        }

        //=========================================================================================
        GeometryDrawing arrowDrawing(Point a_point, double a_angle)
        {
            // Open chevron with no fill. At angle 0 its tip is at a_point and its tails trail
            // fArrowSize to the left, so it points in +x.
            GeometryDrawing geometryDrawing = new GeometryDrawing();
            geometryDrawing.Pen = new Pen(new SolidColorBrush(Colors.Black), 1);

            Geometry geometry = new PathGeometry();
            // The rotation turns the chevron about its tip. Because y grows downward, 90 points it
            // down, -90 points it up and 180 points it left.
            geometry.Transform = new RotateTransform(a_angle, a_point.X, a_point.Y);
            PathFigure figure = new PathFigure();
            figure.StartPoint = new Point(a_point.X - fArrowSize, a_point.Y - fArrowAcuteness);
            figure.Segments.Add(new LineSegment(a_point, true));
            figure.Segments.Add(new LineSegment(new Point(a_point.X - fArrowSize, a_point.Y + fArrowAcuteness), true));
            (geometry as PathGeometry).Figures.Add(figure);

            geometryDrawing.Geometry = geometry;
            return geometryDrawing;
        }

        //=========================================================================================
        void drawLegendArrow(DrawingGroup drawingGroup, string a_strText, Point a_point1, Point a_point2)
        {
            // The label is centred on the midpoint of the span.
            Point textPoint = new Point((a_point1.X + a_point2.X) / 2.0, (a_point1.Y + a_point2.Y) / 2.0);
            drawingGroup.Children.Add(lineDrawing(a_point1, a_point2));
            // Arrowheads are added only for exactly vertical or horizontal spans, so diagonal
            // spans get none. The first point's head points down or left and the second's up or
            // right, which points outward when a_point1 is the lower or left end.
            if (a_point1.X == a_point2.X)
            {
                drawingGroup.Children.Add(arrowDrawing(a_point1, 90.0));
                drawingGroup.Children.Add(arrowDrawing(a_point2, -90.0));
            }
            if (a_point1.Y == a_point2.Y)
            {
                drawingGroup.Children.Add(arrowDrawing(a_point1, 180.0));
                drawingGroup.Children.Add(arrowDrawing(a_point2, 0.0));
            }
            // The white box is added before the text so the text draws on top of it.
            drawingGroup.Children.Add(rectangleTextDrawing(textPoint, a_strText));
            drawingGroup.Children.Add(textDrawing(a_strText, textPoint, TextAlignment.Center));
        }

        #region "Schalter für Darstellung MCN/R und SCN/R"
        /// <summary>
        /// When true, "/R" goes with the MCN label and "20 mA =" sits at the top line. When false,
        /// both move to the SCN label at the level line.
        /// </summary>
        public bool bMCN { get; set; }
        #endregion

        #region "Texte"
        /// <summary>
        /// Chooses between limit legends (true) and dimension arrows with the gauge pipe label
        /// (false).
        /// </summary>
        public bool isOverview { get; set; }

        /// <summary>
        /// Limit levels in tank units, measured up from the bottom.
        /// </summary>
        public double limit1 { get; set; }
        public double limit2 { get; set; }
        /// <summary>
        /// Depth of a circular end of radius radius spanning chord D. For example, radius 40 and D
        /// 40 give 40 - sqrt(1600 - 400) ≈ 5.36, and a flat bottom gives 0.
        /// </summary>
        public double Hb
        {
            get
            {
                if (bottom == TContainerBottom.BOTTOM_FLAT)
                {
                    return 0.0;
                }
                else
                {
                    return radius - Math.Sqrt(radius * radius - (D * D / 4.0));
                }
            }
        }

        /// <summary>
        /// Label texts are measured and drawn only in the branch that uses them.
        /// </summary>
        public String textLimit1 { get; set; }
        public String textLimit2 { get; set; }
        public String textDI { get; set; }
        public String textH { get; set; }
        public String textHvalid { get; set; }
        public String textHs { get; set; }
        #endregion
    }
    //-----------------------------------------------------------------------------------------
}
