/*
 * Contract for a platform-specific HART monitor that is started and stopped, receives the command
 * database, and is notified of timeouts, errors, noise bytes, sent commands and received responses
 * with start and end timestamps, and settings changes.
 */
using System;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.HartCommunicationDatabase;

namespace IXRIRIO.HARTMonitor
{
    /// <summary>
    /// an interface definition for a platform specific hart monitor
    /// </summary>
    public interface IHARTMonitor
    {
        void start();
        void stop();

        CCommunicationDatabase<CHartReadCommand, CHartWriteCommand> database
        {
            set;
        }

        void onTimeout();

        void onError(String a_strError);

        void onNoiseData(byte[] a_nNoiseData);

        void onSendData(byte[] a_CommandBytes, long a_nSendStart, long a_nSendEnd, CCommunicationCommand<CHartReadCommand, CHartWriteCommand> a_Command);

        void onReceivedData(byte[] a_ResponseBytes, long a_nReceiveStart, long a_nReceiveEnd);

        void updateHARTSettings(IHARTSettings a_HARTObject);

    }
}
