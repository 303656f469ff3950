using System;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TV4Interfaces
{
	/// <summary>
	/// Error of an easy communication call: the item and the error text.
	/// </summary>
	public interface IErrorEventArg
	{
		string error { get; }
		string item { get; }
	}

	/// <summary>
	/// The value of an item that an easy communication call has read.
	/// </summary>
	public interface IReadItemEventArg
	{
		string item { get; }
		string Value { get; }
		double doubleValue { get; }
		int intValue { get; }
	}

	public interface IWriteItemEventArg
	{
	}

	/// <summary>
	/// Reads and writes single device items by name, outside the parameter tree.
	/// </summary>
	public interface IEasyCommunicationAdapter : IDisposable
	{
		event ErrorEventHandler errorResultEvent;
		event ReadResultEventHandler readAsyncResultEvent;
		event WriteResultEventHandler writeAsyncResultEvent;

		IInvokeObject invokeObject { get; set; }
		IClientConnection getClientConnection();
		IRemoteClientConnection getRemoteClientConnection();

		void readAsync(string a_strItem);
		void writeAsync(string a_strItem, string a_strValue);
		void writeAsync(string a_strItem, double a_fValue);
		void writeAsync(string a_strItem, int a_nValue);
		bool writeSyncWithMessageQueue(string a_strItem, string a_strValue);
	}
}
