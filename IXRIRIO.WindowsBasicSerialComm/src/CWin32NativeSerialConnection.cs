/*
 * Drives a COM port through the Win32 calls in CSerialPInvoke and supplies the CSerialConnection
 * open/close, send, receive and clear operations. The constructor fixes the parity and the bits
 * per character used for timing. openConnectionInternal opens the port named in the connection
 * string, sets buffer sizes, line state and event mask, and applies any pending timeout. Every
 * method uses the handle m_hDevice, which is zero while closed. With RTS_CTS_SOFTWARE flow
 * control, sendData raises RTS, writes, waits out the computed transmission time with m_sleep and
 * then drops RTS, so open must have created m_sleep before any send.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.BasicSerialComm
{
	/** CWin32NativeSerialConnection
	* It's based on a native Win32 serial with SetCommState call.
	*/
	public class CWin32NativeSerialConnection : CSerialConnection
	{
		/// <summary>
		/// Prefix of connection strings for this class; the digits after it are the port number.
		/// </summary>
		public const string CONNECTION_HEADER = "COM";

		/// <summary>
		/// Win32 file handle; IntPtr.Zero while closed and after a failed open or a failed timeout
		/// setup.
		/// </summary>
		private nint m_hDevice = IntPtr.Zero;
		private byte m_nParity = 0;
		/// <summary>
		/// Bits per character on the wire, used only to time the RTS release in sendData: 10
		/// without parity, 11 when a parity bit is added.
		/// </summary>
		private int m_nBitCount = 10;

		private FlowControl m_flowControl = FlowControl.RTS_CTS_SOFTWARE;

		/// <summary>
		/// Created in openConnectionInternal only when flow control is not NONE, and disposed on
		/// close.
		/// </summary>
		private CMMSleep m_sleep = null;

		/// <summary>
		/// A negative value means no timeout has been requested, and setTimeoutInternal then leaves
		/// the port timeouts as they are.
		/// </summary>
		private int m_nTimeout = -1;

		/**
	   * Constructor.
	   *
	   * @param serialProtocol
	   */
		public CWin32NativeSerialConnection( ISerialProtocol a_SerialProtocol )
			: base( a_SerialProtocol, true )
		{
			m_nParity = 0;
			// Values 0–4 go into the DCB Parity field; an unlisted parity falls back to 0 with 10
			// bits.
			switch ( a_SerialProtocol.parity )
			{
				default:
				case ParityType.NONE:
					m_nParity = 0;
					break;

				case ParityType.ODD:
					m_nParity = 1;
					m_nBitCount = 11;
					break;

				case ParityType.EVEN:
					m_nParity = 2;
					m_nBitCount = 11;
					break;

				case ParityType.MARK:
					m_nParity = 3;
					m_nBitCount = 11;
					break;

				case ParityType.SPACE:
					m_nParity = 4;
					m_nBitCount = 11;
					break;
			}

			m_flowControl = a_SerialProtocol.flowControl;
		}

		/**
		 * Open a connection to a device COM1 to COM255
		 *
		 */
		protected override void openConnectionInternal()
		{
			Trace.WriteLine( "CRS232SSP::openConnectionInternal()" );

			string strPortName;
			byte portID = 0;
			try
			{
				// The number after "COM" in the first ';' segment must parse as a byte; text that
				// is not a number becomes the localized open error.
				portID = byte.Parse( m_SerialProtocol.connection.Split( ';' )[ 0 ].Substring( CONNECTION_HEADER.Length ) );
			}
			catch ( System.FormatException )
			{
				throw new Exception( m_SerialProtocol.rm.getString( "strUnableToOpenCOMPortException" ) );
			}
			// The first attempt uses the plain form, for example "COM3:".
			strPortName = CONNECTION_HEADER + portID.ToString() + ":";

			m_hDevice = CSerialPInvoke.CreateFile( strPortName, CSerialPInvoke.GENERIC_READ | CSerialPInvoke.GENERIC_WRITE,
													CSerialPInvoke.FILE_SHARE_NONE, IntPtr.Zero, CSerialPInvoke.OPEN_EXISTING, 0, IntPtr.Zero );

			// Ports 10 and above get a second try through the \\.\COMn device-namespace path,
			// which Win32 needs for those numbers.
			if ( portID >= 10 && ( ( IntPtr ) m_hDevice ).ToInt32( ) == CSerialPInvoke.INVALID_HANDLE_VALUE )
			{
				strPortName = "\\\\.\\COM" + portID.ToString( );

				m_hDevice = CSerialPInvoke.CreateFile( strPortName, CSerialPInvoke.GENERIC_READ | CSerialPInvoke.GENERIC_WRITE,
													   CSerialPInvoke.FILE_SHARE_NONE, IntPtr.Zero, CSerialPInvoke.OPEN_EXISTING, 0, IntPtr.Zero );
			}

			if ( ( ( IntPtr ) m_hDevice ).ToInt32( ) == CSerialPInvoke.INVALID_HANDLE_VALUE )
			{
				m_hDevice = IntPtr.Zero;
				throw new Exception( m_SerialProtocol.rm.getString( "strUnableToOpenCOMPortException" ) );
			}

			// Sets 256-byte input and output buffers, then aborts pending I/O and empties both
			// buffers before the port is configured.
			CSerialPInvoke.SetupComm( m_hDevice, 256, 256 );
			CSerialPInvoke.PurgeComm( m_hDevice, CSerialPInvoke.PURGE_TXABORT | CSerialPInvoke.PURGE_RXABORT | CSerialPInvoke.PURGE_TXCLEAR | CSerialPInvoke.PURGE_RXCLEAR );

			CSerialPInvoke.DCB serialParams;
			// Reads the current state first, so fields not set below keep the driver's values.
			CSerialPInvoke.GetCommState( m_hDevice, out serialParams );

			serialParams.BaudRate = m_SerialProtocol.baud;
			serialParams.ByteSize = 8;
			serialParams.Parity = m_nParity;
			serialParams.StopBits = 0;

			// The packed DCB flag word depends on the flow-control mode; m_sleep is created in
			// every mode except NONE.
			if ( m_flowControl == FlowControl.NONE )
			{
				serialParams.fPackedData = 0x1011;
			}
			else
			{
				serialParams.fPackedData = 0x0013;
				m_sleep = new CMMSleep();
			}

			serialParams.wReserved = 0;
			serialParams.XonLim = 0x100 * 8;
			serialParams.XoffLim = 0x100 * 2;

			serialParams.ByteSize = 8;
			serialParams.Parity = m_nParity;
			serialParams.StopBits = 0;

			serialParams.XonChar = 0x11;
			serialParams.XoffChar = 0x13;
			serialParams.ErrorChar = 0;
			serialParams.EofChar = 0;
			serialParams.EvtChar = 0;

			// unused wrevered 
			serialParams.wReserved1 = 0;
			// If the configuration is rejected, the handle is closed and zeroed, leaving the
			// connection fully closed.
			if ( !CSerialPInvoke.SetCommState( m_hDevice, ref serialParams ) )
			{
				CSerialPInvoke.CloseHandle( m_hDevice );
				m_hDevice = IntPtr.Zero;

				throw new Exception( m_SerialProtocol.rm.getString( "strCOMProtocolException" ) );
			}

			// The following switch is to make sure the pc requests the connected status as soon as the encoder responds
			if ( !CSerialPInvoke.SetCommMask( m_hDevice, 4 ) )
			{
				CSerialPInvoke.CloseHandle( m_hDevice );
				m_hDevice = IntPtr.Zero;

				throw new Exception( m_SerialProtocol.rm.getString( "strCOMProtocolException" ) );
			}

			// Applies a timeout set before opening; with the default of -1 nothing is applied.
			setTimeoutInternal();
		}

		/**
		 * Close a connection to a device COM1 to COM255.
		 *
		 */
		protected override void closeConnectionInternal()
		{
			Trace.WriteLine( "CRS232SSP::closeConnectionInternal()" );

			// Closing the handle and disposing m_sleep happen under the instance lock, so both
			// fields are cleared together.
			lock ( this )
			{
				if ( m_hDevice != IntPtr.Zero )
				{
					CSerialPInvoke.CloseHandle( m_hDevice );
					m_hDevice = IntPtr.Zero;
				}

				if ( m_sleep != null )
				{
					m_sleep.Dispose();
					m_sleep = null;
				}
			}
		}

		/**
		 * Timeout.
		 *
		 * @param Timeout
		 */
		public override void setTimeout( int a_nTimeout )
		{
			m_nTimeout = a_nTimeout;

			// While closed, the value is only stored, and the next open applies it.
			if ( isOpen )
				setTimeoutInternal();
		}

		/**
		 * Setup timeouts of IXRIRIO COM device
		 *
		 */
		private void setTimeoutInternal()
		{
			if ( m_nTimeout < 0 )
				return;

			CSerialPInvoke.COMMTIMEOUTS commTimeouts = new CSerialPInvoke.COMMTIMEOUTS( );
			// A read may take ReadTotalTimeoutMultiplier × bytes + ReadTotalTimeoutConstant ms in
			// total. The multiplier is one more than the truncated milliseconds per 10-bit byte:
			// at 9600 baud, 1.04 truncates to 1, giving 2 ms per byte, so 10 bytes with m_nTimeout
			// 500 may take 520 ms. Writes use the same formula.
			commTimeouts.ReadIntervalTimeout = ( uint ) m_nTimeout;
			commTimeouts.ReadTotalTimeoutMultiplier = 1 + ( uint ) ( 10d / m_SerialProtocol.baud * 1000 );
			commTimeouts.WriteTotalTimeoutMultiplier = 1 + ( uint ) ( 10d / m_SerialProtocol.baud * 1000 );

			commTimeouts.ReadTotalTimeoutConstant = ( uint ) m_nTimeout;
			commTimeouts.WriteTotalTimeoutConstant = ( uint ) ( m_nTimeout );

			// On failure the handle is closed and zeroed before the exception is thrown, whether
			// the caller is open or setTimeout.
			if ( !CSerialPInvoke.SetCommTimeouts( m_hDevice, ref commTimeouts ) )
			{
				CSerialPInvoke.CloseHandle( m_hDevice );
				m_hDevice = IntPtr.Zero;

				throw new Exception( m_SerialProtocol.rm.getString( "strCOMProtocolException" ) );
			}
		}

		/**
		 * Clear the communication channel
		 *
		 */
		public override bool clearCommunication()
		{
			int nErrorType = 0;
			CSerialPInvoke.COMSTAT comstat = new CSerialPInvoke.COMSTAT();

			// Reads whatever is queued, passes it to onNoiseData, logs it and checks again,
			// repeating until the input queue is empty. If the first query fails, nothing is read
			// and true is still returned; only a failed or short read of the noise returns false.
			if ( CSerialPInvoke.ClearCommError( m_hDevice, ref nErrorType, ref comstat ) )
			{
				while ( comstat.cbInQue > 0 )
				{
					byte[] nNoiseData = new byte[ comstat.cbInQue ];
					uint dwCount;

					if ( !CSerialPInvoke.ReadFile( m_hDevice, nNoiseData, comstat.cbInQue, out dwCount, IntPtr.Zero )
						||
						dwCount != comstat.cbInQue )
					{
						m_SerialProtocol.addLogLine( "SerialSSP::executeCommand() send to device FAILED ! Could not read Noise !", 1 );
						return false;
					}

					m_SerialProtocol.onNoiseData( nNoiseData );

					m_SerialProtocol.addLogLine( "SerialSSP::executeCommand() Noise received before sending data to device. Skipping...", 1 );

					if ( !CSerialPInvoke.ClearCommError( m_hDevice, ref nErrorType, ref comstat ) )
						break;
				}
			}

			return true;
		}

		/**
		* Send the data to the device IXRIRIO COM device
		*
		* @param Data to be send
		*/
		public override bool sendData( byte[] a_nData )
		{
			// Manage a special case where the PC asserts the RTS at each send (transmit) and relsease it only when the transfer completes
			if ( m_flowControl == FlowControl.RTS_CTS_SOFTWARE )
			{
				CSerialPInvoke.EscapeCommFunction( m_hDevice, CSerialPInvoke.SETRTS );
			}

			// The stopwatch measures how long the write took, and that time is taken off the wait
			// before RTS is dropped.
			Stopwatch sw = new Stopwatch();

			sw.Start();
			uint dwCount;
			if ( !CSerialPInvoke.WriteFile( m_hDevice, a_nData, ( uint ) a_nData.Length, out dwCount, IntPtr.Zero ) )
			{
				m_SerialProtocol.addLogLine( "sendData to device FAILED !", 1 );
				return false;
			}

			if ( dwCount != ( uint ) a_nData.Length )
			{
				m_SerialProtocol.addLogLine( "sendData to device FAILED !", 1 );
				return false;
			}

			if ( m_flowControl == FlowControl.RTS_CTS_SOFTWARE )
			{
				// Wait = time for the data plus one extra character at m_nBitCount bits, minus the
				// elapsed time, plus 2 ms, using integer division. Example: 9 bytes, 11 bits, 9600
				// baud and 3 ms elapsed give 10×11×1000/9600 = 11, then 11 − 3 + 2 = 10 ms.
				int nSleepTimeout = ( int ) ( ( ( a_nData.Length + 1 ) * m_nBitCount * 1000 / m_SerialProtocol.baud ) - sw.ElapsedMilliseconds ) + 2;

				m_sleep.sleep( nSleepTimeout );

				CSerialPInvoke.EscapeCommFunction( m_hDevice, CSerialPInvoke.CLRRTS ); // Reset the pin.
			}
			sw.Stop();

			return true;
		}

		/**
		 * Receive data from the device IXRIRIO COM device
		 *
		 * @param Array to hold the received data
		 * @param Number of bytes to be received
		 */
		public override bool receiveData( byte[] a_nArray, uint a_nCount )
		{
			uint dwCount;
			// How long the read waits depends on the COMMTIMEOUTS set earlier; receiving fewer
			// bytes than requested means the timeout ran out, and both that and an error are
			// reported as a monitor timeout.
			if ( !CSerialPInvoke.ReadFile( m_hDevice, a_nArray, a_nCount, out dwCount, IntPtr.Zero ) )
			{
				m_SerialProtocol.onMonitorTimeout();
				m_SerialProtocol.addLogLine( "receiveData from device FAILED !", 1 );

				return false;
			}

			if ( dwCount != a_nCount )
			{
				m_SerialProtocol.onMonitorTimeout();
				m_SerialProtocol.addLogLine( "receiveData from device FAILED !", 1 );

				return false;
			}
			return true;
		}
	}
}
