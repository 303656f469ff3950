/*
 * Declares the managed surface of the native ftd2xx.dll library: option and mask constants, the
 * FT_STATUS and FT_DEVICE enumerations, one marshalled class for EEPROM contents, and P/Invoke
 * entry points. Every entry point returns an FT_STATUS, so callers compare the result with FT_OK
 * to detect failure. Most calls take the IntPtr handle that FT_Open or FT_OpenEx returns through
 * its out parameter, and that handle stays valid until it is passed to FT_Close. The class holds
 * no state of its own; ft_program_data is the only type here that owns memory, which it allocates
 * in unmanaged heap buffers and releases only in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace IXRIRIO.ZalneLix
{
  /// <summary>
  /// The CFT232RPInvoke class just invokes routines in the ftd2xx.dll
  /// </summary>
  /// 
  public class CFT232RPInvoke
  {
    #region Constants
    /////////////////////////////////////////////////////////////////////
    // Open options
    public const uint FT_OPEN_BY_SERIAL_NUMBER = 0x00000001;
    public const uint FT_OPEN_BY_DESCRIPTION = 0x00000002;
    public const uint FT_OPEN_BY_LOCATION = 0x00000004;

    /////////////////////////////////////////////////////////////////////
    // List Device options
    public const uint FT_LIST_NUMBER_ONLY = 0x80000000;
    public const uint FT_LIST_BY_INDEX = 0x40000000;
    public const uint FT_LIST_ALL = 0x20000000;
    /// <summary>
    /// The three list flags occupy separate high bits, so the mask is 0x80000000 | 0x40000000 |
    /// 0x20000000 = 0xE0000000; the low bits stay free for combining with the FT_OPEN_BY_* values
    /// in the same Flags argument.
    /// </summary>
    public const uint FT_LIST_MASK = (FT_LIST_NUMBER_ONLY |
                                                            FT_LIST_BY_INDEX |
                                                            FT_LIST_ALL);

    /////////////////////////////////////////////////////////////////////
    // Stop Bits
    public const byte FT_STOP_BITS_1 = (byte)0;
    public const byte FT_STOP_BITS_1_5 = (byte)1;
    public const byte FT_STOP_BITS_2 = (byte)2;

    /////////////////////////////////////////////////////////////////////
    // Parity
    public const byte FT_PARITY_NONE = (byte)0;
    public const byte FT_PARITY_ODD = (byte)1;
    public const byte FT_PARITY_EVEN = (byte)2;
    public const byte FT_PARITY_MARK = (byte)3;
    public const byte FT_PARITY_SPACE = (byte)4;

    /////////////////////////////////////////////////////////////////////
    // Flow Control
    public const uint FT_FLOW_NONE = 0x0000;
    public const uint FT_FLOW_RTS_CTS = 0x0100;
    public const uint FT_FLOW_DTR_DSR = 0x0200;
    public const uint FT_FLOW_XON_XOFF = 0x0400;

    /////////////////////////////////////////////////////////////////////
    // Purge rx and tx buffers
    public const uint FT_PURGE_RX = 1;
    /// <summary>
    /// Purge values are single bits and may be ORed, e.g. FT_PURGE_RX | FT_PURGE_TX = 3 clears both
    /// directions in one FT_Purge call.
    /// </summary>
    public const uint FT_PURGE_TX = 2;

    /////////////////////////////////////////////////////////////////////
    // Events
    public const uint FT_EVENT_RXCHAR = 1;
    /// <summary>
    /// Event values are bit flags for FT_SetEventNotification and FT_SetWaitMask; RXCHAR |
    /// MODEM_STATUS = 3 watches both.
    /// </summary>
    public const uint FT_EVENT_MODEM_STATUS = 2;

    /////////////////////////////////////////////////////////////////////
    // Default Timeouts
    public const uint FT_DEFAULT_RX_TIMEOUT = 300;
    /// <summary>
    /// These defaults are in milliseconds, the unit FT_SetTimeouts takes for both its read and its
    /// write timeout.
    /// </summary>
    public const uint FT_DEFAULT_TX_TIMEOUT = 300;

    #endregion

    #region Enumerations

    //FT232RPInvoke return codes
    public enum FT_STATUS : int
    {
      /// <summary>
      /// The members have no explicit values, so each code is its position counting from 0;
      /// inserting or reordering a member would shift every later code and misread what the native
      /// call returned.
      /// </summary>
      FT_OK,                // 0
      FT_INVALID_HANDLE,        // 1
      FT_DEVICE_NOT_FOUND,      // 2
      FT_DEVICE_NOT_OPENED,     // 3
      FT_IO_ERROR,              // 4
      FT_INSUFFICIENT_RESOURCES,// 5
      FT_INVALID_PARAMETER,     // 6
      FT_INVALID_BAUD_RATE,     // 7
      FT_DEVICE_NOT_OPENED_FOR_ERASE,   // 8
      FT_DEVICE_NOT_OPENED_FOR_WRITE,   // 9
      FT_FAILED_TO_WRITE_DEVICE,            // 10
      FT_EEPROM_READ_FAILED,                    // 11
      FT_EEPROM_WRITE_FAILED,                   // 12
      FT_EEPROM_ERASE_FAILED,                   // 13
      FT_EEPROM_NOT_PRESENT,                    // 14
      FT_EEPROM_NOT_PROGRAMMED,                 // 15
      FT_INVALID_ARGS,                                  // 16
      FT_NOT_SUPPORTED,                                 // 17
      FT_OTHER_ERROR                                    // 18
    };

    //FT232RPInvoke type definitions
    public enum FT_DEVICE : int
    {
      /// <summary>
      /// As with FT_STATUS, the values are implicit positions 0 to 5, so the member order must stay
      /// fixed for FT_GetDeviceInfo results to map correctly.
      /// </summary>
      FT_DEVICE_BM,           //0
      FT_DEVICE_AM,           //1
      FT_DEVICE_100AX,        //2
      FT_DEVICE_UNKNOWN,      //3
      FT_DEVICE_2232C,        //4
      FT_DEVICE_232R,         //5
    }
    #endregion

    #region Structs to be Marshalled
    #region CFT232RPInvoke::ft_program_data

    /// <summary>
    /// A class rather than a struct, so P/Invoke passes it by reference as a pointer to a
    /// sequential copy; field order and field types here define the native layout byte for byte,
    /// and adding, removing or reordering a field breaks FT_EE_Read and FT_EE_Program.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class ft_program_data : IDisposable
    {
      /// <summary>
      /// Signature1 keeps its default of 0 while Signature2 starts at 0xffffffff; with Version 2
      /// these travel to the native side on every EE call because the class is marshalled [In,
      /// Out].
      /// </summary>
      public uint Signature1;
      public uint Signature2 = 0xffffffff;
      public uint Version = 2;      // 2=FT232R extensions

      // Customer defined
      public ushort VendorId;
      public ushort ProductId;
      /// <summary>
      /// The four string fields are raw IntPtr pointers to unmanaged ANSI buffers, so the native
      /// side can read or fill them in place; managed code reaches them only through the string
      /// properties below.
      /// </summary>
      private IntPtr m_Manufacturer;
      private IntPtr m_ManufacturerId;
      private IntPtr m_Description;
      private IntPtr m_SerialNumber;
      public ushort MaxPower;
      public ushort PnP;
      public ushort SelfPowered;
      public ushort RemoteWakeup;

      // FT232B Extensions
      public byte Rev4;
      public byte IsoIn;
      public byte IsoOut;
      public byte PullDownEnable;
      public byte SerNumEnable;
      public byte USBVersionEnable;
      public ushort USBVersion;

      // FT2232C Extensions
      public byte Rev5;
      public byte IsoInA;
      public byte IsoInB;
      public byte IsoOutA;
      public byte IsoOutB;
      public byte PullDownEnable5;
      public byte SerNumEnable5;
      public byte USBVersionEnable5;
      public ushort USBVersion5;
      public byte AIsHighCurrent;
      public byte BIsHighCurrent;
      public byte IFAIsFifo;
      public byte IFAIsFifoTar;
      public byte IFAIsFastSer;
      public byte AIsVCP;
      public byte IFBIsFifo;
      public byte IFBIsFifoTar;
      public byte IFBIsFastSer;
      public byte BIsVCP;

      // FT232R Extensions
      public byte UseExtOsc;
      public byte HighDriveIOs;
      public byte EndpointSize;
      public byte PullDownEnableR;
      public byte SerNumEnableR;
      public byte InvertTXD;
      public byte InvertRXD;
      public byte InvertRTS;
      public byte InvertCTS;
      public byte InvertDTR;
      public byte InvertDSR;
      public byte InvertDCD;
      public byte InvertRI;
      public byte Cbus0;
      public byte Cbus1;
      public byte Cbus2;
      public byte Cbus3;
      public byte Cbus4;
      public byte RIsVCP;

      /// <summary>
      /// Pre-allocates the four string buffers (32, 16, 64 and 64 bytes) so a fresh instance can be
      /// handed straight to FT_EE_Read, which needs writable memory behind each pointer.
      /// </summary>
      public ft_program_data()
      {
        m_Manufacturer = Marshal.AllocHGlobal(32);
        m_ManufacturerId = Marshal.AllocHGlobal(16);
        m_Description = Marshal.AllocHGlobal(64);
        m_SerialNumber = Marshal.AllocHGlobal(64);
      }



      #region string Manufacturer

      public string Manufacturer
      {
        get
        {
          // Reads the buffer as a NUL-terminated ANSI string, so the result ends at the first zero
          // byte the native side wrote.
          return Marshal.PtrToStringAnsi(m_Manufacturer);
        }

        set
        {
          // Frees the current buffer before replacing it with one sized to the new value plus a
          // terminator, e.g. "ABC" becomes a 4-byte block; the old pointer must not be kept
          // anywhere else.
          Marshal.FreeHGlobal(m_Manufacturer);
          m_Manufacturer = Marshal.StringToHGlobalAnsi(value);
        }
      }

      #endregion


      #region string ManufacturerId

      public string ManufacturerId
      {
        get
        {
          return Marshal.PtrToStringAnsi(m_ManufacturerId);
        }

        set
        {
          Marshal.FreeHGlobal(m_ManufacturerId);
          m_ManufacturerId = Marshal.StringToHGlobalAnsi(value);
        }
      }

      #endregion


      #region string Description

      public string Description
      {
        get
        {
          return Marshal.PtrToStringAnsi(m_Description);
        }

        set
        {
          Marshal.FreeHGlobal(m_Description);
          m_Description = Marshal.StringToHGlobalAnsi(value);
        }
      }

      #endregion


      #region string SerialNumber

      public string SerialNumber
      {
        get
        {
          return Marshal.PtrToStringAnsi(m_SerialNumber);
        }

        set
        {
          Marshal.FreeHGlobal(m_SerialNumber);
          m_SerialNumber = Marshal.StringToHGlobalAnsi(value);
        }
      }

      #endregion


      #region void Dispose()

      /// <summary>
      /// The instance owns all four unmanaged buffers and no finalizer is declared, so memory is
      /// returned only when callers call Dispose.
      /// </summary>
      public void Dispose()
      {
        Marshal.FreeHGlobal(m_Manufacturer);
        Marshal.FreeHGlobal(m_ManufacturerId);
        Marshal.FreeHGlobal(m_Description);
        Marshal.FreeHGlobal(m_SerialNumber);
      }

      #endregion




      public override bool Equals(object obj)
      {
        // Any null or non-ft_program_data argument yields false before any field is compared.
        ft_program_data arg = obj as ft_program_data;
        if (arg == null)
          return false;
        // Uses the non-short-circuit & so every field is compared even after a mismatch; the four
        // strings are compared by value through their getters, which read the unmanaged buffers.
        return
          AIsHighCurrent == arg.AIsHighCurrent &
          AIsVCP == arg.AIsVCP &
          BIsHighCurrent == arg.BIsHighCurrent &
          BIsVCP == arg.BIsVCP &
          Cbus0 == arg.Cbus0 &
          Cbus1 == arg.Cbus1 &
          Cbus2 == arg.Cbus2 &
          Cbus3 == arg.Cbus3 &
          Cbus4 == arg.Cbus4 &
          Description == arg.Description &
          EndpointSize == arg.EndpointSize &
          HighDriveIOs == arg.HighDriveIOs &
          IFAIsFastSer == arg.IFAIsFastSer &
          IFAIsFifo == arg.IFAIsFifo &
          IFAIsFifoTar == arg.IFAIsFifoTar &
          IFBIsFastSer == arg.IFBIsFastSer &
          IFBIsFifo == arg.IFBIsFifo &
          IFBIsFifoTar == arg.IFBIsFifoTar &
          InvertCTS == arg.InvertCTS &
          InvertDCD == arg.InvertDCD &
          InvertDSR == arg.InvertDSR &
          InvertDTR == arg.InvertDTR &
          InvertRI == arg.InvertRI &
          InvertRTS == arg.InvertRTS &
          InvertRXD == arg.InvertRXD &
          InvertTXD == arg.InvertTXD &
          IsoIn == arg.IsoIn &
          IsoInA == arg.IsoInA &
          IsoInB == arg.IsoInB &
          IsoOut == arg.IsoOut &
          IsoOutA == arg.IsoOutA &
          IsoOutB == arg.IsoOutB &
          Manufacturer == arg.Manufacturer &
          ManufacturerId == arg.ManufacturerId &
          MaxPower == arg.MaxPower &
          PnP == arg.PnP &
          ProductId == arg.ProductId &
          PullDownEnable == arg.PullDownEnable &
          PullDownEnable5 == arg.PullDownEnable5 &
          PullDownEnableR == arg.PullDownEnableR &
          RemoteWakeup == arg.RemoteWakeup &
          Rev4 == arg.Rev4 &
          Rev5 == arg.Rev5 &
          RIsVCP == arg.RIsVCP &
          SelfPowered == arg.SelfPowered &
          SerialNumber == arg.SerialNumber &
          SerNumEnable == arg.SerNumEnable &
          SerNumEnable5 == arg.SerNumEnable5 &
          SerNumEnableR == arg.SerNumEnableR &
          Signature1 == arg.Signature1 &
          Signature2 == arg.Signature2 &
          USBVersion == arg.USBVersion &
          USBVersion5 == arg.USBVersion5 &
          USBVersionEnable == arg.USBVersionEnable &
          USBVersionEnable5 == arg.USBVersionEnable5 &
          UseExtOsc == arg.UseExtOsc &
          VendorId == arg.VendorId &
          Version == arg.Version;
      }

      public override int GetHashCode()
      {
        return base.GetHashCode();
      }
    }

    #endregion

    #endregion
    #region Invoked Functions

    #region FT_Open

    /// <summary>
    /// Opens by zero-based position in the current device list and writes the native handle to
    /// pHandle; that handle must later go to FT_Close.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_Open(int deviceNumber, out System.IntPtr pHandle);

    #endregion

    #region FT_OpenEx

    /// <summary>
    /// This string overload carries a serial number or description and pairs with
    /// FT_OPEN_BY_SERIAL_NUMBER or FT_OPEN_BY_DESCRIPTION in Flags.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_OpenEx(string pArg1, uint Flags, out System.IntPtr pHandle);

    /// <summary>
    /// This int overload carries a location value and pairs with FT_OPEN_BY_LOCATION.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_OpenEx(int pArg1, uint Flags, out System.IntPtr pHandle);

    #endregion

    #region FT_ListDevices

    /// <summary>
    /// Counting form: used with FT_LIST_NUMBER_ONLY, the device count is written into nCount.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_ListDevices(out uint nCount, System.IntPtr pArg2, uint Flags);

    /// <summary>
    /// Indexed form: with FT_LIST_BY_INDEX plus a serial or description flag, the string for device
    /// nIndex is written into the StringBuilder, whose capacity the caller must size before the
    /// call.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_ListDevices(uint nIndex, [Out] System.Text.StringBuilder pArg2, uint Flags);


    #endregion

    #region FT_Close

    /// <summary>
    /// Releases a handle from FT_Open or FT_OpenEx; it must not be used afterwards.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_Close(IntPtr ftHandle);

    #endregion

    #region FT_Read

    /// <summary>
    /// [Out] makes the marshaller copy native writes back into lpBuffer; nBufferSize must not
    /// exceed the array length, and lpBytesReturned can be smaller than requested when the read
    /// timeout expires.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_Read(System.IntPtr ftHandle, [Out] byte[] lpBuffer,
        uint nBufferSize, out uint lpBytesReturned);

    #endregion

    #region FT_Write

    /// <summary>
    /// lpBytesWritten reports how many bytes were sent, so a caller can compare it with nBufferSize
    /// to detect a short write.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_Write(System.IntPtr ftHandle, byte[] lpBuffer,
        uint nBufferSize, out uint lpBytesWritten);

    #endregion

    #region FT_SetBaudRate

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetBaudRate(IntPtr ftHandle, int BaudRate);

    #endregion

    #region FT_SetDataCharacteristics

    /// <summary>
    /// StopBits and Parity take the FT_STOP_BITS_* and FT_PARITY_* byte values declared above, e.g.
    /// 8, FT_STOP_BITS_1, FT_PARITY_NONE for 8N1.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetDataCharacteristics(IntPtr ftHandle, byte WordLength,
        byte StopBits, byte Parity);

    #endregion

    #region FT_SetFlowControl

    /// <summary>
    /// FlowControl is ushort while the FT_FLOW_* constants are uint, so callers cast them; all four
    /// values, up to 0x0400, fit.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetFlowControl(IntPtr ftHandle, ushort FlowControl,
        byte XonChar, byte XoffChar);

    #endregion

    #region FT_ResetDevice

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
		public static extern FT_STATUS FT_ResetDevice(IntPtr ftHandle);

		#endregion

		#region FT_SetDtr

		[DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetDtr(IntPtr ftHandle);

    #endregion

    #region FT_ClrDtr

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_ClrDtr(IntPtr ftHandle);

    #endregion

    #region FT_SetRts

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetRts(IntPtr ftHandle);

    #endregion

    #region FT_ClrRts

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_ClrRts(IntPtr ftHandle);

    #endregion

    #region FT_GetModemStatus

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_GetModemStatus(IntPtr ftHandle, out uint pModemStatus);

    #endregion

    #region FT_SetChars

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetChars(IntPtr ftHandle, byte EventChar, byte EventCharEnabled,
        byte ErrorChar, byte ErrorCharEnabled);

    #endregion

    #region FT_Purge

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_Purge(IntPtr ftHandle, uint Mask);

    #endregion

    #region FT_SetTimeouts

    /// <summary>
    /// Both timeouts are in milliseconds, with FT_DEFAULT_RX_TIMEOUT and FT_DEFAULT_TX_TIMEOUT
    /// (300) as ready values.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetTimeouts(IntPtr ftHandle, uint ReadTimeout, uint WriteTimeout);

    #endregion

    #region FT_GetQueueStatus

    /// <summary>
    /// Returns the number of received bytes waiting in the driver queue, which lets a caller decide
    /// whether a purge or read is needed.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_GetQueueStatus(IntPtr ftHandle, out uint dwRxBytes);

    #endregion

    #region FT_SetEventNotification

    /// <summary>
    /// Mask takes FT_EVENT_* bits and Param the native event handle that should be signalled.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetEventNotification(IntPtr ftHandle, uint Mask, IntPtr Param);

    #endregion

    #region FT_GetStatus

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_GetStatus(IntPtr ftHandle, out uint dwRxBytes,
                                            out uint dwTxBytes, out uint dwEventDWord);

    #endregion

    #region FT_SetBreakOn

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetBreakOn(IntPtr ftHandle);

    #endregion

    #region FT_SetBreakOff

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetBreakOff(IntPtr ftHandle);

    #endregion

    #region FT_SetWaitMask

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetWaitMask(IntPtr ftHandle, uint Mask);

    #endregion

    #region FT_WaitOnMask

    /// <summary>
    /// Fills Mask with the events that ended the wait, drawn from the bits set earlier with
    /// FT_SetWaitMask.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_WaitOnMask(IntPtr ftHandle, out uint Mask);

    #endregion

    #region FT_GetEventStatus

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_GetEventStatus(IntPtr ftHandle, out uint dwEventDWord);

    #endregion

    #region FT_EE_Program

    /// <summary>
    /// Writes every field of pData to the device EEPROM; the object's string buffers must stay
    /// allocated (not disposed) for the whole call.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_EE_Program(System.IntPtr ftHandle, [In, Out] ft_program_data pData);

    #endregion

    #region FT_EE_Read

    /// <summary>
    /// Fills pData from the EEPROM, including the string buffers behind the IntPtr fields, so the
    /// instance must come from the constructor with its buffers still in place.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_EE_Read(System.IntPtr ftHandle, [In, Out] ft_program_data pData);

    #endregion

    #region FT_EE_UASize

    /// <summary>
    /// Reports the user-area size in bytes, which bounds dwDataLen for FT_EE_UAWrite and
    /// FT_EE_UARead.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_EE_UASize(IntPtr ftHandle, out uint lpdwSize);

    #endregion

    #region FT_EE_UAWrite

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_EE_UAWrite(IntPtr ftHandle, byte[] pucData, uint dwDataLen);

    #endregion

    #region FT_EE_UARead

    /// <summary>
    /// [Out] copies the read bytes back into pucData; lpdwBytesRead tells how many of the dwDataLen
    /// slots were filled.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_EE_UARead(IntPtr ftHandle, [Out] byte[] pucData, uint dwDataLen,
                                                out uint lpdwBytesRead);

    #endregion

    #region FT_SetLatencyTimer

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetLatencyTimer(IntPtr ftHandle, byte ucLatency);

    #endregion

    #region FT_GetLatencyTimer

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_GetLatencyTimer(IntPtr ftHandle, out byte pucLatency);

    #endregion

    #region FT_SetBitMode

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetBitMode(IntPtr ftHandle, byte ucMask, byte ucEnable);

    #endregion

    #region FT_GetBitMode

    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_GetBitMode(IntPtr ftHandle, out byte pucMode);

    #endregion

    #region FT_SetUSBParameters
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetUSBParameters(IntPtr ftHandle, uint ulInTransferSize, uint ulOutTransferSize);

    #endregion

    #region FT_SetDeadmanTimeout
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetDeadmanTimeout(IntPtr ftHandle, uint ulDeadmanTimeout);

    #endregion

    #region FT_GetDeviceInfo
    /// <summary>
    /// lpftDevice is ref so the native side overwrites it with the FT_DEVICE code, e.g. 5 maps to
    /// FT_DEVICE_232R; the StringBuilders need enough capacity for the strings written into them.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_GetDeviceInfo(IntPtr ftHandle, ref FT_DEVICE lpftDevice,
                                ref uint lpdwID, StringBuilder SerialNumber, StringBuilder Description,
                                IntPtr Dummy);

    #endregion

    #region FT_StopInTask
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_StopInTask(IntPtr ftHandle);

    #endregion

    #region FT_RestartInTask
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_RestartInTask(IntPtr ftHandle);

    #endregion

    #region FT_SetResetPipeRetryCount
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_SetResetPipeRetryCount(IntPtr ftHandle, uint dwCount);

    #endregion

    #region FT_ResetPort
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_ResetPort(IntPtr ftHandle);

    #endregion

    #region FT_CyclePort
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_CyclePort(IntPtr ftHandle);

    #endregion

    #region FT_CreateDeviceInfoList
    /// <summary>
    /// Builds the driver's device list and reports its size; FT_GetDeviceInfoDetail indexes into
    /// this list, so it must run first.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_CreateDeviceInfoList(out uint nCount);

    #endregion

    #region FT_GetDeviceInfoDetail
    /// <summary>
    /// a_nIndex runs from 0 to the count from FT_CreateDeviceInfoList minus one; both
    /// StringBuilders are [Out] buffers that the caller pre-sizes, and a_nHandle reports the
    /// device's handle.
    /// </summary>
    [DllImport("ftd2xx.dll", CharSet = CharSet.Ansi)]
    public static extern FT_STATUS FT_GetDeviceInfoDetail(uint a_nIndex, out uint a_nFlags,
      out uint a_nType, out uint a_nID, out uint a_nLocID, [Out] StringBuilder a_strSerialNumber,
      [Out] StringBuilder a_strDesc, out IntPtr a_nHandle);

    #endregion

    #endregion
  }
}
