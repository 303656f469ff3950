/*
 * Holds an axis's name, unit and absolute limits as read-only values fixed at construction, and
 * defines an abstract raw-data base that derived configuration types complete by giving their
 * sampling rate.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    public class CAxisParameterData
    {
        public CAxisParameterData(string a_strName, string a_strUnit, double a_fAbsoluteMin, double a_fAbsoluteMax)
        {
            Name = a_strName;
            Unit = a_strUnit;
            AbsoluteMin = a_fAbsoluteMin;
            AbsoluteMax = a_fAbsoluteMax;
        }

        public string Name { get; private set; }
        public string Unit { get; private set; }
        public double AbsoluteMin { get; private set; }
        public double AbsoluteMax { get; private set; }
    }
    public abstract class CConfigData : CRawData
    {
        /// <summary>
        /// Descriptors and application info go straight to the base, with 0 fixed as its third
        /// argument.
        /// </summary>
        public CConfigData(CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo) : base(a_descriptors, a_appInfo, 0) { }
        public abstract string samplingRate { get; }
    }
}
