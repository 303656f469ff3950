/*
 * Four states of a communication connection, from disconnected to disturbed.
 */
namespace IXRIRIO.FLoad2BaseLib
{
  public enum ECommunicationStates
  {
    Disconnected,
    Connected,
    Initializing,
    Disturbed
  }
}
