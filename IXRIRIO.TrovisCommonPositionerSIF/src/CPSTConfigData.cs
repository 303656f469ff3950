/*
 * Exposes a subset of the test configuration as formatted strings, each read by its position in
 * the config descriptor array; a disabled descriptor gives "---" instead of a value.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    class CPSTConfigData : CConfigData
    {
        /// <summary>
        /// Positions in the config descriptor array passed to the constructor, so inserting or
        /// reordering a member shifts every following index and must be matched in the descriptor
        /// order.
        /// </summary>
        private enum ConfigDataIndex
        {
            CONFIG_STROKE_TIME_1_ID = 0,
            CONFIG_STROKE_TIME_2_ID,
            CONFIG_WAITING_TIME_AFTER_STEP_ID,
            CONFIG_START_VALUE_ID,
            CONFIG_TEST_RANGE_ID,
            CONFIG_TEST_DIRECTION_ID,
            CONFIG_TOLERANCEBAND_START_VALUE_ID,
            CONFIG_TOLERANCEBAND_ENDPOSITION_ID,
            ABORT_MAX_TESTDURATION_SET_ID,
            ABORT_MAX_DEAD_TIME_ID,
            ABORT_X_MONITORING_ID,
            ABORT_TOLERANCEBAND_ID,
            ABORT_DELTA_P_ID,
            SAMPLING_RATE_ID,
            ABORT_BREAK_AWAY_THRESHOLD_ID
        }

        /// <summary>
        /// Sampling rate sits at index 13 here but at index 2 in the other config class, so each
        /// class must stay paired with its own descriptor layout.
        /// </summary>
        override public string samplingRate { get { return getFormatedProcessedValue((int)ConfigDataIndex.SAMPLING_RATE_ID); } }
        public string strokeTime1 { get { return getFormatedProcessedValue((int)ConfigDataIndex.CONFIG_STROKE_TIME_1_ID); } }
        public string strokeTime2 { get { return getFormatedProcessedValue((int)ConfigDataIndex.CONFIG_STROKE_TIME_2_ID); } }
        public string waitingTime { get { return getFormatedProcessedValue((int)ConfigDataIndex.CONFIG_WAITING_TIME_AFTER_STEP_ID); } }
        public string startValue { get { return getFormatedProcessedValue((int)ConfigDataIndex.CONFIG_START_VALUE_ID); } }
        public string testRange { get { return getFormatedProcessedValue((int)ConfigDataIndex.CONFIG_TEST_RANGE_ID); } }

        public CPSTConfigData(CDataDescriptor[] a_descriptors, IApplicationInfo a_appInfo) :
            base(a_descriptors, a_appInfo)
        {
        }
    }
}
