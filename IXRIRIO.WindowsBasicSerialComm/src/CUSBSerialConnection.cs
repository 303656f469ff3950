/*
 * Drives a USB serial device through the native calls in CFT232RPInvoke and supplies the
 * CSerialConnection open/close, send, receive and clear operations. The first ';' segment of the
 * connection string, after the "USB" prefix, is a device index from detectUSBPorts.
 * openConnectionInternal opens that index and then sets baud, DTR, 8-bit framing with the chosen
 * parity, purges both queues and sets the latency timer. Every method uses the handle m_hDevice,
 * which is zero while the device is closed. Each send and each receive resets the device timeouts
 * first: sends use the stored timeout, and receives lengthen it by the time the requested bytes
 * take on the wire.
 */
using System;
using System.Linq;
using System.Text;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.ZalneLix;
using static IXRIRIO.ZalneLix.CFT232RPInvoke;

namespace IXRIRIO.BasicSerialComm
{
	/** CUSBSerialConnection
	**/
	public class CUSBSerialConnection : CSerialConnection
	{
		/// <summary>
		/// Prefix that marks a connection string for this class; detectUSBPorts puts it in front of
		/// each device index, giving names such as "USB0".
		/// </summary>
		public const string	CONNECTION_HEADER	= "USB";

		/// <summary>
		/// Native handle from FT_Open; IntPtr.Zero means closed, and both open failures and close
		/// put it back to zero.
		/// </summary>
		private nint		m_hDevice			= IntPtr.Zero;
		/// <summary>
		/// Read once in the constructor, so later parity changes on the protocol are not picked up.
		/// </summary>
		private ParityType	m_parity			= 0;

		/// <summary>
		/// Base timeout in milliseconds for writes and the fixed part of every read timeout; stays
		/// 1500 until setTimeout is called.
		/// </summary>
		private int			m_nTimeout			= 1500;

		/**
		 * Constructor.
		 *
		 * @param serialProtocol
		**/
		public CUSBSerialConnection(ISerialProtocol a_SerialProtocol)
			: base( a_SerialProtocol, true )
		{
			m_parity = a_SerialProtocol.parity;
		}

		/**
		 * Convert CPortController.ParityType to FT_Parity value.
		 *
		**/
		private byte getParityByteValue()
		{
			// Maps parity to the values 0–4 (none, odd, even, mark, space) that
			// FT_SetDataCharacteristics receives; any unlisted value falls through to 0 like NONE.
			switch ( m_parity ) 
			{
				default:
				case ParityType.NONE:
					return 0;
			
				case ParityType.ODD:
					return 1;
	
				case ParityType.EVEN:
					return 2;

				case ParityType.MARK:
					return 3;

				case ParityType.SPACE:
					return 4;
			}
		}

		/**
		 * Open a connection to a device IXRIRIO USB device.
		 *
		**/
		protected override void openConnectionInternal()
		{
			// Strips "USB" from the first ';' segment and parses the rest as the device index, so
			// "USB2;..." opens index 2; text that is not a number makes int.Parse throw before any
			// native call. A failed status and a zero handle are both treated as failure.
			if ( CFT232RPInvoke.FT_Open( int.Parse( m_SerialProtocol.connection.Split( ';' )[ 0 ].Substring( CONNECTION_HEADER.Length ) ),
										out m_hDevice ) != FT_STATUS.FT_OK
				||
				m_hDevice == IntPtr.Zero )
				throw new Exception( m_SerialProtocol.rm.getString( "strUnableToOpenUSBPortException" ) );

			// Once a handle exists, any failed setup step closes it and zeroes m_hDevice before
			// rethrowing, so no half-configured device stays open.
			try
			{
				if ( CFT232RPInvoke.FT_SetBaudRate( m_hDevice, m_SerialProtocol.baud ) != FT_STATUS.FT_OK )
					throw new Exception( m_SerialProtocol.rm.getString( "strUSBProtocolException" ) );

				if ( CFT232RPInvoke.FT_SetDtr( m_hDevice ) != FT_STATUS.FT_OK )
					throw new Exception( m_SerialProtocol.rm.getString( "strUSBProtocolException" ) );

				// 8 data bits, stop-bit value 0, parity from getParityByteValue.
				if ( CFT232RPInvoke.FT_SetDataCharacteristics( m_hDevice, 8, 0, getParityByteValue() ) != FT_STATUS.FT_OK )
					throw new Exception( m_SerialProtocol.rm.getString( "strUSBProtocolException" ) );

				if ( CFT232RPInvoke.FT_Purge( m_hDevice, FT_PURGE_TX | FT_PURGE_RX ) != FT_STATUS.FT_OK )
					throw new Exception( m_SerialProtocol.rm.getString( "strUSBProtocolException" ) );

				if ( CFT232RPInvoke.FT_SetLatencyTimer( m_hDevice, 2 ) != FT_STATUS.FT_OK )
					throw new Exception( m_SerialProtocol.rm.getString( "strUSBProtocolException" ) );
			}
			catch ( Exception )
			{
				CFT232RPInvoke.FT_Close( m_hDevice );
				m_hDevice = IntPtr.Zero;
				throw;
			}
		}

		/**
		 * Close a connection to a device IXRIRIO USB device.
		 *
		**/
		protected override void closeConnectionInternal()
		{
			if ( m_hDevice != IntPtr.Zero )
			{
				CFT232RPInvoke.FT_Close( m_hDevice );
				m_hDevice = IntPtr.Zero;
			}
		}

