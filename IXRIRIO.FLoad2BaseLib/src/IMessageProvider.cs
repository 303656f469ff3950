namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Shows the messages of a device manager to the user; handed to the managers by the logic
  /// layer's caller.
  /// </summary>
  public interface IMessageProvider
  {
  }
}
