using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.Trovis5007_TV4.Containers
{
    public class CContainerImageDrawing
    {
        /// <summary>
        /// Create an image for the tank
        /// </summary>
        /// <param name="a_tankInfo">Information for the tank</param>
        /// <param name="a_showFilling">Boolean to enable painting the filling in the tank</param>
        /// <returns>DrawingImage of the tank</returns>
        public DrawingImage CreateTankImage(CUserDatabaseTankInfo a_tankInfo, Boolean a_showFilling)
        {
            // All tank dimensions are scaled by this factor into drawing units.
            Int32 ZOOM = 20;
            Double lWidth = a_tankInfo.diameter * ZOOM;
            Double lLength = a_tankInfo.length * ZOOM;
            // The dished-end radius is kept at half the diameter or more.
            Double lFlangingRadius = (a_tankInfo.bottomRadius < a_tankInfo.diameter / 2) ? a_tankInfo.diameter / 2 * ZOOM : a_tankInfo.bottomRadius * ZOOM;  // diameter half of width, flangingRadius must not be smaller
            // The corner radius is kept at half the diameter or less, so both radii stay within
            // the vessel.
            Double lFlangingEdgeRadius = (a_tankInfo.bottomCornerRadius > a_tankInfo.diameter / 2) ? a_tankInfo.diameter / 2 * ZOOM : a_tankInfo.bottomCornerRadius * ZOOM; // diameter/2 same as width, flangingEdgeRadius smaller width
            Double lCylindricRadius = lWidth / 2;
            Double lCylindricRadiusMinusFlangingRadius = (lWidth / 2) - lFlangingEdgeRadius;
            // This is how far the curved end reaches along the axis; the half length below is
            // shortened by it so that the ends fit inside the total length.
            Double lTrapeze = lFlangingRadius - System.Math.Sqrt((lFlangingEdgeRadius + (lCylindricRadiusMinusFlangingRadius) - lFlangingRadius) * (lFlangingEdgeRadius - (lCylindricRadiusMinusFlangingRadius) - lFlangingRadius));
            Double lHalfLength = (lLength / 2) - (lTrapeze);
            // The angle at which the corner arc meets the dished-end arc; when both radii are
            // equal the ends are hemispherical and the angle is a right angle.
            Double lPhi = (lFlangingRadius == lFlangingEdgeRadius) ? System.Math.PI / 2 : System.Math.Asin((lWidth / 2 - lFlangingEdgeRadius) / (lFlangingRadius - lFlangingEdgeRadius));
            Double lRadiiIntersectionPointX = lLength / 2 - lFlangingRadius + (lFlangingRadius - lFlangingEdgeRadius) * System.Math.Cos(lPhi) + lFlangingEdgeRadius * System.Math.Cos(lPhi);
            Double lRadiiIntersectionPointY = lFlangingRadius * System.Math.Sin(lPhi);

            // Flat-bottomed vessels other than tank containers are drawn with full-length straight
            // sides and no curved ends.
            if (a_tankInfo.bottomShape == EContainerBottomShape.FLAT && a_tankInfo.containerType != EContainerType.HORIZONTAL_CYLINDER)
            {
                lFlangingRadius = 0;
                lFlangingEdgeRadius = 0;
                lHalfLength = lLength / 2;
            }

            PathGeometry lPathGeometry = createContainerGeometryPath(a_tankInfo, lHalfLength, lCylindricRadius,
                lFlangingEdgeRadius, lRadiiIntersectionPointX, lRadiiIntersectionPointY, lFlangingRadius);

            GeometryDrawing lBackground = new GeometryDrawing()
            {
                Geometry = lPathGeometry,
                Brush = Brushes.Gray,
            };

            DrawingGroup dg = new DrawingGroup();
            dg.Children.Add(lBackground);

            // The filling goes between the grey background and the outline, so the outline stays
            // visible on top of it.
            if (a_showFilling)
            {
                dg.Children.Add(createFilling(a_tankInfo, lWidth, lLength, lCylindricRadius, lPathGeometry));
            }

            GeometryDrawing lOutline = new GeometryDrawing()
            {
                Geometry = lPathGeometry,
                Pen = new Pen(Brushes.Black, (lWidth + lLength) / 70),
            };
            dg.Children.Add(lOutline);

            // Encapsulate the group in an image for display somewhere on screen
            DrawingImage lImage = new DrawingImage(dg);
            // Freezing makes the image read-only and lets it be used from other threads.
            lImage.Freeze();
            return lImage;
        }

        /// <summary>
        /// Create an arc segment
        /// </summary>
        /// <param name="a_pointX">Point x position</param>
        /// <param name="a_pointY">Point y position</param>
        /// <param name="a_radius">Radius for the arc segment</param>
        /// <returns>Arc segment</returns>
        private ArcSegment createArcSegment(Double a_pointX, Double a_pointY, Double a_radius)
        {
            // Each arc is drawn counterclockwise as a small arc with an upright ellipse.
            return new ArcSegment(new Point(a_pointX, a_pointY), new Size(a_radius, a_radius), 0, false, SweepDirection.Counterclockwise, true);
        }

        /// <summary>
        /// Create the path geometry for a container
        /// </summary>
        /// <param name="a_tankInfo">Information for the tank</param>
        /// <param name="a_halfContainerlength">Length divided by half</param>
        /// <param name="a_cylindricRadius">Radius for the cylinder</param>
        /// <param name="a_bottomFlangingRadius">Bottom flange radius</param>
        /// <param name="a_radiiIntersectionPointX">Point for intersection of radii x position</param>
        /// <param name="a_radiiIntersectionPointY">Point for intersection of radii y position</param>
        /// <param name="a_bottomRadius">Bottom radius for the rounded corner</param>
        /// <returns>The path geometry</returns>
        private PathGeometry createContainerGeometryPath(CUserDatabaseTankInfo a_tankInfo, Double a_halfContainerlength,
            Double a_cylindricRadius, Double a_bottomFlangingRadius, Double a_radiiIntersectionPointX, Double a_radiiIntersectionPointY,
            Double a_bottomRadius)
        {
            PathSegmentCollection lPathSegments = new PathSegmentCollection();
            // The figure starts at the origin; this first segment is unstroked, so no line is
            // drawn from the centre to the top edge.
            lPathSegments.Add(new LineSegment(new Point(a_halfContainerlength, a_cylindricRadius), false));
            // A zero dished-end radius marks the flat-bottom case, where each end is drawn as a
            // single arc.
            if (a_bottomFlangingRadius != 0)
            {
                lPathSegments.Add(createArcSegment(a_radiiIntersectionPointX, a_radiiIntersectionPointY, a_bottomFlangingRadius));
                lPathSegments.Add(createArcSegment(a_radiiIntersectionPointX, -a_radiiIntersectionPointY, a_bottomRadius));
                lPathSegments.Add(createArcSegment(a_halfContainerlength, -a_cylindricRadius, a_bottomFlangingRadius));
            }
            else
            {
                lPathSegments.Add(createArcSegment(a_halfContainerlength, -a_cylindricRadius, a_bottomRadius));
            }
            lPathSegments.Add(new LineSegment(new Point(-a_halfContainerlength, -a_cylindricRadius), true));
            if (a_bottomFlangingRadius != 0)
            {
                lPathSegments.Add(createArcSegment(-a_radiiIntersectionPointX, -a_radiiIntersectionPointY, a_bottomFlangingRadius));
                lPathSegments.Add(createArcSegment(-a_radiiIntersectionPointX, a_radiiIntersectionPointY, a_bottomRadius));
                lPathSegments.Add(createArcSegment(-a_halfContainerlength, a_cylindricRadius, a_bottomFlangingRadius));
            }
            else
            {
                lPathSegments.Add(createArcSegment(-a_halfContainerlength, a_cylindricRadius, a_bottomRadius));
            }
            lPathSegments.Add(new LineSegment(new Point(a_halfContainerlength, a_cylindricRadius), true));

            PathFigure figure = new PathFigure(new Point(0, 0), lPathSegments, false);
            PathGeometry lPathGeometry = new PathGeometry();
            lPathGeometry.Figures.Add(figure);
            // Vertical tanks are drawn as horizontal ones and turned 90 degrees.
            if (a_tankInfo.containerType == EContainerType.VERTICAL_CYLINDER)
            {
                lPathGeometry.Transform = new RotateTransform(90);
            }
            return lPathGeometry;
        }

        /// <summary>
        /// Create filling for the tank
        /// </summary>
        /// <param name="a_tankInfo">Information for the tank</param>
        /// <param name="a_containerDiameter">Diameter for the container</param>
        /// <param name="a_containerLength">Length for the container</param>
        /// <param name="a_cylindricRadius">Radius for the cylinder</param>
        /// <param name="a_pathGeometry">The path geometry (context) to paint in</param>
        /// <returns>Geometrydrawing for the painting of the filling</returns>
        private GeometryDrawing createFilling(CUserDatabaseTankInfo a_tankInfo, Double a_containerDiameter, Double a_containerLength,
            Double a_cylindricRadius, Geometry a_pathGeometry)
        {
            RectangleGeometry lFillingGeometry;
            // Tank containers and rail cars fill across the diameter; other types fill along the
            // length, which the vertical rotation turns upright.
            if (a_tankInfo.containerType == EContainerType.HORIZONTAL_CYLINDER || a_tankInfo.containerType == EContainerType.HORIZONTAL_CYLINDER)
            {
                // Example: diameter 200 with a filling limit of 80 gives a height of 160, measured
                // up from the bottom edge.
                Double lFillingHeight = a_containerDiameter * a_tankInfo.fillingLimit / 100;
                lFillingGeometry = new RectangleGeometry(new Rect(new Point(-a_containerLength / 2, a_cylindricRadius - lFillingHeight),
                new Size(a_containerLength, lFillingHeight)));
            }
            else
            {
                Double lFillingHeight = a_containerLength * a_tankInfo.fillingLimit / 100;
                lFillingGeometry = new RectangleGeometry(new Rect(new Point(-a_containerDiameter / 2, a_containerLength / 2 - lFillingHeight),
                new Size(a_containerDiameter, lFillingHeight)));
            }

            // Intersecting the rectangle with the outline keeps the filling inside the curved
            // ends.
            CombinedGeometry lIntersectGeometry = new CombinedGeometry(GeometryCombineMode.Intersect, a_pathGeometry, lFillingGeometry);
            return new GeometryDrawing()
            {
                Geometry = lIntersectGeometry,
                Brush = Brushes.LightSteelBlue,
            };
        }
    }
}