		/**
		 * Timeout.
		 *
		 * @param Timeout
		**/
		public override void setTimeout( int a_nTimeout )
		{
			// The value is stored so that sendData can restore it, because receiveData replaces
			// the device timeouts with a longer value.
			m_nTimeout = a_nTimeout;

			setTimeoutInternal( a_nTimeout );
		}

		/**
		 * Setup timeouts of IXRIRIO USB device
		 *
		 * @param Timeout
		**/
		private void setTimeoutInternal( int a_nTimeout )
		{
			// Read and write timeouts get the same millisecond value; the uint cast turns a
			// negative input into a large number.
			if ( CFT232RPInvoke.FT_SetTimeouts( m_hDevice, ( uint ) a_nTimeout, ( uint ) a_nTimeout ) != FT_STATUS.FT_OK )
				throw new Exception( m_SerialProtocol.rm.getString( "strUSBProtocolException" ) );
		}

		/**
		 * Clear the communication channel
		 *
		**/
		public override bool clearCommunication()
		{
			uint dwDataInQueue;
			if ( CFT232RPInvoke.FT_GetQueueStatus( m_hDevice, out dwDataInQueue ) != FT_STATUS.FT_OK)
				return false;
			
			// Purges only when bytes are waiting; an empty queue returns true without a purge, and
			// a failed status query returns false.
			if ( dwDataInQueue != 0 
				&& 
				CFT232RPInvoke.FT_Purge( m_hDevice, FT_PURGE_TX | FT_PURGE_RX ) != FT_STATUS.FT_OK )
			{
				return false;
			}

			return true;
		}

		/**
		 * Send the data synchronously to the device IXRIRIO USB device
		 *
		 * @param Data to be send
		**/
		public override bool sendData( byte[] a_nData )
		{
			// Restores the plain timeout, because an earlier receiveData may have left a longer
			// read timeout on the device.
			setTimeoutInternal( m_nTimeout );

			uint dwBytesWritten;
			if ( CFT232RPInvoke.FT_Write( m_hDevice, a_nData, ( uint ) a_nData.Length, out dwBytesWritten ) != FT_STATUS.FT_OK
				||
				dwBytesWritten != ( uint ) a_nData.Length )
			{
				m_SerialProtocol.addLogLine( "sendData to device FAILED !", 1 );
				return false;
			}

			return true;
		}

		/// <summary>
		/// Base timeout plus the transfer time at 10 bits per byte, rounded up. Example: 1500 ms
		/// and 10 bytes at 9600 baud gives 10 × 1.0417 = 10.42, rounded up to 11, for 1511 ms.
		/// </summary>
		private int getReadTimeout( int a_nCount )
		{
			return m_nTimeout + ( int )Math.Ceiling( a_nCount * ( 10d / m_SerialProtocol.baud * 1000 ) ) ;
		}

		/**
		 * Receive data synchronously from the device IXRIRIO USB device
		 *
		 * @param Array to hold the received data
		 * @param Number of bytes to be received
		**/
		public override bool receiveData( byte[] a_nArray, uint a_nCount )
		{
			setTimeoutInternal( getReadTimeout( ( int ) a_nCount ) );

			uint dwBytesRead;
			// A read that returns fewer than a_nCount bytes, as happens when the timeout runs out,
			// is reported as a monitor timeout and logged, and the method returns false.
			if ( CFT232RPInvoke.FT_Read( m_hDevice, a_nArray, a_nCount, out dwBytesRead ) != FT_STATUS.FT_OK
				||
				dwBytesRead != a_nCount )
			{
				m_SerialProtocol.onMonitorTimeout();
				m_SerialProtocol.addLogLine( "receiveData from device FAILED !", 1 );

				return false;
			}

			return true;
		}

		/**
		 * Retrieves the list of available IXRIRIO USB devices.
		 *
		 * @return a CConnectionInfo structure
		**/
		public static System.Collections.Generic.IEnumerable< CConnectionInfo > detectUSBPorts()
		{
			// Keeps devices whose uppercased description is exactly "IXRIRIO USB DEVICE", or
			// "IXRIRIO USB ADAPTER" together with the listed ID.
			var portNames = new System.Collections.Generic.List< string >();

			try
			{
				uint dwDevicesCount;
				if ( CFT232RPInvoke.FT_CreateDeviceInfoList( out dwDevicesCount ) == FT_STATUS.FT_OK )
				{
					for ( uint i = 0; i < dwDevicesCount; i++ )
					{
						var szDescription = new StringBuilder( 128 );
						var szSerialNumber = new StringBuilder( 128 );
						uint dwFlags;
						uint dwID;
						uint dwType;
						uint dwLocId;
						IntPtr hDevice;

						if ( CFT232RPInvoke.FT_GetDeviceInfoDetail( i, out dwFlags, out dwType, out dwID, out dwLocId, szSerialNumber, szDescription, out hDevice ) == FT_STATUS.FT_OK )
						{
							if ( "IXRIRIO USB DEVICE" == szDescription.ToString( ).ToUpperInvariant( )
								||
								(
									"IXRIRIO USB ADAPTER" == szDescription.ToString( ).ToUpperInvariant( )
									&&
									0x0403B4F3 == dwID
								) )
							{
								// Names each device by its enumeration index i, the same index
								// that openConnectionInternal later passes to FT_Open.
								portNames.Add( CONNECTION_HEADER + i.ToString() );
							}
						}
					}
				}
			}
			catch ( DllNotFoundException )
			{ }

			return portNames.Select( s => new CConnectionInfo( s ) ).ToArray();
		}
	}
}
