/*
 * Describes a monitoring function by id, name, function text and error message. It also lists its
 * parameter ids, notification flags and delays, and holds opaque metadata bytes.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
    using System;
    /// <summary>
    /// Definition of monitoring function
    /// </summary>
    public struct TOnlineMonitoringFunctionDesc
    {
        public Guid id { get; set; }

        public String functionName { get; set; }

        public String function { get; set; }

        public String errorMessage { get; set; }

        /// <summary>
        /// As a struct, a copy duplicates the array references, so both copies share the same
        /// arrays. Changing an element through one copy shows in the other.
        /// </summary>
        public String[] parameterIDs { get; set; }

        public Boolean notifyOnBackToNormal { get; set; }

        public Boolean notifyOnCommunicationBreak { get; set; }

        public bool notifyOnNotifyChance { get; set; }

        public int notifyDelay { get; set; }
        public int stillAliveNotificationDelay { get; set; }

        public Byte[] metaData { get; set; }

        /// <summary>
        /// For name "A", function "f" and message "m", the result is "A: function:f
        /// errorMessage:m".
        /// </summary>
        public override string ToString()
        {
            return functionName + ": function:" + function + " errorMessage:" + errorMessage;
        }
    }
}
