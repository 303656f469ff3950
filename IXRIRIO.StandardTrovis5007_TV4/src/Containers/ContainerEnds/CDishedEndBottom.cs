using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers.ContainerEnds
{
    /// <summary>
    /// Dished end container end object
    /// </summary>
    public class CDishedEndBottom : CContainerEnd
    {
        #region CONSTRUCTOR

        /// <summary>
        /// Initializes a new instance of the <see cref="CDishedEndBottom" /> class.
        /// </summary>
        /// <param name="a_container">The container to which this container end belongs.</param>
        public CDishedEndBottom(IContainer a_container) : base(a_container)
        {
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
            // The flanging radius is always a tenth of the diameter, rounded to 10 decimals to
            // remove binary noise. For example, D=2.0 gives 0.2.
            get { return Math.Round(diameter * 0.1, 10); }
            // init calls getHeightFromRadii, which assigns this setter when flangingRadius exceeds
            // D/2. At 0.1·D that condition never holds, so the setter is not reached.
            protected set { throw new NotSupportedException("Dished end container ends do not support setting the flanging radius directly! The flanging radius is generated via the diameter."); }
        }

        /// <summary>
        /// Gets the radius in [m].
        /// </summary>
        /// <value>
        /// The radius in [m].
        /// </value>
        public override double radius
        {
            // The dished radius always equals the diameter, which is never less than D/2, so the
            // correction in getHeightFromRadii never calls the throwing setter.
            get { return diameter; }
            protected set { throw new NotSupportedException("Dished end container ends do not support setting the radius directly! The radius is generated via the diameter."); }
        }

        /// <summary>
        /// Gets the shape of the bottom/head.
        /// </summary>
        /// <value>
        /// The bottom/head shape.
        /// </value>
        public override EContainerBottomShape shape
        {
            get { return EContainerBottomShape.DISHED_END; }
        }

        #endregion PROPERTIES
    }
}
