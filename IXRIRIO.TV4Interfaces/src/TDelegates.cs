namespace IXRIRIO.TV4Interfaces
{
	/// <summary>
	/// Called when an asynchronous communication call of the application has ended.
	/// </summary>
	public delegate void asyncCommunicationDelegate(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag);

	public delegate void ErrorEventHandler(object sender, IErrorEventArg e);
	public delegate void ReadResultEventHandler(object sender, IReadItemEventArg e);
	public delegate void WriteResultEventHandler(object sender, IWriteItemEventArg e);
}
