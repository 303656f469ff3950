using System;

namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// See <see cref="ClientConnectionConnectedEventHandler"/>.
  /// </summary>
  public class CClientConnectionConnectedEventArgs : EventArgs
  {
  }
}
