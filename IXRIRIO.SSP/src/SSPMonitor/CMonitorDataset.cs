using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;

namespace IXRIRIO.SSPMonitor
{
    /// <summary>
    /// One telegram as the monitor shows it: its bytes, when it started and ended (µs), and the
    /// database command that sent it (null for replies, noise and timeouts).
    /// </summary>
    public class CMonitorDataset
    {
        public CMonitorDataset(byte[] a_nData, long a_nStartTime, long a_nEndTime, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_command)
        {
            data = a_nData;
            startTime = a_nStartTime;
            endTime = a_nEndTime;
            command = a_command;
        }

        public byte[] data { get; private set; }
        public long startTime { get; private set; }
        public long endTime { get; private set; }
        public CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command { get; private set; }
    }
}
