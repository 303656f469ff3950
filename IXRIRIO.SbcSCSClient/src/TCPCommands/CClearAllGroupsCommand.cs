/*
 * Command with no payload of its own that asks the server to drop every registered group.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
  class CClearAllGroupsCommand : CTCPCommand
  {
    protected override byte commandCode
    {
      get
      {
        return (byte)ETCPCommandCodes.eClearAllGroups;
      }
    }
  }
}
