/*
 * Chooses and creates serial connection classes on Windows and lists the connections they can
 * reach, limited to the headers passed to the constructor. createNewConnectionInstance either
 * loads a type named in a "ReflectionLoad:" segment of the connection string or picks the first
 * allowed class whose header starts the string. getPossibleConnections runs each allowed detector
 * in priority order and joins the results. The static constructor installs the Windows BLE scanner
 * into CBLE_SUSConnection before the provider is first used.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BasicSerialComm.BLE;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommunicationDNA.WindowsBLE;
using System.Linq;
using System.Reflection;

namespace IXRIRIO.BasicSerialComm
{
	/** CWindowsBasicSerialCommProvider
	 * Windows specific implementation of the BasicSerialCommProvider, to be given to platform dependent ConnectionProxy Manager.
	 */
	public class CWindowsBasicSerialCommProvider : IBasicSerialCommPlatformProvider
	{
		/// <summary>
		/// Maps each connection-string header to its class; each class is created through
		/// Activator, with the protocol as the only constructor argument.
		/// </summary>
		private readonly Dictionary< string, Type > CONNECTION_TYPES = new Dictionary< string, Type >()
		{
			{ CEmulatorSerialConnection.CONNECTION_HEADER, typeof( CEmulatorSerialConnection ) },
			{ CRS232SerialConnection.CONNECTION_HEADER, typeof( CRS232SerialConnection ) },
			{ CWinUSBSerialConnection.CONNECTION_HEADER, typeof( CWinUSBSerialConnection ) },
			{ CUSBSerialConnection.CONNECTION_HEADER, typeof( CUSBSerialConnection ) },
			{ CBLE_SUSConnection.CONNECTION_HEADER, typeof( CBLE_SUSConnection ) },
		};

		private readonly Dictionary< string, Func< IEnumerable< CConnectionInfo > > > DETECTION_METHODS = new Dictionary< string, Func< IEnumerable< CConnectionInfo > > >()
		{
			{ CEmulatorSerialConnection.CONNECTION_HEADER, CEmulatorSerialConnection.detectEmulatorPorts },
			{ CRS232SerialConnection.CONNECTION_HEADER, CRS232SerialConnection.detectCOMPorts },
			{ CWinUSBSerialConnection.CONNECTION_HEADER, CWinUSBSerialConnection.detectWinUSBPorts },
			{ CUSBSerialConnection.CONNECTION_HEADER, CUSBSerialConnection.detectUSBPorts },
			{ CBLE_SUSConnection.CONNECTION_HEADER, CBLE_SUSConnection.detectSUSDevices },
		};

		/// <summary>
		/// Lower numbers are listed first by getPossibleConnections; every key in DETECTION_METHODS
		/// needs an entry here, or the lookup throws.
		/// </summary>
		private readonly Dictionary< string, int > CONNECTION_PRIORITIES = new Dictionary< string, int >()
		{
			{ CEmulatorSerialConnection.CONNECTION_HEADER, 4 },
			{ CRS232SerialConnection.CONNECTION_HEADER, 3 },
			{ CWinUSBSerialConnection.CONNECTION_HEADER, 0 },	// WinUSB first !
			{ CUSBSerialConnection.CONNECTION_HEADER, 1 },
			{ CBLE_SUSConnection.CONNECTION_HEADER, 2 }
		};

		/// <summary>
		/// Allowed headers, applied to both creation and detection; headers not in this list are
		/// never matched or detected.
		/// </summary>
		private string[] m_strConnectionHeaders;

		/**
		 * @param a_strConnectionHeaders the list of authorized connection headers for this instance.
		 */
		public CWindowsBasicSerialCommProvider( string[] a_strConnectionHeaders )
		{
			this.m_strConnectionHeaders = a_strConnectionHeaders;
		}

		static CWindowsBasicSerialCommProvider()
		{
			// Init Windows BLE Scanner
			CBLE_SUSConnection.initScanner( new CWinBLEScanner() );
		}

		public virtual CSerialConnection createNewConnectionInstance( ISerialProtocol a_protocol )
		{
			var connectionStrings = a_protocol.connection.Split(';');
			for (int i = 0; i < connectionStrings.Length; i ++)
			{
				var connectionString = connectionStrings[i];
				
				// A ReflectionLoad segment counts only when the string has more than one ';'
				// segment. Its form is ReflectionLoad:assembly:type, so
				// "X;ReflectionLoad:MyAsm:MyConn" loads MyAsm and creates the first type whose
				// simple name is MyConn, without checking the allowed headers.
				if (connectionStrings.Length > 1
					&& connectionString.StartsWith("ReflectionLoad:"))
				{
					var assembly = Assembly.Load(connectionString.Split(':')[1]);
					if (assembly == null)
						return null;
					
					var strTypeName = connectionString.Split(':')[2];
					var type = assembly
						.GetTypes()
						.Where( t => t.Name == strTypeName)
						.FirstOrDefault();
					
					if (type == null)
						return null;
					
					return (CSerialConnection) Activator.CreateInstance( type, a_protocol );
				}
			}

			// Otherwise the first allowed header, in dictionary enumeration order, that starts the
			// whole connection string wins; null means no class matched.
			foreach ( KeyValuePair< string, Type > kvp in CONNECTION_TYPES.Where( c => this.m_strConnectionHeaders.Contains( c.Key ) ) )
			{
				if ( a_protocol.connection.StartsWith( kvp.Key ) )
					return ( CSerialConnection ) Activator.CreateInstance( kvp.Value, a_protocol );
			}

			return null;
		}

		public virtual IList< CConnectionInfo > getPossibleConnections()
		{
			var result = new List< CConnectionInfo >();

			// With every header allowed, results come in the order of the CWinUSBSerialConnection,
			// CUSBSerialConnection, CBLE_SUSConnection, CRS232SerialConnection and
			// CEmulatorSerialConnection detectors (priorities 0 to 4).
			foreach ( var kvp in DETECTION_METHODS.Where(d => m_strConnectionHeaders.Contains(d.Key)).OrderBy( d => CONNECTION_PRIORITIES[ d.Key ] ) )
			{
				result.AddRange( kvp.Value() );
			}

			return result;
		}
	}
}
