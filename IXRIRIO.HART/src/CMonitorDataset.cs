using IXRIRIO.CommunicationDatabase;
using IXRIRIO.HartCommunicationDatabase;

namespace IXRIRIO.HARTMonitor
{
    /// <summary>
    /// One telegram as the monitor shows it: its bytes, when it started and ended (µs), and the
    /// database command that sent it (null for replies, noise and timeouts).
    /// </summary>
    public class CMonitorDataset
    {
        public CMonitorDataset(byte[] a_nData, long a_nStartTime, long a_nEndTime, CCommunicationCommand<CHartReadCommand, CHartWriteCommand> a_command)
        {
            data = a_nData;
            startTime = a_nStartTime;
            endTime = a_nEndTime;
            command = a_command;
        }

        public byte[] data { get; private set; }
        public long startTime { get; private set; }
        public long endTime { get; private set; }
        public CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command { get; private set; }
    }
}
