using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
    /// <summary>
    /// Enum providing the different combinations the user can enter tank characteristics
    /// with the donwward compatibility or special combinations.
    /// </summary>
    public enum EKnownParameters
    {
        /// <summary>
        /// User enters the tank height and volume.
        /// </summary>
        HEIGHT_VOLUME = 0,

        /// <summary>
        /// User enters tank diameter and volume.
        /// </summary>
        DIAMETER_VOLUME = 1,

        /// <summary>
        /// User enters tank diameter and height.
        /// </summary>
        DIAMETER_HEIGHT = 2,

        /// <summary>
        /// User enters tank height.
        /// This happens if a characteristic is used.
        /// </summary>
        HEIGHT = 3,

        /// <summary>
        /// User enters tank volume.
        /// This happens if a characteristic is used.
        /// </summary>
        VOLUME = 4,

        /// <summary>
        /// User enters tank height and the value of the grid points.
        /// This happens if a characteristic is used.
        /// </summary>
        HEIGHT_VOLUME_GRID_POINTS = 5,
    }
}
