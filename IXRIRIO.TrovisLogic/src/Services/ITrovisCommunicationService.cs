using System.Threading.Tasks;

namespace IXRIRIO.TrovisLogic.Services
{
  /// <summary>
  /// Access to the connected device: online state and single parameter reads.
  /// </summary>
  public interface ITrovisCommunicationService
  {

    bool IsOnlineModeActive { get; }

    /// <summary>
    /// Do not await the Task you get back! Use ContinueWith() instead! Await should only be used in IXRIRIO plugins!
    /// </summary>
    Task<string> ReadParameterAsync(string a_parameterId);
  }
}
