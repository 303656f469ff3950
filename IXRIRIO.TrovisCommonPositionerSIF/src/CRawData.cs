/*
 * Binds one record of device data to entries of the application's parameter table: each descriptor
 * selects a parameter array and the record index picks the element. Values are read formatted or
 * raw by descriptor position, and the bulk fill and clear steps run their writes through the
 * remote control's invoke object.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    public class CRawData
    {
        /// <summary>
        /// Taken from the application info under "ApplicationRemoteControl" and used to run the
        /// bulk writes below through its invoke object.
        /// </summary>
        protected IApplicationControlManagerBase applicationRemoteControl { get; private set; }

        private IBaseParameter[] m_parameters;
        private CDataDescriptor[] m_descriptors;

        public int descriptorsCount { get { return m_descriptors.Length; } }

        public CRawData(CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo, int a_nRawDataIndex)
        {
            applicationRemoteControl = (IApplicationControlManagerBase)a_appInfo.getAdditionalValue("ApplicationRemoteControl");
            m_descriptors = a_descriptors;
            m_parameters = new IBaseParameter[a_descriptors.Length];

            for (int i = 0; i < m_descriptors.Length; i++)
            {
                // The record index is added to the descriptor's start ID, so with start ID 100
                // record 3 binds parameter 103.
                m_parameters[i] = a_appInfo.getDatabase().currentParameterTable.parameters[m_descriptors[i].parameterStartID + a_nRawDataIndex];
            }
        }

        public string getFormatedProcessedValue(int a_nDataIndex)
        {
            // Only enabled descriptors return the parameter's processed text; the raw getters
            // below skip this check.
            if (m_descriptors[a_nDataIndex].enabled)
            {
                return m_parameters[a_nDataIndex].getProcessed();
            }
            else
            {
                // An invalid value.
                return "---";
            }
        }

        public string getRawValue(int a_nDataIndex)
        {
            return m_parameters[a_nDataIndex].Value;
        }

        public int getRawIntValue(int a_nDataIndex)
        {
            return m_parameters[a_nDataIndex].intValue;
        }

        public string getLabel(int a_nDataIndex)
        {
            return m_parameters[a_nDataIndex].name;
        }

        public void setRawValue(int a_nDataIndex, string a_strData, TParameterDataSource a_soruce)
        {
            m_parameters[a_nDataIndex].Value = a_strData;
            m_parameters[a_nDataIndex].parameterSource = a_soruce;
            // Values coming from the node are marked unmodified; other sources leave the modified
            // flag as it was.
            if (a_soruce == TParameterDataSource.TDS_NODE)
            {
                m_parameters[a_nDataIndex].modifiedFlag = false;
            }
        }

        public void setAllDataInvoked(string a_strData)
        {
            MethodInvoker methodInvoker = new MethodInvoker(delegate
            {
                int nDataIndex = 0;
                int i = 0;
                foreach (CDataDescriptor descriptor in m_descriptors)
                {
                    if (descriptor.enabled)
                    {
                        // Each enabled descriptor takes size * 2 characters from the input in
                        // order; with sizes 2 and 4 the slices are characters 0-3 and 4-11.
                        // Substring throws if the input is too short.
                        int nLength = descriptor.size * 2;
                        string strSubData = a_strData.Substring(nDataIndex, nLength);
                        nDataIndex += nLength;
                        setRawValue(i, descriptor.extractData(strSubData, true), TParameterDataSource.TDS_SERIAL_INTERFACE);
                    }
                    // i advances for disabled descriptors too, so parameter slots stay aligned
                    // with descriptors while the input offset does not move.
                    i++;
                }
            }
            );
            applicationRemoteControl.invokeObject.invoke(methodInvoker);
        }

        public void clearAllDataInvoked()
        {
            MethodInvoker methodInvoker = new MethodInvoker(delegate
            {
                for (int nParamIndex = 0; nParamIndex < m_parameters.Length; nParamIndex++)
                {
                    // Every parameter goes back to its default, marked as coming from the node and
                    // unmodified.
                    m_parameters[nParamIndex].Value = m_parameters[nParamIndex].defaultValue;
                    m_parameters[nParamIndex].parameterSource = TParameterDataSource.TDS_NODE;
                    m_parameters[nParamIndex].modifiedFlag = false;
                }
            }
            );
            applicationRemoteControl.invokeObject.invoke(methodInvoker);
        }
    }
}
