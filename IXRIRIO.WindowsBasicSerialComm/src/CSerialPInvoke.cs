using System;
using System.Runtime.InteropServices;

namespace IXRIRIO.BasicSerialComm
{
	/// <summary>
	/// The kernel32.dll calls and structures for a COM port that CWin32NativeSerialConnection uses.
	/// </summary>
	internal static class CSerialPInvoke
	{
		internal const uint GENERIC_READ = 0x80000000;
		internal const uint GENERIC_WRITE = 0x40000000;
		internal const uint FILE_SHARE_NONE = 0;
		internal const uint OPEN_EXISTING = 3;
		internal const int INVALID_HANDLE_VALUE = -1;

		internal const uint PURGE_TXABORT = 0x0001;
		internal const uint PURGE_RXABORT = 0x0002;
		internal const uint PURGE_TXCLEAR = 0x0004;
		internal const uint PURGE_RXCLEAR = 0x0008;

		internal const uint SETRTS = 3;
		internal const uint CLRRTS = 4;

		/// <summary>
		/// Device control block of a COM port; fPackedData holds the bit fields (fBinary, fParity, ...).
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct DCB
		{
			public uint DCBlength;
			public int BaudRate;
			public uint fPackedData;
			public ushort wReserved;
			public ushort XonLim;
			public ushort XoffLim;
			public byte ByteSize;
			public byte Parity;
			public byte StopBits;
			public byte XonChar;
			public byte XoffChar;
			public byte ErrorChar;
			public byte EofChar;
			public byte EvtChar;
			public ushort wReserved1;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct COMMTIMEOUTS
		{
			public uint ReadIntervalTimeout;
			public uint ReadTotalTimeoutMultiplier;
			public uint ReadTotalTimeoutConstant;
			public uint WriteTotalTimeoutMultiplier;
			public uint WriteTotalTimeoutConstant;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct COMSTAT
		{
			public uint fFlags;
			public uint cbInQue;
			public uint cbOutQue;
		}

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		internal static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool CloseHandle(IntPtr hObject);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool SetupComm(IntPtr hFile, uint dwInQueue, uint dwOutQueue);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool PurgeComm(IntPtr hFile, uint dwFlags);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool GetCommState(IntPtr hFile, out DCB lpDCB);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool SetCommState(IntPtr hFile, ref DCB lpDCB);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool SetCommMask(IntPtr hFile, uint dwEvtMask);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool SetCommTimeouts(IntPtr hFile, ref COMMTIMEOUTS lpCommTimeouts);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool ClearCommError(IntPtr hFile, ref int lpErrors, ref COMSTAT lpStat);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool EscapeCommFunction(IntPtr hFile, uint dwFunc);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool ReadFile(IntPtr hFile, [Out] byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, IntPtr lpOverlapped);
	}
}
