using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds
{
    /// <summary>
    /// Radius container end object.
    /// </summary>
    public class CRadiusContainerEnd : CContainerEnd
    {
        #region CONSTRUCTOR

        /// <summary>
        /// Initializes a new instance of the <see cref="CRadiusContainerEnd" /> class.
        /// </summary>
        /// <param name="a_container">The container to which this container end belongs.</param>
        /// <param name="a_fRadius">The radius in [m].</param>
        public CRadiusContainerEnd(IContainer a_container, double a_fRadius) : base(a_container)
        {
            radius = a_fRadius;
        }

        #endregion CONSTRUCTOR

        #region PROPERTIES

        /// <summary>
        /// Gets the flanging radius in [m].
        /// </summary>
        /// <value>
        /// The radius in [m].
        /// </value>
        public override double flangingRadius
        {
            // With no flange, the head is a pure spherical cap.
            get { return 0; }
            protected set { throw new NotSupportedException("Radius container ends do not support setting the flanging radius directly! The flanging radius is always 0."); }
        }

        #endregion PROPERTIES

        #region FUNCTIONS  

        /// <summary>
        /// Calculates the volume for the given level in a vertical container end.
        /// </summary>
        /// <param name="a_fHeight">The filling level for which the volume should be calculated.</param>
        /// <returns>The volume at the given filling level.</returns>
        internal override double getVolumeForVerticalFillingLevel(double a_fHeight)
        {
            // This uses the spherical cap formula πh²(3R − h)/3. It overrides the flanged
            // calculation, including the total volume in init.
            return Math.Pow(a_fHeight, 2) * Math.PI / 3 * ((3 * radius) - a_fHeight);
        }

        #endregion

        /// <summary>
        /// Gets the radius in [m].
        /// </summary>
        /// <value>
        /// The radius in [m].
        /// </value>
        public override double radius
        {
            // The radius is never less than half the diameter, so a smaller input is treated as a
            // hemisphere.
            get { return Math.Max(base.radius, diameter / 2); }
            protected set { base.radius = value; }
        }

        /// <summary>
        /// Gets the shape of the bottom/head.
        /// </summary>
        /// <value>
        /// The bottom/head shape.
        /// </value>
        public override EContainerBottomShape shape
        {
            get { return EContainerBottomShape.VIA_RADIUS; }
        }
        
    }
}
