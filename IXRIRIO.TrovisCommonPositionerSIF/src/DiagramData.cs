/*
 * Describes a test's diagram: CDiagramParameter holds display settings for one plotted parameter,
 * and CDiagramData owns one value course per descriptor plus the sampling-rate and related-report
 * parameters. Those two values are read and written directly in the application's current
 * parameter table, and initAllAndInvoke resets every course through the remote control's invoke
 * object.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    public class CDiagramParameter
    {
        /// <summary>
        /// The object parameter index contains the z-index of the parameter inside the object tree.
        /// </summary>
        public int objectParameterID { get; private set; }

        public int color { get; private set; }

        /// <summary>
        /// The descriptor contains all relevant informations for the sif. 
        /// For example the first index of a parameter array and the number of entrys.
        /// 
        /// If the descriptor isn't enabled the sif will read and write to a non existing (but valid) data area. This area
        /// is used in cases where controllers doesn't support all parameters.
        /// </summary>
        public CDataDescriptor descriptor { get; private set; }

        /// <summary>
        /// YAxis is an alias of Assigned, so both compare equal.
        /// </summary>
        public enum ParameterDefaultAssignement { Assigned, Unassigned, YAxis = Assigned };
        public ParameterDefaultAssignement defaultAssignement {get; set;}

        public bool isDefaultVisible { get; set; }

        public int factorRawValue { get; private set; }

        /// <summary>
        /// All four values are fixed after construction; only defaultAssignement and
        /// isDefaultVisible can change later.
        /// </summary>
        public CDiagramParameter(int a_nID, CDataDescriptor a_descriptor, int a_nColor, int a_nFactorRawValue)
        {
            objectParameterID = a_nID;
            descriptor = a_descriptor;
            color = a_nColor;
            factorRawValue = a_nFactorRawValue;
        }
    }

    public class CDiagramData
    {
        private List<CValueCourse> m_courses;
        private IApplicationControlManagerBase m_appRemote;
        private IApplicationInfo m_appInfo;

        public CDataDescriptor samplingDataDesciptor { get; private set; }

        public CDataDescriptor relatedReportDataDesciptor { get; private set; }

        public CDiagramData(int a_nDiagramNr, int a_nSamplingParameterID, int a_nRelatedReportParameterID, int a_nSize, CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo, IApplicationControlManagerBase a_appRemote)
        {
            m_courses = new List<CValueCourse>(a_descriptors.Length);
            for (int i = 0; i < a_descriptors.Length; i++)
            {
                // The ID passed to each course keeps the descriptor's start ID with its low 12
                // bits cleared and adds 4080 plus the diagram number; start ID 0x3005 in diagram 1
                // gives 12288 + 4080 + 1 = 16369.
                m_courses.Add(new CValueCourse(a_nSize, a_descriptors[i], a_appInfo, a_appRemote, (int)(a_descriptors[i].parameterStartID & 0xfffff000) + 4080 + a_nDiagramNr));
            }
            this.m_appRemote = a_appRemote;
            this.m_appInfo = a_appInfo;
            // The sampling rate is described as a 32-bit value and the related report as a 16-bit
            // value, each in the single parameter at the given ID.
            samplingDataDesciptor = new CDataDescriptor(a_nSamplingParameterID, CDataDescriptor.ReportDataType.INT32);
            relatedReportDataDesciptor = new CDataDescriptor(a_nRelatedReportParameterID, CDataDescriptor.ReportDataType.INT16);
        }

        /// <summary>
        /// Writes straight into the parameter table entry; a node source also clears the modified
        /// flag.
        /// </summary>
        public void setSamplingRate(int a_nSampleRate, TParameterDataSource a_source)
        {
            IBaseParameter nParameter = m_appInfo.getDatabase().currentParameterTable.parameters[samplingDataDesciptor.parameterStartID];
            nParameter.intValue = a_nSampleRate;
            nParameter.parameterSource = a_source;
            if (a_source == TParameterDataSource.TDS_NODE)
            {
                nParameter.modifiedFlag = false;
            }
        }

        public int getSamplingRate()
        {
            return m_appInfo.getDatabase().currentParameterTable.parameters[samplingDataDesciptor.parameterStartID].intValue;
        }

        /// <summary>
        /// Multiplies the stored rate by 100 and divides by 1000, so a rate of 5 gives 0.5 seconds.
        /// </summary>
        public double samplingDuration
        {
            get
            {
                // sampling duration in [sec]
                return (getSamplingRate() * 100) / (1000.0);
            }
        }

        public void setRelativeRelatedReport(int a_nRelatedReportID, TParameterDataSource a_source)
        {
            IBaseParameter nParameter = m_appInfo.getDatabase().currentParameterTable.parameters[relatedReportDataDesciptor.parameterStartID];
            nParameter.intValue = a_nRelatedReportID;
            nParameter.parameterSource = a_source;
            if (a_source == TParameterDataSource.TDS_NODE)
            {
                nParameter.modifiedFlag = false;
            }
        }

        public int getRelativRelatedReport()
        {
            return m_appInfo.getDatabase().currentParameterTable.parameters[relatedReportDataDesciptor.parameterStartID].intValue;
        }

        /// <summary>
        /// Zero and above count as valid, any negative value as invalid.
        /// </summary>
        public bool isRelativRelatedValid
        {
            get
            {
                return getRelativRelatedReport() >= 0;
            }
        }

        /// <summary>
        /// Returns a read-only view, so callers cannot add or remove courses, though the courses
        /// themselves stay mutable.
        /// </summary>
        public IList<CValueCourse> courses {
            get 
            {
                return m_courses.AsReadOnly();
            }
        }

        /// <summary>
        /// Taken from the first course, which matches the rest because every course is built with
        /// the same a_nSize; with no descriptors First() throws InvalidOperationException.
        /// </summary>
        public int courseSize
        {
            get
            {
                return m_courses.First().size;
            }
        }

        /// <summary>
        /// Hands initCourseData for every course to beginInvoke, unlike the invoke calls in
        /// CRawData, so this method can return before the courses are reset.
        /// </summary>
        public void initAllAndInvoke()
        {
            m_appRemote.invokeObject.beginInvoke(
                    new MethodInvoker(delegate
                {
                    foreach (CValueCourse valCourse in m_courses)
                    {
                        valCourse.initCourseData();
                    }
                })
            );
        }
    }
}
