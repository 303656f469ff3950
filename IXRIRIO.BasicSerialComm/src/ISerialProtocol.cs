using System;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.BasicSerialComm
{
	/// <summary>
	///   The hub for the serial communication API. Contains information about the state relevant to the serial communication.
	/// </summary>
	public interface ISerialProtocol
	{
		/// <summary>
		///   Should be called when the connection times out due to no response from the communication partner
		/// </summary>
		void onMonitorTimeout();

		/// <summary>
		///   Should be called when an error occurrs. The error will be logged.
		/// </summary>
		/// <param name = "a_strError">Error message</param>
		void onMonitorError(string a_strError);

		/// <summary>
		///   Should be called when an unexpected but not critical bit is received. The data will be logged.
		/// </summary>
		void onNoiseData(byte[] a_nData);

		/// <summary>
		/// Logs the specified at the specified priority level.
		/// </summary>
		/// <param name="a_strMessage">The message to be added.</param>
		/// <param name="a_nPriority">The priority of the log entry.</param>
		void addLogLine(string a_strMessage, int a_nPriority);

		/// <summary>
		/// For BLE links this holds the "BLE_SUS:" header plus the device address.
		/// </summary>
		string connection { get; }

		CBaseLanguageResourceManager rm { get; }

		int baud { get; }

		/// <summary>
		/// Every CSerialConnection built on this protocol subscribes here in its constructor.
		/// </summary>
		event EventHandler baudChanged;

		/// <summary>
		/// Parity of the serial connection.
		/// </summary>
		ParityType parity { get; }

		/// <summary>
		///   Flow control of the serial connection
		/// </summary>
		FlowControl flowControl { get; }
	}

	/// <summary>
	/// The platform must be able to create new serial connection instances
	/// </summary>
	public interface IBasicSerialCommPlatformProvider
	{
		/// <summary>
		/// Creates a connection bound to the given protocol.
		/// </summary>
		CSerialConnection createNewConnectionInstance(ISerialProtocol a_protocol);

		System.Collections.Generic.IList<BaseInterfacesAndTypes.CConnectionInfo> getPossibleConnections();
	}

	/// <summary>
	/// Values are explicit so numeric conversions keep their meaning.
	/// </summary>
	public enum FlowControl
	{
		NONE = 0,
		RTS_CTS_SOFTWARE = 1
	}
}
