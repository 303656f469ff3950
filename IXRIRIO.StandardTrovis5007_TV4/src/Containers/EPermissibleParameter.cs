using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Containers
{
    /// <summary>
    /// Enum holding different values defining a permissible parameter,
    /// which have been changed via view model.
    /// </summary>
    public enum EPermissibleParameter
    {
        /// <summary>
        /// These values are 0-based and ordered; their numeric values may be stored or compared
        /// elsewhere, so keep them stable.
        /// </summary>
        HEIGHT_CHANGED = 0,
        VOLUME_CHANGED = 1,
        FILLING_LEVEL_CHANGED = 2
    }
}
