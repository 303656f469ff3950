/*
 * Handler signature for protocolChanged events carrying the new device manager.
 */
using System;

namespace IXRIRIO.FLoad2Logic
{
    public delegate void ProtocolChangedEventHandler(Object a_sender, CProtocolChangedEventArgs a_protocolChangedEventArgs);
}
