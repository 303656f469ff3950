/*
 * Builds WPF vector drawings of a tank, meaning a cylinder, ball or shape derived from a
 * level–volume characteristic, with its permissible fill level and labelled dimension lines. The
 * static drawContainerImage methods fill a CContainerDrawing from container, characteristic and
 * capacity data. createTankDrawing then layers a grey tank body, a light-blue filled part and a
 * black outline, and adds mA/capacity labels, level lines and dimension arrows. All geometry is
 * centred on the origin and scaled by height / getMaxSize() pixels per millimetre, so the largest
 * tank extent spans the drawing height. Text is measured and built with the framework element's
 * DPI and formatting mode, so the element is needed before any drawing.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.Trovis5007_TV4.Containers
{
    /// <summary>
    /// Holds the tank's dimensions and label texts as settable properties. characteristic and
    /// gridPoints must be set before H, getMaxSize or any drawing method is used, because H reads
    /// the last grid point.
    /// </summary>
    public class CContainerDrawing
    {
        internal const double ARROW_ACUTENESS = 5; // Scharfe der Pfeilspitze
        internal const double ARROW_SIZE = 10;     // Größe der Pfeilspitze
        internal const double DEFAULT_MARGIN = 5;  // Standardabstand

        /// <summary>
        /// Drawing-area size; the drawing spans -width/2..width/2 and -height/2..height/2 around
        /// the origin.
        /// </summary>
        public double width { get; set; }                      // Breite des Zeichenbereichs in Pixeln
        public double height { get; set; }                     // Höhe des Zeichenbereichs in Pixeln
        public EContainerType type { get; set; }               // Behältertyp
        public EContainerBottomShape bottom { get; set; }      // Behälterbodenform
        public double D { get; set; }                          // Durchmesser in mm
        public double L { get; set; }                          // Länge/Höhe in mm
        public double H                                        // Höhe in mm
        {
            get
            {
                // The level of the last grid point is taken as the tank height, so the
                // characteristic is assumed sorted by rising level with exactly gridPoints
                // entries.
                return characteristic[gridPoints - 1].X;
            }
        }
        public double Hmark { get; set; }                      // Maximalhöhe in mm
        public double angle { get; set; }                      // Neigungswinkel in Grad
        public double radius{ get; set; }                      // Deckelradius in mm
        public double Hs { get; set; }                         // Messstrecke in mm                                                       
        /// <summary>
        /// X holds the level and Y the volume of each grid point, as filled by drawContainerImage.
        /// </summary>
        public IList<Point> characteristic { get; set; }       // Behälterkennlinie in mm, Volumen in Liter
        public double Hb                                       // Bodenhöhe in mm
        {
            get
            {
                // Height of an arched end is the sagitta of a circle of this radius over a chord
                // of length D. Example: radius 1000, D 1200 gives 1000 - sqrt(1000000 - 360000) =
                // 1000 - 800 = 200.
                if (bottom == EContainerBottomShape.FLAT)
                {
                    return 0; // flacher Boden
                }
                else
                {
                    // gewölbter Boden
                    return radius - Math.Sqrt(radius * radius - D * D / 4);
                }
            }
        }
        public double fillingLimit { get; set; }              // bis zu diesem prozentualen Füllstand ist die in den Spezifikationsdaten angegebene Genauigkeit gewährleistet
        public int gridPoints { get; set; }                     // Anzahl der Stützpunkte
        public bool isOverview { get; set; }                    // Chart wird im Übersichtsmodus gezeichnet, d. h. bis zur max. Höhe mit Messstrecke 
        public bool isLimit1Active { get; set; }                // Ist Grenzwert 1 aktiv?           
        public double limit1 { get; set; }                      // Messbereichsgrenzwert als Beschriftungsskala
        public bool isLimit2Active { get; set; }                // Ist Grenzwert 2 aktiv?
        public double limit2 { get; set; }                      // Messbereichsgrenzwert als Beschriftungsskala
        public bool bMCN { get; set; }                          // Turn down beziehen sich auf Maximum Capacity Nominal (MCN)
        public string textLimit1 { get; set; }                  // Anzeigebeschriftung Grenzwert 1
        public string textLimit2 { get; set; }                  // Anzeigebeschriftung Grenzwert 2
        public string textDI { get; set; }                      // Anzeigebeschriftung Behälterdurchmesser
        public string textH { get; set; }                       // Anzeigebeschriftung max. Füllhöhe
        public string textHvalid { get; set; }                  // Anzeigebeschriftung Füllhöhe
        public string textHs { get; set; }                      // Anzeigebeschriftung Messstrecke

        private Typeface m_typeFace;                            // Schriftart des Zeichenbereichs
        private FrameworkElement m_frameworkElement;            // Zeichenbereich

        /// <summary>
        /// Only size, D, L, angle, radius and bMCN get defaults here. The element is kept so text
        /// can be measured with its DPI.
        /// </summary>
        public CContainerDrawing(FrameworkElement a_frameworkElement)
        {
            m_typeFace = new Typeface("Tahoma");
            width = 400;
            height = 180;
            D = 40;
            L = 100;
            angle = 0;
            radius = 0;
            bMCN = false;
            m_frameworkElement = a_frameworkElement;
        }
        /// <summary>
        /// The three layers are drawn in order: full tank in grey, then the part below the
        /// permissible height in light steel blue over it, then a 2-pixel outline on top. Without
        /// the background rectangle the frozen drawing's bounds are just those of the tank.
        /// </summary>
        public DrawingGroup createTankDrawingWithoutLegend()
        {
            DrawingGroup drawingGroup = new DrawingGroup
            {
                Children =
                {
                    tankDrawing(new Point(0,0),Brushes.Gray,new Pen(new SolidColorBrush(Colors.Black),0), true),
                    tankDrawing(new Point(0,0), Brushes.LightSteelBlue, new Pen(new SolidColorBrush(Colors.Black),0),false),                
                    tankDrawing(new Point(0,0),Brushes.Transparent,new Pen(new SolidColorBrush(Colors.Black), 2),true),
                }
            };
            drawingGroup.Freeze();
            return drawingGroup;
        }

        /// <summary>
        /// The transparent background rectangle comes first so the drawing's bounds always include
        /// the whole width × height area, even where only labels or nothing are drawn. The tank
        /// layers follow in the same order as createTankDrawingWithoutLegend.
        /// </summary>
        public DrawingGroup createTankDrawing()
        {
            DrawingGroup drawingGroup = new DrawingGroup();
            drawingGroup.Children.Add(backgroundDrawing(Brushes.Transparent, new Pen(new SolidColorBrush(Colors.Black), 0)));
            drawingGroup.Children.Add(tankDrawing(new Point(0, 0), Brushes.Gray, new Pen(new SolidColorBrush(Colors.Black), 0), true));
            drawingGroup.Children.Add(tankDrawing(new Point(0, 0), Brushes.LightSteelBlue, new Pen(new SolidColorBrush(Colors.Black), 0), false));
            drawingGroup.Children.Add(tankDrawing(new Point(0, 0), Brushes.Transparent, new Pen(new SolidColorBrush(Colors.Black), 2), true));

            // Pixel levels use y growing downwards: the tank top sits at -fDrawSize and the bottom
            // at +fDrawSize.
            double fSizeMax = getMaxSize();                                     // Größte Ausdehnung des Behälters in mm
            // Example: H 2000, D 1000, vertical cylinder, height 180 gives scale 180/2000 = 0.09
            // px/mm and fDrawSize 90.
            double fDrawSize = H * height / fSizeMax / 2;                       // obere Füllstandsmarkierung im Zeichenbereich in Pixeln
            // Measured up from the bottom line; with Hmark 1500 in the example above this is 90 -
            // 135 = -45, above the centre.
            double fDrawHs = fDrawSize - Hmark * height / fSizeMax;             // untere Füllstandsmarkierung im Zeichenbereich in Pixeln
            double fDrawHmeasuringLine = Hs * height / fSizeMax;                // Messstrecke im Zeichenbereich in Pixeln

            // The measuring line hangs below the tank bottom on the centre axis, from +fDrawSize
            // down by Hs in pixels.
            drawingGroup.Children.Add(lineDrawing(new Point(0, fDrawSize), new Point(0, fDrawSize + fDrawHmeasuringLine)));

            // Prozent- und Literwerten
            Size size4 = getTextSize("20 mA =");
            // Both label widths are taken from fixed sample strings, so the left label column has
            // the same layout in either bMCN branch.
            Size size20 = getTextSize(CMediaResources.languageStrings["strOverviewMCN"] + "/R");
            double fSizeHalfHeight = size20.Height / 2;
            // Left edge of the label column, outside the drawing area by the width of both labels
            // plus two margins.
            double fDrawingSizeLeft = -width / 2 - size4.Width - DEFAULT_MARGIN - size20.Width - DEFAULT_MARGIN;

            // With bMCN the "20 mA" label sits at the top line and the fill limit percentage at
            // the permissible-height line. Otherwise "20 mA" moves to the permissible-height line.
            // The ±half-height offsets put top labels just above their line and lower labels just
            // below it, since textDrawing already centres text on its point.
            if (bMCN)
            {
                //Beschriftung für  Litern und Turn down bezogen auf MCN
                drawingGroup.Children.Add(textDrawing("20 mA =", new Point(fDrawingSizeLeft, -fDrawSize - fSizeHalfHeight), TextAlignment.Left));       
                drawingGroup.Children.Add(textDrawing(CMediaResources.languageStrings["strOverviewMCN"] + "/R", new Point(fDrawingSizeLeft + DEFAULT_MARGIN + size4.Width, -fDrawSize - fSizeHalfHeight), TextAlignment.Left));
                drawingGroup.Children.Add(textDrawing(String.Format("{0} %  =", Math.Round(fillingLimit)), new Point(fDrawingSizeLeft, fDrawHs + fSizeHalfHeight), TextAlignment.Left));                       
                drawingGroup.Children.Add(textDrawing(CMediaResources.languageStrings["strOverviewSCN"], new Point(fDrawingSizeLeft + DEFAULT_MARGIN + size4.Width, fDrawHs + fSizeHalfHeight), TextAlignment.Left));
            }
            else
            {
                drawingGroup.Children.Add(textDrawing("20 mA =", new Point(fDrawingSizeLeft, fDrawHs + fSizeHalfHeight), TextAlignment.Left));
                drawingGroup.Children.Add(textDrawing(CMediaResources.languageStrings["strOverviewMCN"], new Point(fDrawingSizeLeft + DEFAULT_MARGIN + size4.Width, -fDrawSize - fSizeHalfHeight), TextAlignment.Left));
                drawingGroup.Children.Add(textDrawing(CMediaResources.languageStrings["strOverviewSCN"] + "/R", new Point(fDrawingSizeLeft + DEFAULT_MARGIN + size4.Width, fDrawHs + fSizeHalfHeight), TextAlignment.Left));
            }
            // The single-point lineDrawing runs from the given point to the centre axis x = 0, so
            // these are level lines from the left edge to the centre.
            drawingGroup.Children.Add(lineDrawing(new Point(-width / 2, -fDrawSize)));
            drawingGroup.Children.Add(lineDrawing(new Point(-width / 2, fDrawHs)));
            drawingGroup.Children.Add(textDrawing("4 mA", new Point(fDrawingSizeLeft, fDrawSize), TextAlignment.Left));
            drawingGroup.Children.Add(lineDrawing(new Point(-width / 2, fDrawSize)));


            // In overview mode limit levels are placed from the bottom line by limit × scale and
            // labelled right-aligned at the right edge. Otherwise the dimension arrows for fill
            // height, permissible height and measuring line are drawn.
            if (isOverview)
            {
                // max. Füllhöhe und nutzbarer Bereich werden im Übersichtsmodus nicht angezeigt, statt dessen Messbereichsgrenzen als Beschriftungsskala
                if (textLimit1 != "" && isLimit1Active)
                {
                    drawLegend(drawingGroup, textLimit1, width / 2, fDrawSize - limit1 * height / fSizeMax, TextAlignment.Right);
                }
                if (isLimit2Active)
                {
                    drawLegend(drawingGroup, textLimit2, width / 2, fDrawSize - limit2 * height / fSizeMax, TextAlignment.Right);
                }
            }
            else
            {
                // max. Füllhöhe Beschriftung und Beschriftung der permissible height
                Size size1;
                // Label widths include one margin each and fix where the permissible-height arrow
                // stands in the right half.
                Size size2;
                size1 = getTextSize(textH);
                size1.Width += DEFAULT_MARGIN;
                size2 = getTextSize(textHvalid);
                size2.Width += DEFAULT_MARGIN;
                // x of the permissible-height and measuring-line arrows: left of the right edge by
                // the fill-height label width, a margin and half the permissible-height label
                // width.
                double drawingSizeLeft = width / 2 - (size1.Width + DEFAULT_MARGIN + size2.Width / 2);
                // Reference lines from the arrows to the centre axis at the top, at the
                // permissible height and at the bottom, plus a full-width line at the lower end of
                // the measuring line.
                drawingGroup.Children.Add(lineDrawing(new Point(width / 2, -fDrawSize)));
                drawingGroup.Children.Add(lineDrawing(new Point(drawingSizeLeft + DEFAULT_MARGIN, fDrawHs)));
                String strTankGaugePipe = CMediaResources.languageStrings["strTankGaugePipe"];
                drawingGroup.Children.Add(textDrawing(strTankGaugePipe, new Point(-width/2, fDrawHs + getTextSize(strTankGaugePipe).Height / 2), TextAlignment.Left));
                drawingGroup.Children.Add(lineDrawing(new Point(drawingSizeLeft + getTextSize(strTankGaugePipe).Height / 2, fDrawSize)));
                drawingGroup.Children.Add(lineDrawing(new Point(-width / 2, fDrawSize + fDrawHmeasuringLine), new Point(width / 2, fDrawSize + fDrawHmeasuringLine)));

                // Füllhöhen
                drawLegendArrow(drawingGroup, textHvalid, new Point(drawingSizeLeft, fDrawSize), new Point(drawingSizeLeft, fDrawHs));
                // The fill-height arrow runs from the lower end of the measuring line up to the
                // top, so it covers both tank height and measuring line.
                drawLegendArrow(drawingGroup, textH, new Point(width / 2 - size1.Width / 2, fDrawSize + fDrawHmeasuringLine), new Point(width / 2 - size1.Width / 2, -fDrawSize));
                // With no measuring line both arrow ends would coincide, so that arrow is left
                // out.
                if (Hs > 0)
                {
                    drawLegendArrow(drawingGroup, textHs, new Point(drawingSizeLeft, fDrawSize + fDrawHmeasuringLine), new Point(drawingSizeLeft, fDrawSize));
                }

                // Only shapes with a true diameter get a diameter arrow; other shapes, such as the
                // characteristic outline, get none.
                switch (type)
                {
                    case EContainerType.VERTICAL_CYLINDER:
                    case EContainerType.HORIZONTAL_CYLINDER:
                    case EContainerType.BALL:
                        {
                            // Behälterdurchmesser Beschriftung 
                            DrawingGroup drawingGroup2 = new DrawingGroup
                            {
                                Transform = new RotateTransform(90 - angle)
                            };
                            // The arrow is drawn horizontally across the centre and rotated by the
                            // same 90 - angle as the cylinder outline, so it lies across the tank.
                            double fDrawD = D * height / fSizeMax / 2;       // Behälterdurchmesser im Zeichenbereich in Pixeln
                            drawLegendArrow(drawingGroup2, textDI, new Point(-fDrawD, 0), new Point(fDrawD, 0));
                            drawingGroup.Children.Add(drawingGroup2);
                            break;
                        }
                }
            }

            // Frozen so the drawing can be used as a read-only DrawingImage source.
            drawingGroup.Freeze();
            return drawingGroup;
        }

        /// <summary>
        /// Transparent rectangle covering the whole drawing area, centred on the origin; it only
        /// sets the bounds.
        /// </summary>
        private GeometryDrawing backgroundDrawing(Brush a_brush, Pen a_pen)
        {
            GeometryDrawing backgroundDrawing = new GeometryDrawing();
            backgroundDrawing.Brush = a_brush;
            backgroundDrawing.Pen = a_pen;

            GeometryGroup geometryGroup = new GeometryGroup();

            RectangleGeometry rectangleGeometry = new RectangleGeometry(new Rect(-width / 2, -height / 2, width, height));
            geometryGroup.Children.Add(rectangleGeometry);
            
            backgroundDrawing.Geometry = geometryGroup;
            return backgroundDrawing;
        }

        /// <summary>
        /// Größte Ausdehnung des Behälters.
        /// </summary>      
        private double getMaxSize()
        {
            // Starts from the tank height and takes the length L for horizontal cylinders or the
            // diameter D otherwise if larger. Example: horizontal cylinder with H 1200 and L 3000
            // gives 3000.
            double fResult = H;

            if (type == EContainerType.HORIZONTAL_CYLINDER)
            {
                if (L > H)
                    fResult = L;
            }
            else
            {
                if (D > H)
                    fResult = D;
            }

            return fResult;
        }

        /// <summary>
        /// Builds one tank layer. With a_bTank the whole outline is returned; without it, a
        /// rectangle from the top down to the permissible height is cut away so only the filled
        /// part remains. fDrawD and fDrawH are half extents in pixels.
        /// </summary>
        private GeometryDrawing tankDrawing(Point a_center, Brush a_brush, Pen a_pen, bool a_bTank)
        {
            GeometryDrawing tankDrawing = new GeometryDrawing();
            tankDrawing.Brush = a_brush;
            tankDrawing.Pen = a_pen;

            GeometryGroup geometryGroup = new GeometryGroup();

            double fDrawingSizeMax = getMaxSize();
            double fDrawD = D * height / fDrawingSizeMax / 2;                   // Behältertdurchmesser im Zeichenbereich
            double fDrawH = H * height / fDrawingSizeMax / 2;                   // max. Füllhöhe im Zeichenbereich
            Geometry geometry;

            switch (type)
            {
                // A ball and any unlisted type are drawn as a circle of the drawn diameter.
                case EContainerType.BALL:
                    geometry = new EllipseGeometry(a_center, fDrawD, fDrawD);
                    break;
                // Outline from the characteristic: each step between grid points gives a
                // cross-section area ΔY/ΔX, taken as π r², so r = sqrt(area / π). The left side is
                // traced from the bottom centre upwards, then the top centre, then the right side
                // downwards and back to the bottom. Consecutive points need different levels or
                // the division fails.
                case EContainerType.CHARACTERISTIC:
                    geometry = new PathGeometry();
                    PathFigure pathFigure = new PathFigure();
                    pathFigure.StartPoint = new Point(a_center.X, a_center.Y + fDrawH);
                    for (int i = 1; i < gridPoints; i++)
                    {
                        // Querschnittsfläche pi * r²
                        double radius = Math.Sqrt((characteristic[i].Y - characteristic[i - 1].Y) / (characteristic[i].X - characteristic[i - 1].X) / Math.PI) * height / fDrawingSizeMax;
                        // Level of point i in pixels from the bottom; as the last level equals H,
                        // the last point lands on the top at -fDrawH.
                        double fH = characteristic[i].X * height / fDrawingSizeMax;
                        pathFigure.Segments.Add(new LineSegment(new Point(a_center.X - radius, a_center.Y + fDrawH - fH), true));
                    }
                    pathFigure.Segments.Add(new LineSegment(new Point(a_center.X, a_center.Y - fDrawH), true));
                    for (int i = gridPoints - 1; i >= 1; i--)
                    {
                        double radius = Math.Sqrt((characteristic[i].Y - characteristic[i - 1].Y) / (characteristic[i].X - characteristic[i - 1].X) / Math.PI) * height / fDrawingSizeMax;
                        double fH = characteristic[i].X * height / fDrawingSizeMax;
                        pathFigure.Segments.Add(new LineSegment(new Point(a_center.X + radius, a_center.Y + fDrawH - fH), true));
                    }
                    pathFigure.Segments.Add(new LineSegment(new Point(a_center.X, a_center.Y + fDrawH), true));
                    ((PathGeometry)geometry).Figures.Add(pathFigure);
                    break;
                case EContainerType.VERTICAL_CYLINDER:
                case EContainerType.HORIZONTAL_CYLINDER:
                    // The shape is built upright and turned by 90 - angle degrees about the
                    // origin, where every caller places its centre: angle 90 leaves it upright,
                    // angle 0 turns it a quarter turn.
                    geometry = new PathGeometry();
                    geometry.Transform = new RotateTransform(90-angle);
                    PathFigure pathFigure2 = new PathFigure();
                    if (type == EContainerType.HORIZONTAL_CYLINDER)
                    {
                        // For a horizontal cylinder the shape's long half-extent comes from L
                        // instead of H.
                        fDrawH = L * height / fDrawingSizeMax / 2;
                    }

                    if (bottom == EContainerBottomShape.FLAT)
                    {
                        pathFigure2.StartPoint = new Point(a_center.X - fDrawD, a_center.Y - fDrawH);
                        pathFigure2.Segments.Add(new LineSegment(new Point(a_center.X - fDrawD, a_center.Y + fDrawH), true));
                        pathFigure2.Segments.Add(new LineSegment(new Point(a_center.X + fDrawD, a_center.Y + fDrawH), true));
                        pathFigure2.Segments.Add(new LineSegment(new Point(a_center.X + fDrawD, a_center.Y - fDrawH), true));
                        pathFigure2.Segments.Add(new LineSegment(new Point(a_center.X - fDrawD, a_center.Y - fDrawH), true));
                    }
                    else
                    {
                        // Arched ends: the straight sides are shortened at each end by the end
                        // height Hb, and arcs of the end radius join the corners, so the ends
                        // bulge out towards the full half-length.
                        double fDrawRadius = radius * height / fDrawingSizeMax;    // Radius im Zeichenbereich in Pixeln
                        double fDrawEndH = Hb * height / fDrawingSizeMax;        // Bodenhöhe im Zeichenbereich in Pixeln
                        pathFigure2.StartPoint = new Point(a_center.X - fDrawD, a_center.Y - (fDrawH - fDrawEndH));
                        pathFigure2.Segments.Add(new LineSegment(new Point(a_center.X - fDrawD, a_center.Y + (fDrawH - fDrawEndH)), true));
                        pathFigure2.Segments.Add(new ArcSegment(new Point(a_center.X + fDrawD, a_center.Y + (fDrawH - fDrawEndH)), new Size(fDrawRadius, fDrawRadius), 0, false, SweepDirection.Counterclockwise, true));
                        pathFigure2.Segments.Add(new LineSegment(new Point(a_center.X + fDrawD, a_center.Y - (fDrawH - fDrawEndH)), true));
                        pathFigure2.Segments.Add(new ArcSegment(new Point(a_center.X - fDrawD, a_center.Y - (fDrawH - fDrawEndH)), new Size(fDrawRadius, fDrawRadius), 0, false, SweepDirection.Counterclockwise, true));
                    }
                    ((PathGeometry)geometry).Figures.Add(pathFigure2);
                    break;
                default:
                    geometry = new EllipseGeometry(a_center, fDrawD, fDrawD);
                    break;
            }

            // The tank layer keeps the full outline; the liquid layer cuts off the unfilled top.
            if (a_bTank)
            {
                geometryGroup.Children.Add(geometry);
            }
            else
            {
                RectangleGeometry rectangle;

                // For horizontal cylinders and balls the fill is measured across the diameter.
                // Example: D 1000, Hmark 600 removes 40 % of 2 × fDrawD from the top and keeps the
                // lower 60 %.
                if (type == EContainerType.HORIZONTAL_CYLINDER || type == EContainerType.BALL)
                {
                    rectangle = new RectangleGeometry(new Rect(new Point(a_center.X - width / 2, a_center.Y - fDrawD), new Size(width, fDrawD * 2 * (1 - Hmark / D))));
                }
                else
                {
                    // For the other shapes the cut is taken along the height; Hmark equal to H
                    // removes nothing.
                    Point point = new Point(a_center.X - width / 2, a_center.Y - fDrawH);
                    Size size = new Size(width, fDrawH * 2 * (1 - Hmark / H));
                    rectangle = new RectangleGeometry(new Rect(point, size));                    
                }

                Geometry e = Geometry.Combine(geometry, rectangle, GeometryCombineMode.Exclude, Transform.Identity);
                geometryGroup.Children.Add(e);
            }

            tankDrawing.Geometry = geometryGroup;
            return tankDrawing;
        }

        /// <summary>
        /// Ermittelt den Behälter für den Chart
        /// </summary>      
        public static Image drawContainerImage (IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo)
        {
            // Behälterobjekt erzeugen
            int nArrayIndex = 0;
            // The short names are read at fixed parameter positions before the factory calls.
            // nArrayIndex is still 0 here, so the last one reads index 12.
            string strHeightShortName = a_parameters[5].shortName;
            string strPermissibleHeightShortName = a_parameters[8].shortName;
            string strMeasuringLineShortName = a_parameters[9].shortName;
            string strMeasuringLineHeightShortName = a_parameters[nArrayIndex + 12].shortName;
            // The factory calls share nArrayIndex by reference and read one after another, so
            // their order must stay as it is.
            CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref nArrayIndex);
            CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref nArrayIndex);
            CContainerSystem containerSystem = CMediaFactory.createContainerSystemFromData(a_parameters, ref nArrayIndex);

            // Stützstellen übernehmen
            container.init(characteristic.gridPoints);

            // Stützstellen erzeugen 
            bool isValid = container.isValid;
            characteristic.init(container, 1000);

            // Chart erzeugen
            double nMesureLineHeight = container.measuringLineHeight;
            // The label names are passed by position to the overload below, which gives them its
            // own parameter meanings.
            Image image = drawContainerImage(container, strHeightShortName, strPermissibleHeightShortName, strMeasuringLineShortName, nMesureLineHeight, strMeasuringLineHeightShortName, containerSystem.nominalCapacity, characteristic);
            image.Margin = new Thickness(DEFAULT_MARGIN);

            return image;
        }
        /// <summary>
        /// Fills a new drawing from the container and characteristic and wraps the finished tank
        /// drawing in an Image. The main window is the element used for text DPI and formatting
        /// mode, so an application main window must exist.
        /// </summary>
        public static Image drawContainerImage(CContainer a_container, string a_strDiameterShortName, string a_strHeightShortName, string a_strPermissibleHeightShortName, double a_fMeasuringLineHeight,
            string a_strMeasuringLineShortName, ENominalCapacity a_nominalCapacity, CCharacteristic a_characteristic)
        {
            // Zeichnet ein Bild des Behälter mit Wasserspiegel
            CContainerDrawing drawContainer = new CContainerDrawing(Application.Current.MainWindow);

            #region Behälterdaten
            // Behälterdaten
            drawContainer.isOverview = false;
            drawContainer.type = a_container.type;
            drawContainer.bottom = a_container.bottomShape;
            drawContainer.D = a_container.diameter;
            drawContainer.L = a_container.height;
            drawContainer.Hmark = a_container.permissibleHeight;
            drawContainer.angle = a_container.angle;
            drawContainer.fillingLimit = a_container.permissibleFillingLimit;
            // With end parts present, their average radius becomes the arc radius of both ends;
            // without any, the radius is 0.
            if (a_container.parts.Any(item => item is CContainerEnd))
            {
                // den Behälter charakterisierenden Radius übernehmen
                drawContainer.radius = a_container.parts.Where(part => part is CContainerEnd).Select(part => ((CContainerEnd)part).radius).Average();
            }
            else
            {
                drawContainer.radius = 0;
            }
            #endregion

            #region  Messstrecke und ob Grenzwerte angezeigt werden

            // Messstrecke und ob Grenzwerte angezeigt werden
            drawContainer.Hs = a_fMeasuringLineHeight;

            // Bezeichnung
            drawContainer.bMCN = a_nominalCapacity == ENominalCapacity.MAX;
            #endregion

            #region Stützstellen
            // Stützstellen
            drawContainer.gridPoints = a_characteristic.gridPoints.Count;
            // Grid points become points with level as X and volume as Y; the last level then gives
            // H.
            drawContainer.characteristic = new List<Point>(a_characteristic.gridPoints.Count);
            foreach (CGridPoint gridPont in a_characteristic.gridPoints)
            {
                drawContainer.characteristic.Add(new Point(gridPont.level, gridPont.volume));
            }
            #endregion
          
            // Anzeigebeschriftungen
            drawContainer.textDI = a_strDiameterShortName;
            drawContainer.textH = a_strHeightShortName;
            drawContainer.textHvalid = a_strPermissibleHeightShortName;
            drawContainer.textHs = a_strMeasuringLineShortName;

            // Bild erzeugen
            Image image = new Image();
            // The image scales uniformly up or down to fit its space but keeps at least 600 × 300.
            image.Stretch = System.Windows.Media.Stretch.Uniform;
            image.StretchDirection = StretchDirection.Both;
            image.MinWidth = 600;
            image.MinHeight = 300;
            image.Source = new DrawingImage(drawContainer.createTankDrawing());
            return image;
        }

        /// <summary>
        /// Draws a label at the given position and a level line from beside the label to the centre
        /// axis. For left alignment the line starts right of the text, for right alignment left of
        /// it. Other alignments draw nothing.
        /// </summary>
        private void drawLegend(DrawingGroup drawingGroup, String a_strText, double a_fPositionX, double a_fPositionY, TextAlignment a_alignment)
        {
            Size sizeText = getTextSize(a_strText);
            switch (a_alignment)
            {
                case TextAlignment.Left:
                    drawingGroup.Children.Add(textDrawing(a_strText, new Point(a_fPositionX, a_fPositionY), a_alignment));
                    drawingGroup.Children.Add(lineDrawing(new Point(a_fPositionX + sizeText.Width + DEFAULT_MARGIN, a_fPositionY)));
                    break;
                case TextAlignment.Right:
                    drawingGroup.Children.Add(textDrawing(a_strText, new Point(a_fPositionX, a_fPositionY), a_alignment));
                    drawingGroup.Children.Add(lineDrawing(new Point(a_fPositionX - sizeText.Width - DEFAULT_MARGIN, a_fPositionY)));
                    break;
            }
        }

        /// <summary>
        /// Text is built as black filled geometry in Tahoma, with ARROW_SIZE as the em size and the
        /// invariant culture. The alignment decides whether the point is the left edge, right edge
        /// or centre of the text.
        /// </summary>
        private GeometryDrawing textDrawing(String a_strText, Point a_startPoint, TextAlignment a_textAlignement)
        {
            GeometryDrawing textDrawing = new GeometryDrawing();
            textDrawing.Brush = Brushes.Black;

            GeometryGroup geometryGroup = new GeometryGroup();

            FormattedText formattedText = new FormattedText(a_strText, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, m_typeFace, ARROW_SIZE, Brushes.Black, null, TextOptions.GetTextFormattingMode(m_frameworkElement), VisualTreeHelper.GetDpi(m_frameworkElement).PixelsPerDip);
            formattedText.TextAlignment = a_textAlignement;

            //verschiebe den Punkt, bündig mit der Figurmitte des Pfeils
            a_startPoint.Y -= formattedText.Height / 2;
            geometryGroup.Children.Add(formattedText.BuildGeometry(a_startPoint));

            textDrawing.Geometry = geometryGroup;

            return textDrawing;
        }

        /// <summary>
        /// Berechnet anhand der Position die Pixel für den Linien Beginn
        /// Endposition der Linie ginkt bis zum Rand im Zeichenfeld
        /// </summary>      
        private GeometryDrawing lineDrawing(Point a_startPoint)
        {
            // The end keeps the start's y and sets x to 0, giving a horizontal line to the centre
            // axis from either side.
            return lineDrawing(a_startPoint, new Point(0, a_startPoint.Y));
        }

        /// <summary>
        /// Berechnet anhand von zwei Positionen, die Pixel für den Linien Beginn 
        /// und die Endpositionen
        /// </summary>      
        private GeometryDrawing lineDrawing(Point a_startPoint, Point a_endPoint)
        {
            // One-pixel black stroke; the brush has no effect on a line geometry.
            GeometryDrawing textDrawing = new GeometryDrawing();
            textDrawing.Brush = Brushes.Black;

            GeometryGroup geometryGroup = new GeometryGroup();

            textDrawing.Pen = new Pen(new SolidColorBrush(Colors.Black), 0);
            textDrawing.Pen.Thickness = 1;
            LineGeometry line = new LineGeometry(a_startPoint, a_endPoint);
            geometryGroup.Children.Add(line);

            textDrawing.Geometry = geometryGroup;

            return textDrawing;
        }

        private Size getTextSize(String a_strText)
        {
            // Uses the same font, size and DPI as textDrawing, so measured sizes match the drawn
            // text.
            FormattedText formattedText = new FormattedText(a_strText, System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, m_typeFace, ARROW_SIZE, Brushes.Black, null, TextOptions.GetTextFormattingMode(m_frameworkElement), VisualTreeHelper.GetDpi(m_frameworkElement).PixelsPerDip);
            return new Size(formattedText.Width, formattedText.Height);
        }

        /// <summary>
        /// White box behind a centred label, so the dimension line under it does not cross the
        /// text.
        /// </summary>
        private GeometryDrawing rectangleTextDrawing(Point a_point, String a_strText)
        {
            GeometryDrawing textDrawing = new GeometryDrawing();
            textDrawing.Brush = Brushes.White;

            GeometryGroup geometryGroup = new GeometryGroup();

            Size size = getTextSize(a_strText);
            textDrawing.Pen = new Pen(new SolidColorBrush(Colors.Black), 0);
            textDrawing.Pen.Thickness = 1;

            //verschiebe den Punkt an den Ursprung des Rectangle + 2.5 Abstand
            a_point.Offset(- size.Width / 2 - DEFAULT_MARGIN / 2, - size.Height / 2 - DEFAULT_MARGIN / 2);

            //Vergroeßere das Rectangle um 5 Pixel Abstand
            size.Width += DEFAULT_MARGIN;
            size.Height += DEFAULT_MARGIN;

            RectangleGeometry rectangle = new RectangleGeometry { Rect = new Rect(a_point, size) };
            geometryGroup.Children.Add(rectangle);

            textDrawing.Geometry = geometryGroup;

            return textDrawing;
        }

        /// <summary>
        /// Open arrowhead with its tip at a_point: two strokes reach ARROW_SIZE back and
        /// ARROW_ACUTENESS to each side. It points towards +x at angle 0 and is turned about the
        /// tip; with y downwards, 90 points down and -90 up.
        /// </summary>
        private GeometryDrawing arrowDrawing(Point a_point, double a_angle)
        {
            GeometryDrawing arrowDrawing = new GeometryDrawing();

            arrowDrawing.Pen = new Pen(new SolidColorBrush(Colors.Black), 1);
            Geometry geometry = new PathGeometry();
            geometry.Transform = new RotateTransform(a_angle, a_point.X, a_point.Y);
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = new Point(a_point.X - ARROW_SIZE, a_point.Y - ARROW_ACUTENESS);
            pathFigure.Segments.Add(new LineSegment(a_point, true));
            pathFigure.Segments.Add(new LineSegment(new Point(a_point.X - ARROW_SIZE, a_point.Y + ARROW_ACUTENESS), true));
            ((PathGeometry)geometry).Figures.Add(pathFigure);
            arrowDrawing.Geometry = geometry;

            return arrowDrawing;
        }

        /// <summary>
        /// Draws a dimension line between two points with outward arrowheads and a boxed label at
        /// its middle. A vertical line gets a downward head at a_point1 and an upward head at
        /// a_point2, so a_point1 must be the lower point. A horizontal line expects a_point1 on the
        /// left.
        /// </summary>
        private void drawLegendArrow(DrawingGroup drawingGroup, String a_strText, Point a_point1, Point a_point2)
        {
            Point point;
            point = new Point((a_point1.X + a_point2.X) / 2, (a_point1.Y + a_point2.Y) / 2);
            drawingGroup.Children.Add(lineDrawing(a_point1, a_point2));
            if (a_point1.X == a_point2.X)
            {
                drawingGroup.Children.Add(arrowDrawing(a_point1, 90));
                drawingGroup.Children.Add(arrowDrawing(a_point2, -90));
            }
            if (a_point1.Y == a_point2.Y)
            {
                drawingGroup.Children.Add(arrowDrawing(a_point1, 180));
                drawingGroup.Children.Add(arrowDrawing(a_point2, 0));
            }
            // The white box is added before the text so the text is painted over it.
            drawingGroup.Children.Add(rectangleTextDrawing(point, a_strText));
            drawingGroup.Children.Add(textDrawing(a_strText, point, TextAlignment.Center));
        }
    }
}
