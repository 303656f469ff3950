using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds
{
    /// <summary>
    /// Single Ends of containers .
    /// </summary>
    public abstract class CContainerEnd : CContainerPart
    {
        #region CONSTRUCTOR

        /// <summary>
        /// Initializes a new instance of the <see cref="CContainerEnd" /> class.
        /// </summary>
        /// <param name="a_container">The container to which this end belongs.</param>
        protected CContainerEnd(IContainer a_container) : base(a_container)
        {
        }

        #endregion CONSTRUCTOR

        #region PROPERTIES

        /// <summary>
        /// Gets the shape of the bottom/head.
        /// </summary>
        /// <value>
        /// The bottom/head shape.
        /// </value>
        public abstract EContainerBottomShape shape { get; }

        /// <summary>
        /// Gets the flanging radius in [m].
        /// </summary>
        /// <value>
        /// The flanging radius in [m].
        /// </value>
        public virtual double flangingRadius { get; protected set; }

        /// <summary>
        /// Gets the radius in [m].
        /// </summary>
        /// <value>
        /// The radius in [m].
        /// </value>
        public virtual double radius { get; protected set; }

        #endregion PROPERTIES

        #region FUNCTIONS PUBLIC

        /// <summary>
        /// Calculates the level for the given volume in this container end.
        /// </summary>
        /// <param name="a_fVolume">The volume for which the level needs to be calculated.</param>
        /// <returns>The level for the given volume.</returns>
        public override double getLevelForVolume(double a_fVolume)
        {
            // Requests above the full end volume are clamped, so the search never looks for a
            // volume this end cannot hold.
            if (a_fVolume >= volume)
            {
                a_fVolume = volume;
            }

            // A horizontal end is searched over the diameter and a vertical end over its own
            // height; any other angle throws.
            switch ((EContainerAngle)container.angle)
            {
                case EContainerAngle.HORIZONTAL:
                    return CMediaFactory.approximateValue(a_fVolume, diameter, a_fLevel => getVolumeForLevel(a_fLevel));

                case EContainerAngle.VERTICAL:
                    return CMediaFactory.approximateValue(a_fVolume, height, a_fLevel => getVolumeForLevel(a_fLevel));

                default:
                    throw new NotSupportedException("Given angle can not be evaluated for container ends!");
            }
        }

        /// <summary>
        /// Calculates the volume for the given level in a spherical container end.
        /// </summary>
        /// <param name="a_level">The level for which the volume needs to be calculated.</param>
        /// <returns>The volume for the given level</returns>
        public override double getVolumeForLevel(double a_level)
        {
            // The level is clamped to the end's extent, diameter when horizontal and height when
            // vertical, so larger levels return the full volume.
            switch ((EContainerAngle)container.angle)
            {
                case EContainerAngle.HORIZONTAL:
                    a_level = (a_level > diameter) ? diameter : a_level;
                    return getVolumeForHorizontalFillingLevel(a_level);

                case EContainerAngle.VERTICAL:
                    // A vertical end with zero or negative height holds nothing, and this also
                    // keeps the height subtraction below from going negative.
                    if (height <= 0)
                    {
                        return 0;
                    }

                    a_level = (a_level > height) ? height : a_level;

                    // Position 0 is filled from its apex upward. Any other position is the upper
                    // end, filled from its open side, so its volume is the full volume minus the
                    // empty cap above the level.
                    if (container.getContainerPosition(this) == 0)
                    {
                        return getVolumeForVerticalFillingLevel(a_level);
                    }
                    else
                    {
                        return volume - getVolumeForVerticalFillingLevel(height - a_level);
                    }

                default:
                    throw new NotSupportedException("Given angle can not be evaluated for container ends!");
            }
        }

        #endregion FUNCTIONS PUBLIC

        #region FUNCTIONS PROTECTED

        /// <summary>Calculates the volume for flanging radius part.</summary>
        /// <param name="a_radiusIterationPoints">The radius iteration points.</param>
        /// <param name="a_flangingRadiusHeight">Height of the flanging radius.</param>
        /// <param name="a_level">The level.</param>
        /// <returns>Returns the volume for flanging radius part for the given level</returns>
        private double calculateVolumeForFlangingRadiusPart(int a_radiusIterationPoints, double a_flangingRadiusHeight, double a_level)
        {
            double dStepSizeRadius;
            double dVolumeTemp;

            /* for precision reasons we need more grids in the first part for
             * the [a_radiusIterationPoints - 1]. segmentsso e.g.bear in mind using values
             * for a_radiusIterationPoints like 0.1, 0.001, 9999 */
            dStepSizeRadius = a_flangingRadiusHeight / (a_radiusIterationPoints - 1);

            // Integral from 0 to a_Level of Ablt with dimensionless method
            dVolumeTemp = 0;
            if (a_radiusIterationPoints > 0)
            {
                double dALTTemp2 = 0;
                for (int nRadiusCount = 1; nRadiusCount <= a_radiusIterationPoints; nRadiusCount++)
                {
                    double x = (dStepSizeRadius * (nRadiusCount - 1));
                    double dRadiusAngleTemp = (diameter / 2 - flangingRadius) +
                                              Math.Sqrt(Math.Pow(flangingRadius, 2) - Math.Pow(x, 2));

                    // The local height is the level minus the flange's rise at x. With
                    // flangingRadius 0.2 and x 0 the rise is 0, so the height equals the level.
                    double dRadiusHeightTemp = a_level - (flangingRadius - Math.Sqrt(Math.Pow(flangingRadius, 2) - Math.Pow(x, 2)));

                    // round values in order to round off so that the local ranges of a sphere segment taken from below
                    // are definetly not 0 (it makes sense for flat bottoms only as the exact fitting is always given there)
                    dRadiusHeightTemp = Math.Round(dRadiusHeightTemp, 7);

                    // Now calculate Ablt with the general function for Abt
                    double dAXTemp = (dRadiusAngleTemp - dRadiusHeightTemp) * Math.Sqrt((2 * dRadiusAngleTemp * dRadiusHeightTemp) - Math.Pow(dRadiusHeightTemp, 2));
                    // This is the circular-segment area r²·acos(1 − h/r) − (r − h)·√(2rh − h²) for
                    // the slice at x.
                    double dALTTemp = (Math.Pow(dRadiusAngleTemp, 2) * Math.Acos(1 - (dRadiusHeightTemp / dRadiusAngleTemp))) - dAXTemp;

                    // The trapezoid rule needs a previous slice, so the first point only seeds
                    // dALTTemp2 and adds no volume.
                    if (nRadiusCount == 1)
                    {
                        dVolumeTemp = 0;
                    }
                    else
                    {
                        dVolumeTemp += (dALTTemp + dALTTemp2) * dStepSizeRadius / 2;
                    }

                    dALTTemp2 = dALTTemp;
                }
            }

            return dVolumeTemp;
        }

        /// <summary>Calculates the volume for radius part.</summary>
        /// <param name="a_radiusIterationPoints">The radius iteration points.</param>
        /// <param name="a_alpha">The angle alpha in radians.</param>
        /// <param name="a_level">The level.</param>
        /// <returns>Returns the volume for radius part for the user defined level</returns>
        private double calculateVolumeForRadiusPart(int a_radiusIterationPoints, double a_alpha, double a_level)
        {
            double dVolume = 0;
            // This is the half-width of the main sphere at the given level. It sets the upper
            // limit of integration.
            double dRadiusMaxHeight = Math.Sqrt(Math.Pow(radius, 2) - Math.Pow((diameter / 2) - a_level, 2));

            double dRadiusYTemp = radius * Math.Cos(a_alpha); // Height of radius-midpoint
            // The slice count is scaled to the share of the sphere band being integrated. For
            // example, 50 points over half the band gives 25.
            a_radiusIterationPoints = (int)Math.Round(a_radiusIterationPoints * (dRadiusMaxHeight - dRadiusYTemp) / (radius - dRadiusYTemp), MidpointRounding.ToEven);

            // A rescaled count of 1 divides by zero here, and a count of 0 or less skips the loop,
            // leaving the volume at 0.
            double dStepSizeRadius = (dRadiusMaxHeight - dRadiusYTemp) / (a_radiusIterationPoints - 1);

            // Integral from Radius+Flange to Refrad of Ablt
            if (a_radiusIterationPoints > 0)
            {
                double dALTTemp2 = 0;
                double dALTTemp = 0;
                for (int nRadiusCount = 1; nRadiusCount <= a_radiusIterationPoints; nRadiusCount++)
                {
                    double dRadiusTemp = (dStepSizeRadius * (nRadiusCount - 1)) + dRadiusYTemp;
                    double dRadiusAngleTemp = Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(dRadiusTemp, 2));
                    double dRadiusHeightTemp = Math.Round(dRadiusAngleTemp - ((diameter / 2) - a_level), 7);

                    // Now calculate Ablt with the general function for Abt
                    if (dRadiusAngleTemp == 0)
                    {
                        dALTTemp = 0;
                    }
                    else
                    {
                        double dAlphaTemp = Math.Acos(1 - (dRadiusHeightTemp / dRadiusAngleTemp));
                        double dAXTemp = dRadiusAngleTemp - dRadiusHeightTemp;
                        double dAYTemp = Math.Sqrt((2 * dRadiusAngleTemp * dRadiusHeightTemp) - Math.Pow(dRadiusHeightTemp, 2));

                        dALTTemp = (Math.Pow(dRadiusAngleTemp, 2) * dAlphaTemp) - (dAXTemp * dAYTemp);
                    }

                    if (nRadiusCount == 1)
                    {
                        dVolume = 0;
                    }
                    else
                    {
                        dVolume += (dALTTemp + dALTTemp2) * dStepSizeRadius / 2;
                    }

                    dALTTemp2 = dALTTemp;
                }
            }
            else
            {
                dVolume = 0;
            }
            return dVolume;
        }

        /// <summary>Gets the elliptical volume.</summary>
        /// <param name="a_level">The level.</param>
        /// <returns>Returns the elliptical volume for the user defined level.</returns>
        private double getEllipticalVolume(double a_level)
        {
            // ALT: Calculated double leaf through sector (ravg) by Wikipedia Link
            // ABt: Sector surface (angle of aperture alpha) Bt Segment
            // AXt: Bt triangle surface, double triangle mirrored at y = x
            double dVolumeRV = 0;
            // At a level of 0 or below, the result is 0 by construction.
            if (a_level > 0)
            {
                // If a_level is greater than flangingRadius the square root is NaN, so callers
                // must pass a level no greater than the flanging radius.
                double dRadiusAngleTemp = Math.Sqrt(Math.Pow(flangingRadius, 2) - Math.Pow(a_level, 2));
                double dRadiusHeightXTemp = a_level;

                // Integral of Ablt
                const double CONST_PI_4 = Math.PI / 4;
                double VB1 = 8 * Math.Pow(flangingRadius, 2) * dRadiusHeightXTemp;
                double VB2 = 4d / 3 * Math.Pow(dRadiusHeightXTemp, 3);
                double VB3 = 2 * diameter * dRadiusHeightXTemp * dRadiusAngleTemp;
                double VB4 = 2 * diameter * Math.Pow(flangingRadius, 2) *
                             Math.Atan(dRadiusHeightXTemp / dRadiusAngleTemp);
                double VB5 = 4 * flangingRadius * dRadiusHeightXTemp * dRadiusAngleTemp;
                double VB6 = 4 * Math.Pow(flangingRadius, 3) *
                             Math.Atan(dRadiusHeightXTemp / dRadiusAngleTemp);
                double VB7 = Math.Pow(diameter, 2) * dRadiusHeightXTemp;
                double VB8 = 4 * dRadiusHeightXTemp * diameter * flangingRadius;

                // This closed-form integral of the segment areas replaces the numerical slicing
                // used in the horizontal case.
                dVolumeRV = CONST_PI_4 * (VB1 - VB2 + VB3 + VB4 - VB5 - VB6 + VB7 - VB8);
            }

            return dVolumeRV;
        }

        /// <summary>Calculates the height of a container end from they radius and flanging radius.</summary>
        /// <returns>The height in [m].</returns>
        internal virtual double getHeightFromRadii()
        {
            // correct possible miss definitions, called here, because the radius is given from outside.
            if (radius < diameter / 2)
            {
                // The property setters run here. On ends whose setters throw, these corrections
                // only succeed if the overridden getters already meet the limits.
                radius = diameter / 2;
            }

            if (flangingRadius > diameter / 2)
            {
                flangingRadius = diameter / 2;
            }

            double dXExt = (diameter / 2) - flangingRadius;

            // Height = R − √((R − r)² − (D/2 − r)²), the rise of a torispherical head. With D=2,
            // R=2 and r=0.2 this gives about 0.388.
            return radius -
                   Math.Sqrt((flangingRadius + dXExt - radius) *
                             (flangingRadius - dXExt - radius));
        }

        /// <summary>Gets the spherical volume.</summary>
        /// <param name="a_level">The level.</param>
        /// <returns>Returns the spherical volume for the user defined level.</returns>
        private double getSphericalVolume(double a_level)
        {
            // This is the spherical cap volume π(R·h² − h³/3).
            return (Math.PI * ((radius * Math.Pow(a_level, 2)) - (((double)1 / 3) * Math.Pow(a_level, 3))));
        }

        /// <summary>
        /// Calculates the volume for the given level in a horizontal container end.
        /// </summary>
        /// <param name="a_level">The filling level for which the volume should be calculated.</param>
        /// <returns>The volume at the given filling level.</returns>
        internal virtual double getVolumeForHorizontalFillingLevel(double a_level)
        {
            // constant
            double constant = (diameter / 2 - flangingRadius) / (radius - flangingRadius);

            // The volume is integrated for levels up to half the diameter. The upper half is
            // computed as full volume minus the empty lower half.
            double getHorizontalVolumeForLowerContainerHalf()
            {
                // the volume of an flanging radius sphere is a tiny volume of a sphere segment
                // we do not have to evaluate the non flattness and non linearity of the radius before

                // flanging radius point:
                double dAlphaFlange = Math.Asin(constant);
                // Below this level only the flange torus is cut. Above it the main sphere
                // contributes as well.
                double dRefrad = (diameter / 2) - (radius * ((diameter / 2 - flangingRadius) / (radius - flangingRadius)));
                double dX = flangingRadius * Math.Cos(dAlphaFlange);

                int nFlangeIterationPointCount = 100;

                double dHeightFlangeMax;
                bool flag;
                if (a_level > dRefrad)
                {
                    flag = true;
                    dHeightFlangeMax = dX;
                }
                else
                {
                    dHeightFlangeMax = Math.Sqrt((2 * a_level * flangingRadius) - Math.Pow(a_level, 2));
                    flag = false;
                }

                // The 100 points are split between flange and sphere in proportion to the flange
                // height's share of the end height.
                int flangeSlices = (int)Math.Round((dHeightFlangeMax / height) *
                                                   nFlangeIterationPointCount);

                double dVolumeFlange = calculateVolumeForFlangingRadiusPart(flangeSlices,
                                                                            dHeightFlangeMax, a_level);

                int radiusSlices = nFlangeIterationPointCount - flangeSlices;

                return (flag ? calculateVolumeForRadiusPart(radiusSlices,
                                                            dAlphaFlange, a_level) : 0) + dVolumeFlange;
            }

            // Outside [−1, 1], Asin would return NaN, so geometry inconsistent with these radii
            // yields 0 volume.
            if (constant < -1 || constant > 1)
            {
                return 0;
            }

            // a_level < Diameter/2
            if (a_level < (diameter / 2))
            {
                return getHorizontalVolumeForLowerContainerHalf();
            }

            // upper half
            a_level = diameter - a_level;
            double dVolumeHalfTemp = getHorizontalVolumeForLowerContainerHalf();
            return (volume - dVolumeHalfTemp);
        }

        /// <summary>
        /// Calculates the volume for the given level in a vertical container end.
        /// </summary>
        /// <param name="a_level">The filling level for which the volume should be calculated.</param>
        /// <returns>The volume at the given filling level.</returns>
        internal virtual double getVolumeForVerticalFillingLevel(double a_level)
        {
            // level must be < getHeightFromRadii() + flangingRadius else we'll fail
            double dWidthYTemp = 0; // Base of radius selfevident
            double dRadiusTemp = 0; // radius-midpoint origin having average value at D or r values
            double dWidthXTemp = 0; // Base of radius above the diameter

            // With radius equal to flangingRadius the widths below would divide by zero, so the
            // head is handled as a plain sphere.
            if (radius != flangingRadius)
            {
                dWidthYTemp = radius * ((diameter - (2 * flangingRadius)) / (radius - flangingRadius));
                dRadiusTemp = radius - Math.Sqrt(Math.Pow(radius, 2) - (Math.Pow(dWidthYTemp, 2) / 4));
                dWidthXTemp = Math.Sqrt(Math.Pow(flangingRadius, 2) - Math.Pow(((dWidthYTemp / 2) - (diameter / 2)) + flangingRadius, 2));
            }
            else
            {
                dWidthYTemp = radius * (diameter / radius);
                dRadiusTemp = radius - Math.Sqrt(Math.Pow(radius, 2) - (Math.Pow(dWidthYTemp, 2) / 4));
            }

            // calculate total volume
            if (a_level < (dRadiusTemp + dWidthXTemp))
            {
                // radius level
                if (a_level <= dRadiusTemp)
                {
                    // leaf structure is spherical: VKuTemp
                    return getSphericalVolume(a_level);
                }

                // circular surface of leaf cross section: VRvTemp
                double VKuTemp = getSphericalVolume(dRadiusTemp);
                // The level is measured downward from the top of the flange zone, and the
                // difference of the two elliptical volumes gives the filled part.
                double dXTemp = dWidthXTemp - (a_level - dRadiusTemp); // height of level above flange curve (in the middle)
                double VRvTemp = getEllipticalVolume(dXTemp);
                VRvTemp = getEllipticalVolume(dWidthXTemp) - VRvTemp;

                return VKuTemp + VRvTemp;
            }
            // area between the radii
            return (getSphericalVolume(dRadiusTemp)) +
                   getEllipticalVolume(dWidthXTemp);
        }

        /// <summary>Initializes this container end with the given diameter.</summary>
        /// <param name="a_fDiameter">The nominal diameter in [m] as double.</param>
        public void init(double a_fDiameter)
        {
            diameter = a_fDiameter;
            height = getHeightFromRadii();
            volume = getVolumeForVerticalFillingLevel(height);
        }

        #endregion FUNCTIONS PROTECTED
    }
}
