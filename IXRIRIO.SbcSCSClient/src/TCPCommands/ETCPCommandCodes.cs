namespace IXRIRIO.SbcSCSClient.TCPCommands
{
	/// <summary>
	/// Command codes of the commands that name their code here; the others give theirs as a
	/// number (1 receiveServerProperties, 2 setLanguage, 3 ping, 4 setScmTypeName,
	/// 6 getPossibleConnections, 7 setConnection, 8 setCommunicationParameters,
	/// 12 isDeviceConnected, 23 readGroupAsync, 24 readGroupCyclicRegister, 26 writeGroupAsync).
	/// The server (SbcSCS CTCPConnectionThread) uses the same codes.
	/// </summary>
	internal enum ETCPCommandCodes : byte
	{
		eGetModuleName = 5,
		eGetCommunicationParameter = 9,
		eGetCommunicationParameterNames = 10,
		eConnectToDevice = 11,
		eDisconnectFromDevice = 13,
		eAddGroup = 20,
		eClearGroup = 21,
		eClearAllGroups = 22,
		eGetGroupUpdate = 25,
		eAbortAsyncGroupAction = 27,
		eClose = 255
	}
}
