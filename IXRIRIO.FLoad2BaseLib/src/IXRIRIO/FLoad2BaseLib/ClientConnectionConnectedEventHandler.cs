namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// See <see cref="CClientConnection.Connected"/>.
  /// </summary>
  public delegate void ClientConnectionConnectedEventHandler (object a_sender, CClientConnectionConnectedEventArgs a_clientConnectionConnectedEventArgs);
}
