/*
 * Adds a server level to a client connection: connecting and disconnecting the server, connection
 * state, transfer rates in both directions, ping time, and an event that asks for a password.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
    using System;

    public interface IRemoteClientConnection : IClientConnection
    {
        int bytesPerSecondFromServer { get; }

        int bytesPerSecondToServer { get; }

        void connectToServer(Object[] a_args);

        void disconnectFromServer();

        bool isLocalConnection { get; }

        bool isServerConnected { get; }

        TimeSpan pingTime { get; }

        event RequestPasswordDelegate requestPasswordEvent;
    }
}
