using System;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;

namespace IXRIRIO.SSPMonitor
{
    /// <summary>
    /// an interface definition for a platform specific ssp monitor
    /// </summary>
    public interface ISSPMonitor
    {
        void start();
        void stop();

        CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand> database
        {
            set;
        }

        void onTimeout();

        void onNoiseData(byte[] a_nNoiseData);

        void onSendData(byte[] a_CommandBytes, long a_nSendStart, long a_nSendEnd, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_Command);

        void onReceivedData(byte[] a_ResponseBytes, long a_nReceiveStart, long a_nReceiveEnd);

        void updateSSPSettings(ISSPSettings a_SSPObject);

        void setCommunicationParameter(string a_strName, string a_strValue);
    }
}
