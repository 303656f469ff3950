/*
 * Extends group access to a device with the steps to choose a connection, connect and disconnect
 * the device, and set communication parameters by name. It also reads server properties and
 * manages additional services.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
    using System;
    using System.Collections.Generic;
    public interface IClientConnection : IClientDeviceCommunication
    {
        void clearAllGroups();
        void setScmTypeName(String a_strTypeName);
        void connectToDevice();
        void disconnectFromDevice();
        String connection { get; set; }
        IList<CConnectionInfo> getPossibleConnections();
        void setCommunicationParameters(SortedList<String, String> a_communicationParameters);
        String getCommunicationParameter(String a_strParameterName);
        IList<String> getCommunicationParameterNames();
        TServerProperties getServerProperties();
        String language { get; set; }

        void releaseAdditonalService(Int32 a_nHandle);
        /// <summary>
        /// The returned handle identifies the service and is the value releaseAdditonalService
        /// takes later.
        /// </summary>
        Int32 requestAdditionalService(String a_strName, String[] a_strLocalParams, String[] a_strRemoteParams);
    }
}
