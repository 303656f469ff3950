/*
 * Splits a data logger's capacity into consecutive read parameters of bounded size, and rebuilds
 * that split whenever the parent's capacity differs from the one last used. createReadGroup caches
 * the capacity and records a size for each parameter id, and isConfigChanged compares that cached
 * capacity with the parent's current one.
 */
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    class CDataLoggerOnlineThread : CBaseOnlineThread
    {
        public CDataLoggerOnlineThread(IClientConnection a_protocolAdapter, IParentSifForOnlineThread a_parentSif, IInvokeObject a_IInvokeObject)
            : base(a_protocolAdapter, a_parentSif, a_IInvokeObject)
        {
        }

        /// <summary>
        /// Starts at -1, so the first change check differs from any non-negative capacity and
        /// forces a first build.
        /// </summary>
        int m_nCapacity = -1;

        Dictionary<string, int> m_sizeDict = new Dictionary<string, int>();

        protected override bool isConfigChanged()
        {
            return(m_nCapacity != (m_parentSif as CCELDataLoggerSIF).capacity);
        }

        /// <summary>
        /// Erzeugt die Gruppe der Parameter, die sich in ein int array legen lassen (CD)
        /// </summary>
        /// <returns>Liste der Parameter</returns>
        protected override IList<CReadWriteParameter> createReadGroup()
        {
            List<CReadWriteParameter> readWriteParameters = new List<CReadWriteParameter>();
            m_sizeDict.Clear();

            int nPara = 0;
            m_nCapacity = (m_parentSif as CCELDataLoggerSIF).capacity;

            // Example: a capacity of 10 with at most 4 per chunk gives chunks starting at 0, 4 and
            // 8, holding 4, 4 and 2 parameters, recorded with sizes 16, 16 and 8.
            while (nPara < m_nCapacity)
            {
                int nStep = (m_parentSif as CCELDataLoggerSIF).maxParametersInByteArray;
                if(nStep > (m_nCapacity - nPara))
                {
                    nStep = m_nCapacity - nPara;
                }

                // Parameterstring erzeugen
                CReadWriteParameter parameter = new CReadWriteParameter
                {
                    id = (m_parentSif as CCELDataLoggerSIF).createReadString(nPara, nStep)
                };

                readWriteParameters.Add(parameter);
                // Each chunk's id must be distinct, since Dictionary.Add throws on a duplicate
                // key.
                m_sizeDict.Add(parameter.id, nStep * 4);
                nPara += nStep;

            }

            return readWriteParameters;
        }
    }
}
