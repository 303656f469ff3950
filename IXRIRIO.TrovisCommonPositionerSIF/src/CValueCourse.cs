using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    /// <summary>
    /// One recorded curve of a diagram: its samples are the parameters from the descriptor's start
    /// ID on; the reference parameter holds the ID of the diagram parameter that was recorded.
    /// </summary>
    public class CValueCourse
    {
        private readonly CDataDescriptor m_descriptor;
        private readonly IApplicationInfo m_appInfo;
        private readonly int m_nReferenceParameterID;

        public int size { get; private set; }

        public CValueCourse(int a_nSize, CDataDescriptor a_descriptor, IApplicationInfo a_appInfo, IApplicationControlManagerBase a_appRemote, int a_nReferenceParameterID)
        {
            size = a_nSize;
            m_descriptor = a_descriptor;
            m_appInfo = a_appInfo;
            m_nReferenceParameterID = a_nReferenceParameterID;
        }

        private IBaseParameter getParameter(int a_nID) => m_appInfo.getDatabase().currentParameterTable.parameters[a_nID];

        public int getReferenceParameterID() => getParameter(m_nReferenceParameterID).intValue;

        public void setReferenceParameterID(int a_nID, TParameterDataSource a_source)
        {
            IBaseParameter parameter = getParameter(m_nReferenceParameterID);
            parameter.intValue = a_nID;
            parameter.parameterSource = a_source;
        }

        public int getRawData(int a_nSampleIndex) => getParameter(m_descriptor.parameterStartID + a_nSampleIndex).intValue;

        /// <summary>Stores the samples as the device sends them (hex, one descriptor size each).</summary>
        public void setRawData(string a_strData, TParameterDataSource a_source)
        {
            List<int> values = m_descriptor.extractByteArrayToListOfInteger(a_strData, true);
            for (int i = 0; i < values.Count && i < size; i++)
            {
                IBaseParameter parameter = getParameter(m_descriptor.parameterStartID + i);
                parameter.intValue = values[i];
                parameter.parameterSource = a_source;
            }
        }

        /// <summary>Sets every sample and the reference back to the database default.</summary>
        public void initCourseData()
        {
            for (int i = 0; i < size; i++)
                resetParameter(getParameter(m_descriptor.parameterStartID + i));
            resetParameter(getParameter(m_nReferenceParameterID));
        }

        private static void resetParameter(IBaseParameter a_parameter)
        {
            a_parameter.Value = a_parameter.defaultValue;
            a_parameter.parameterSource = TParameterDataSource.TDS_NODE;
            a_parameter.modifiedFlag = false;
        }
    }
}
