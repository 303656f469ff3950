namespace IXRIRIO.StandardTrovis5007_TV4.Characteristics
{
    /// <summary>A single grid point of a characteristic.</summary>
    public class CGridPoint
    {
        #region PROPERTIES

        /// <summary>Gets or sets the gradient.</summary>
        /// <value>The gradient.</value>
        public double gradient { get; set; }

        /// <summary>Gets or sets the height.</summary>
        /// <value>The height.</value>
        public double level { get; set; }

        /// <summary>Gets or sets the volume.</summary>
        /// <value>The volume.</value>
        public double volume { get; set; }

        #endregion PROPERTIES
    }
}
