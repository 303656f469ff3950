using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    /// <summary>
    /// The SIF that an online thread reads for: it gets the concatenated data of each complete
    /// cycle and the parameters that were read.
    /// </summary>
    public interface IParentSifForOnlineThread
    {
        bool isSifStartupComplete { get; }
        void onlineParameterReaded(IEnumerable<CReadWriteParameter> a_parameters);
        void setNewData(string a_strNewData);
    }

    /// <summary>
    /// Registers the read group of its SIF as a cyclic read and hands every complete cycle to the
    /// SIF; the group is built again when the SIF's configuration changed.
    /// </summary>
    public abstract class CBaseOnlineThread : CMyWorkerThread
    {
        const int SLEEP_TIME = 100;

        protected IClientConnection m_protocolAdapter;
        protected IParentSifForOnlineThread m_parentSif;

        public CBaseOnlineThread(IClientConnection a_protocolAdapter, IParentSifForOnlineThread a_parentSif, IInvokeObject a_IInvokeObject)
            : base(a_IInvokeObject)
        {
            m_protocolAdapter = a_protocolAdapter;
            m_parentSif = a_parentSif;
        }

        protected abstract IList<CReadWriteParameter> createReadGroup();
        protected abstract bool isConfigChanged();

        protected override int workerMain()
        {
            string strGroupName = Guid.NewGuid().ToString();
            IList<CReadWriteParameter> group = null;
            try
            {
                while (!m_bTerminate)
                {
                    if (!m_parentSif.isSifStartupComplete)
                    {
                        sleep(SLEEP_TIME);
                        continue;
                    }
                    if (group == null || isConfigChanged())
                    {
                        m_protocolAdapter.clearGroup(strGroupName);
                        group = createReadGroup();
                        foreach (CReadWriteParameter rwP in group)
                            rwP.timeStamp = 0;
                        // shared parameters stand more than once in the group but are read once
                        m_protocolAdapter.readGroupCyclicRegister(strGroupName, group.Distinct().ToList());
                    }
                    // a cycle is complete when every parameter has new data without error
                    if (group.Count > 0 && group.All(p => p.timeStamp != 0 && !p.error.hasError))
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (CReadWriteParameter rwP in group)
                            sb.Append(rwP.data);
                        foreach (CReadWriteParameter rwP in group.Distinct())
                            rwP.timeStamp = 0;
                        m_parentSif.setNewData(sb.ToString());
                        m_parentSif.onlineParameterReaded(group);
                    }
                    sleep(SLEEP_TIME);
                }
            }
            finally
            {
                m_protocolAdapter.clearGroup(strGroupName);
            }
            return 0;
        }
    }
}
