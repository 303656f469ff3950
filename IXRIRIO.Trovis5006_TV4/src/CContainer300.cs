using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5006_TV4
{
    internal class CContainer300 : CContainer
    {
      /// <summary>
      /// Height of the upper datum plane of this container.
      /// </summary>
        private Double m_rHs;

      /// <summary>
      /// Get the height of the upper datum plane of this container.
      /// </summary>
        internal Double Hs => m_rHs;
    
        /// <summary>
        /// The Hs value is read from the parameter right after the ones the base class consumes,
        /// then the offset moves past it.
        /// </summary>
        internal override void extractData(IList<ITreeItem> a_params, ref Int32 a_nOffset)
        {
            base.extractData(a_params, ref a_nOffset);
            m_rHs = a_params[a_nOffset].doubleValue;
            a_nOffset += 1;

        }

        internal override void updateData(IList<ITreeItem> a_params, ref Int32 a_nOffset)
        {
            base.updateData(a_params, ref a_nOffset);
            // Writes H plus Hs into the parameter 46 places before the current offset, so the base
            // layout must keep that slot at that distance.
            a_params[a_nOffset-46].doubleValue = GetH () + m_rHs;
            a_params[a_nOffset].doubleValue = m_rHs;
            a_nOffset += 1;
        }
    }
}
