/*
 * Delegates building the read parameters to its CLineXYSelfReadSIF parent, and rebuilds them only
 * after setConfigChanged raises a flag that the next build clears.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    class CLineSelfReadOnlineThread : CBaseOnlineThread
    {
        bool m_bConfigChanged = false;

        public CLineSelfReadOnlineThread(IClientConnection a_protocolAdapter, IParentSifForOnlineThread a_parentSif, IInvokeObject a_IInvokeObject)
            : base(a_protocolAdapter, a_parentSif, a_IInvokeObject)
        {
        }

        protected override IList<CReadWriteParameter> createReadGroup()
        {
            lock (this)
            {
                // The flag is cleared inside the same lock as the build, so a setConfigChanged
                // call arriving during the build waits, stays set afterwards and triggers another
                // rebuild.
                m_bConfigChanged = false;
                return ((CLineXYSelfReadSIF)m_parentSif).createReadGroup().Cast<CReadWriteParameter>().ToList();
            }
        }

        protected override bool isConfigChanged()
        {
            lock (this)
            {
                return m_bConfigChanged;
            }
        }

        public void setConfigChanged()
        {
            lock (this)
            {
                m_bConfigChanged = true;
            }
        }
    }
}
