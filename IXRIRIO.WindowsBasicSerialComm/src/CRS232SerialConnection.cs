using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.BasicSerialComm
{
	/** CRS232SerialConnection
	* The "COM" connection of the provider: a native Win32 COM port, found among the ports the system lists.
	*/
	public class CRS232SerialConnection : CWin32NativeSerialConnection
	{
		public CRS232SerialConnection( ISerialProtocol a_SerialProtocol )
			: base( a_SerialProtocol )
		{
		}

		/**
		 * Retrieves the COM ports of this computer, e.g. "COM1".
		 *
		 * @return a CConnectionInfo per port
		**/
		public static IEnumerable< CConnectionInfo > detectCOMPorts()
		{
			return SerialPort.GetPortNames()
				.Where( s => s.StartsWith( CONNECTION_HEADER ) )
				.OrderBy( s => s.Length ).ThenBy( s => s )
				.Select( s => new CConnectionInfo( s ) ).ToArray();
		}
	}
}
