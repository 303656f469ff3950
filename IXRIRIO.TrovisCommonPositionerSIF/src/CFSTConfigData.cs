/*
 * Exposes selected configuration values of a test as formatted strings, each read by its position
 * in the config descriptor array handed to the base class.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    class CFSTConfigData : CConfigData
    {
        /// <summary>
        /// Each member is a position in the config descriptor array, so this order must match that
        /// array's order.
        /// </summary>
        private enum ConfigDataIndex
        {
            CONFIG_STROKE_TIME_ID = 0,
            CONFIG_WAITING_TIME_AFTER_STEP_ID,
            SAMPLING_RATE_ID,
            ABORT_BREAK_AWAY_THRESHOLD_ID
        }

        override public string samplingRate { get { return getFormatedProcessedValue((int)ConfigDataIndex.SAMPLING_RATE_ID); } }
        public string strokeTime { get { return getFormatedProcessedValue((int)ConfigDataIndex.CONFIG_STROKE_TIME_ID); } }
        public string waitingTime { get { return getFormatedProcessedValue((int)ConfigDataIndex.CONFIG_WAITING_TIME_AFTER_STEP_ID); } }

        public CFSTConfigData(CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo) :
            base(a_descriptors, a_appInfo)
        {
        }
    }
}
