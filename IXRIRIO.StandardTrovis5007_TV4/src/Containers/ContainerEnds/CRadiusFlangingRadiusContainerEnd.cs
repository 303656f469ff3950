using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds
{
    /// <summary>
    /// Radius and flanging radius container end object.
    /// </summary>
    public class CRadiusFlangingRadiusContainerEnd : CContainerEnd
    {
        #region CONSTRUCTOR

        /// <summary>
        /// Initializes a new instance of the <see cref="CRadiusFlangingRadiusContainerEnd" /> class.
        /// </summary>
        /// <param name="a_container">The container to which this container end belongs.</param>
        /// <param name="a_fRadius">The radius in [m].</param>
        /// <param name="a_fFlangingRadius">The flanging radius in [m].</param>
        public CRadiusFlangingRadiusContainerEnd(IContainer a_container, double a_fRadius, double a_fFlangingRadius) : base(a_container)
        {
            radius = a_fRadius;
            flangingRadius = a_fFlangingRadius;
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
            get { return base.flangingRadius; }
            protected set { base.flangingRadius = value; }
        }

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
            get { return EContainerBottomShape.VIA_RADIUS_FLANGING_RADIUS; }
        }

        #endregion PROPERTIES
    }
}
