/*
 * Drives an FTDI-family USB serial adapter directly through libusb rather than through a system
 * serial port. detectWinUSBPorts lists the matching devices and names each one CONNECTION_HEADER
 * plus a running index. openConnectionInternal parses that index back out of the connection
 * string, opens and claims the device, then configures it with vendor control transfers in a fixed
 * order: reset, chip type, baud divisor, bit mode, line property and latency. sendData pushes bulk
 * packets of up to 256 bytes. receiveData pulls 64-byte packets into one unmanaged buffer, strips
 * each packet's two-byte header and keeps any surplus bytes for the next call. The libusb context,
 * the device handle and that read buffer are instance state, held from open until close.
 */
namespace IXRIRIO.BasicSerialComm
{
  using System;
  using System.Collections.Generic;
  using System.IO.Ports;
  using System.Linq;
  using System.Runtime.InteropServices;
  using System.Threading;
  using System.Collections.Concurrent;

  using IXRIRIO;
  using IXRIRIO.BaseInterfacesAndTypes;
  using IXRIRIO.BasicSerialComm;

  /// <summary>
  /// Serial connection whose line settings come from the ISerialProtocol passed to the constructor.
  /// Every device call goes through m_pHandle, so each member other than the constructor,
  /// setTimeout and detectWinUSBPorts needs a successful openConnectionInternal first.
  /// </summary>
  public class CWinUSBSerialConnection : CSerialConnection
  {
    /// <summary>
    /// Chip family that setChipType picks from the device's bcdDevice; it selects the clock and
    /// encoding path in convertBaudrate.
    /// </summary>
    private enum ftdi_chip_type
    {
      TYPE_AM = 0,
      TYPE_BM = 1,
      TYPE_2232C = 2,
      TYPE_R = 3,
      TYPE_2232H = 4,
      TYPE_4232H = 5,
      TYPE_232H = 6,
      TYPE_230X = 7
    }

    /// <summary>
    /// Indexed by the low three bits of a divisor; both divisor routines place the selected code at
    /// bit 14 of the encoded divisor.
    /// </summary>
    private static readonly byte[] FRAC_CODE = { 0, 3, 2, 4, 1, 5, 6, 7 };
    /// <summary>
    /// Corrections used by ftdi_to_clkbits_AM, both indexed by divisor &amp; 7: ADJUST_DN is
    /// subtracted from the first estimate and ADJUST_UP is added to each candidate.
    /// </summary>
    private static readonly byte[] AM_ADJUST_UP = { 0, 0, 0, 1, 0, 3, 2, 1 };
    private static readonly byte[] AM_ADJUST_DN = { 0, 0, 0, 1, 0, 1, 2, 3 };

    private ParityType m_parity;
    /// <summary>
    /// The libusb context from init and the device handle from open; both stay IntPtr.Zero until
    /// openConnectionInternal runs.
    /// </summary>
    IntPtr m_pLibUSBContext = IntPtr.Zero;
    IntPtr m_pHandle = IntPtr.Zero;
    /// <summary>
    /// Descriptor of the opened device, saved by openUSBDeviceNr and read by setChipType.
    /// </summary>
    CLibUsbPInvokes.libusb_device_descriptor m_deviceDescriptor;

    const int CONTROL_TIMEOUT = 1000; // 1000ms timeout in USB transfer.

    const ushort FTDI_INDEX = 1;

    /// <summary>
    /// sendData splits outgoing data into bulk transfers of at most this many bytes.
    /// </summary>
    const int WRITE_MAX_PACKAGE_SIZE = 256;
    /// <summary>
    /// Size of each bulk read and of the unmanaged read buffer. The same value, 64 (0x40), is also
    /// passed as the request-type argument of every control transfer, which equals
    /// FTDI_DEVICE_OUT_REQTYPE.
    /// </summary>
    const int READ_MAX_PACKAGE_SIZE = 64;
    /// <summary>
    /// Each received packet begins with this many header bytes, which receiveData skips.
    /// </summary>
    const int READ_HEADER_SIZE = 2;

    /// <summary>
    /// 0x02 is the endpoint sendData writes to and 0x81 is the one receiveData reads from; the 0x80
    /// bit marks an IN endpoint.
    /// </summary>
    const byte FTDI_IN_EP = 0x02;
    const byte FTDI_OUT_EP = 0x81;


    /// <summary>
    /// Request-type values occupy bits 5 and 6 of bmRequestType and are combined below with the
    /// direction and recipient bits.
    /// </summary>
    const byte LIBUSB_REQUEST_TYPE_STANDARD = (0x00 << 5);
    const byte LIBUSB_REQUEST_TYPE_CLASS = (0x01 << 5);
    const byte LIBUSB_REQUEST_TYPE_VENDOR = (0x02 << 5);
    const byte LIBUSB_REQUEST_TYPE_RESERVED = (0x03 << 5);

    const byte LIBUSB_RECIPIENT_DEVICE = 0x00;
    const byte LIBUSB_RECIPIENT_INTERFACE = 0x01;
    const byte LIBUSB_RECIPIENT_ENDPOINT = 0x02;
    const byte LIBUSB_RECIPIENT_OTHER = 0x03;

    const byte LIBUSB_ENDPOINT_IN = 0x80;
    const byte LIBUSB_ENDPOINT_OUT = 0x00;

    const byte SIO_RESET = 0;
    const byte SIO_RESET_REQUEST = SIO_RESET;

    const byte SIO_SET_BAUD_RATE = 3;
    const byte SIO_SET_BAUDRATE_REQUEST = SIO_SET_BAUD_RATE;

    const byte SIO_SET_BITMODE_REQUEST = 11;

    const byte SIO_SET_DATA = 4;
    const byte SIO_SET_DATA_REQUEST = SIO_SET_DATA;

    /// <summary>
    /// wValue arguments for SIO_RESET_REQUEST: a full reset, or a purge of only the receive or only
    /// the transmit buffer, as clearCommunication does.
    /// </summary>
    const ushort SIO_RESET_SIO = 0;
    const ushort SIO_RESET_PURGE_RX = 1;
    const ushort SIO_RESET_PURGE_TX = 2;

    const byte SIO_SET_LATENCY_TIMER_REQUEST = 0x09;


    /// <summary>
    /// Evaluates to 0x40 (host-to-device, vendor, device); the IN variant evaluates to 0xC0.
    /// </summary>
    const byte FTDI_DEVICE_OUT_REQTYPE = (LIBUSB_ENDPOINT_OUT | LIBUSB_REQUEST_TYPE_VENDOR | LIBUSB_RECIPIENT_DEVICE);
    const byte FTDI_DEVICE_IN_REQTYPE = (LIBUSB_ENDPOINT_IN | LIBUSB_REQUEST_TYPE_VENDOR | LIBUSB_RECIPIENT_DEVICE);

    const byte BITMODE_RESET = 0x00;
    const byte BITMODE_BITBANG = 0x01;
    const byte BITMODE_MPSSE = 0x02;
    const byte BITMODE_SYNCBB = 0x04;
    const byte BITMODE_MCU = 0x08;
    const byte BITMODE_OPTO = 0x10;
    const byte BITMODE_CBUS = 0x20;
    const byte BITMODE_SYNCFF = 0x40;
    const byte BITMODE_FT1284 = 0x80;


    /// <summary>
    /// Defaults to TYPE_AM until setChipType recognizes the descriptor; a bcdDevice it does not
    /// match leaves the value unchanged.
    /// </summary>
    private ftdi_chip_type m_type;

    /// <summary>
    /// Read buffer state: Size is the byte count of the last bulk read including its header, and
    /// Offset is the next unread byte. Offset equal to Size means nothing is buffered.
    /// </summary>
    int m_nUnmanagedReadMemoryOffset = 0;
    int m_nUnmanagedReadMemorySize = 0;
    IntPtr m_pUnmanagedReadMemory = IntPtr.Zero;

    /// <summary>
    /// Milliseconds allowed for each bulk transfer, and the base of the overall receive deadline;
    /// changed by setTimeout.
    /// </summary>
    int m_nTimeout = 1500;

    /// <summary>
    /// Turns m_SerialProtocol.baud into the wValue and wIndex of the set-baudrate request, so
    /// m_type must already be set. H types above 732 baud (baud * 10 &gt; 7324) use the 120 MHz
    /// clock with divider 10 and set bit 17. Other cases use 48 MHz with divider 16, or the AM
    /// routine for TYPE_AM, TYPE_230X and anything unmatched. Example: an H chip at 9600 baud gives
    /// encoded 0x204E2, value 0x04E2 and index 0x0201.
    /// </summary>
    private void convertBaudrate(out ushort a_nValue, out ushort a_nIndex)
    {
      int nEncodedDivisor;

      if (m_type == ftdi_chip_type.TYPE_2232H ||
        m_type == ftdi_chip_type.TYPE_4232H ||
        m_type == ftdi_chip_type.TYPE_232H)
      {
        if (m_SerialProtocol.baud * 10 > 7324)
        {
          ftdi_to_clkbits(m_SerialProtocol.baud, H_CLK, 10, out nEncodedDivisor);
          nEncodedDivisor |= 0x00020000;
        }
        else
        {
          ftdi_to_clkbits(m_SerialProtocol.baud, C_CLK, 16, out nEncodedDivisor);
        }
      }
      else
        if (m_type == ftdi_chip_type.TYPE_BM ||
          m_type == ftdi_chip_type.TYPE_2232C ||
          m_type == ftdi_chip_type.TYPE_R)
        {
          ftdi_to_clkbits(m_SerialProtocol.baud, C_CLK, 16, out nEncodedDivisor);
        }
        else
        {
          ftdi_to_clkbits_AM(m_SerialProtocol.baud, out nEncodedDivisor);
        }

      // The low 16 bits of the encoded divisor go in wValue.
      a_nValue = (ushort)(nEncodedDivisor & 0xffff);
      if (m_type == ftdi_chip_type.TYPE_2232H ||
        m_type == ftdi_chip_type.TYPE_4232H ||
        m_type == ftdi_chip_type.TYPE_232H)
      {
        // H types move bits 16 to 23 into the high byte of wIndex and put 1 in the low byte:
        // 0x204E2 >> 8 = 0x204, masked to 0x200, then OR 1 gives 0x201.
        a_nIndex = (ushort)(nEncodedDivisor >> 8);
        a_nIndex = (ushort)(a_nIndex & 0xFF00);
        a_nIndex = (ushort)(a_nIndex | 1);
      }
      else
      {
        // Other types send bits 16 and up as wIndex; for the divisor 16696 that is 0.
        a_nIndex = (ushort)(nEncodedDivisor >> 16);
      }
    }

    /// <summary>
    /// Finds a divisor of the 24 MHz base for a_nBaudrate. It tries the first estimate and the next
    /// value, snaps each, and keeps whichever gives the rate closest to the request. Example at
    /// 9600: 24000000 / 9600 = 2500, and 2500 &amp; 7 = 4 needs no adjustment. The trial rate
    /// (24000000 + 1250) / 2500 = 9600 matches exactly, so the encoding is 312 | (1 &lt;&lt; 14) =
    /// 16696. A baudrate of zero throws DivideByZeroException.
    /// </summary>
    private static void ftdi_to_clkbits_AM(int a_nBaudrate, out int a_nEncodedDivisor)
    {
      int nDivisor = 24000000 / a_nBaudrate;
      nDivisor -= AM_ADJUST_DN[nDivisor & 7];

      int nBestDivisor = 0;
      int nBestBaud = 0;
      for (int i = 0; i < 2; i++)
      {
        int nTrySnapDivisor = nDivisor + i;
        // Snaps the candidate: a value of at most 8 becomes 8. Otherwise a first estimate below 16
        // gives 16; else the residue correction is added and the result is capped at 0x1FFF8.
        if (nTrySnapDivisor <= 8)
        {
          nTrySnapDivisor = 8;
        }
        else if (nDivisor < 16)
        {
          nTrySnapDivisor = 16;
        }
        else
        {
          nTrySnapDivisor += AM_ADJUST_UP[nTrySnapDivisor & 7];
          if (nTrySnapDivisor > 0x1FFF8)
          {
            nTrySnapDivisor = 0x1FFF8;
          }
        }

        // The rate this candidate actually yields, rounded to nearest by adding half the divisor.
        int nTryBaud = (24000000 + nTrySnapDivisor / 2) / nTrySnapDivisor;

        int nBaudEstimate;
        if (nTryBaud < a_nBaudrate)
        {
          nBaudEstimate = a_nBaudrate - nTryBaud;
        }
        else
        {
          nBaudEstimate = nTryBaud - a_nBaudrate;
        }

        if (i == 0 || nBaudEstimate < nBestBaud)
        {
          nBestDivisor = nTrySnapDivisor;
          nBestBaud = nBaudEstimate;

          // break if the divisor did yield a perfect match...
          if (nBestBaud == 0)
          {
            break;
          }
        }
      }

      // The low bits hold divisor / 8, and the FRAC_CODE for the remainder goes from bit 14
      // upward.
      a_nEncodedDivisor = (nBestDivisor >> 3)
        | (FRAC_CODE[nBestDivisor & 7] << 14);

      // Two encodings are remapped: 1 becomes 0 and 0x4001 becomes 1.
      if (a_nEncodedDivisor == 1)
      {
        a_nEncodedDivisor = 0;
      }
      else if (a_nEncodedDivisor == 0x4001)
      {
        a_nEncodedDivisor = 1;
      }
    }

    /// <summary>
    /// Encodes a divisor for clock a_nClk divided by a_ClkDiv. Rates at or above clk/div, clk/(1.5
    /// * div) and clk/(2 * div) map to codes 0, 1 and 2. Slower rates compute the divisor in
    /// eighths, rounding by halving a sixteenth-step value. Example at 48 MHz, divider 16, 9600
    /// baud: 48000000 * 16 / 16 / 9600 = 5000, halved to 2500, encoded as 312 | (1 &lt;&lt; 14) =
    /// 16696. a_nClk * 16 stays below int.MaxValue for both clocks (1,920,000,000 at 120 MHz).
    /// </summary>
    private static void ftdi_to_clkbits(int a_nBaudrate, int a_nClk, int a_ClkDiv, out int a_nEncodedDivisor)
    {
      int nBest;

      nBest = 0;

      if (a_nBaudrate >= a_nClk / a_ClkDiv)
      {
        a_nEncodedDivisor = 0;
        nBest = a_nClk / a_ClkDiv;
      }
      else if (a_nBaudrate >= a_nClk / (a_ClkDiv + a_ClkDiv / 2))
      {
        a_nEncodedDivisor = 1;
        nBest = a_nClk / (a_ClkDiv + a_ClkDiv / 2);
      }
      else if (a_nBaudrate >= a_nClk / (2 * a_ClkDiv))
      {
        a_nEncodedDivisor = 2;
        nBest = a_nClk / (2 * a_ClkDiv);
      }
      else
      {
        int nDivisor = a_nClk * 16 / a_ClkDiv / a_nBaudrate;
        int nBest2;
        if ((nDivisor & 1) == 1)
        {
          nBest2 = nDivisor / 2 + 1;
        }
        else
        {
          nBest2 = nDivisor / 2;
        }

        // Divisors above 0x20000 are clamped to 0x1FFFF.
        if (nBest2 > 0x20000)
        {
          nBest2 = 0x1FFFF;
        }

        nBest = a_nClk * 16 / a_ClkDiv / nBest2;

        if ((nBest & 1) == 1)
        {
          nBest = nBest / 2 + 1;
        }
        else
        {
          nBest = nBest / 2;
        }
        a_nEncodedDivisor = (nBest2 >> 3) | (FRAC_CODE[nBest2 & 7] << 14);
      }
    }

    /// <summary>
    /// wValue carries the bit mask in its low byte and the mode in its high byte.
    /// openConnectionInternal sends 0xff with BITMODE_RESET, giving 0x00FF. Any negative libusb
    /// result throws.
    /// </summary>
    private void setBitmode(byte a_nBitmask, byte a_nMode)
    {
      ushort nValue = a_nBitmask;
      nValue |= (ushort)(a_nMode << 8);

      int nRet = CLibUsbPInvokes.lib.control_transfer(m_pHandle, READ_MAX_PACKAGE_SIZE, SIO_SET_BITMODE_REQUEST, nValue, FTDI_INDEX, IntPtr.Zero, 0, CONTROL_TIMEOUT);
      if (nRet < 0)
      {
        throw new Exception(m_SerialProtocol.rm.getString("strUSBProtocolException"));
      }
    }

    /// <summary>
    /// Sends the latency value as wValue; openConnectionInternal uses 2. Any negative result
    /// throws.
    /// </summary>
    private void setLatencyTimer(byte a_nLatency)
    {
      int nRet = CLibUsbPInvokes.lib.control_transfer(m_pHandle, READ_MAX_PACKAGE_SIZE, SIO_SET_LATENCY_TIMER_REQUEST, a_nLatency, FTDI_INDEX, IntPtr.Zero, 0, CONTROL_TIMEOUT);
      if (nRet < 0)
      {
        throw new Exception(m_SerialProtocol.rm.getString("strUSBProtocolException"));
      }

    }

    /// <summary>
    /// The low byte is fixed at 0x08, and the parity code from m_parity goes in the high byte (NONE
    /// is 0 through SPACE is 4). A parity value not listed leaves the high byte 0. The parity used
    /// is the one the constructor captured.
    /// </summary>
    private void setLineProperty()
    {
      ushort nValue = 0x08;
      switch (m_parity)
      {
        case ParityType.NONE: nValue |= (ushort)(0x00 << 8); break;
        case ParityType.ODD: nValue |= (ushort)(0x01 << 8); break;
        case ParityType.EVEN: nValue |= (ushort)(0x02 << 8); break;
        case ParityType.MARK: nValue |= (ushort)(0x03 << 8); break;
        case ParityType.SPACE: nValue |= (ushort)(0x04 << 8); break;
      }


      int nRet = CLibUsbPInvokes.lib.control_transfer(m_pHandle, READ_MAX_PACKAGE_SIZE, SIO_SET_DATA_REQUEST, nValue, FTDI_INDEX, IntPtr.Zero, 0, CONTROL_TIMEOUT);
      if (nRet < 0)
      {
        throw new Exception(m_SerialProtocol.rm.getString("strUSBProtocolException"));
      }
    }

    /// <summary>
    /// Depends on m_type, so setChipType must run before it. Unlike setBitmode and the other
    /// setters, this method and reset treat any nonzero result as failure, not only negative ones.
    /// </summary>
    private void setBaudrate()
    {
      ushort nValue, nIndex;
      convertBaudrate(out nValue, out nIndex);
      int nRet = CLibUsbPInvokes.lib.control_transfer(m_pHandle, READ_MAX_PACKAGE_SIZE, SIO_SET_BAUDRATE_REQUEST, nValue, nIndex, IntPtr.Zero, 0, CONTROL_TIMEOUT);
      if (nRet != 0)
      {
        throw new Exception(m_SerialProtocol.rm.getString("strUSBProtocolException"));
      }
    }

    /// <summary>
    /// Maps bcdDevice to a chip family. 0x200 means BM when the descriptor has no serial-number
    /// string index, and AM otherwise.
    /// </summary>
    private void setChipType()
    {
      if (m_deviceDescriptor.bcdDevice == 0x400 || (m_deviceDescriptor.bcdDevice == 0x200 && m_deviceDescriptor.iSerialNumber == 0))
      {
        m_type = ftdi_chip_type.TYPE_BM;
      }
      else if (m_deviceDescriptor.bcdDevice == 0x200)
      {
        m_type = ftdi_chip_type.TYPE_AM;
      }
      else if (m_deviceDescriptor.bcdDevice == 0x500)
      {
        m_type = ftdi_chip_type.TYPE_2232C;
      }
      else if (m_deviceDescriptor.bcdDevice == 0x600)
      {
        m_type = ftdi_chip_type.TYPE_R;
      }
      else if (m_deviceDescriptor.bcdDevice == 0x700)
      {
        m_type = ftdi_chip_type.TYPE_2232H;
      }
      else if (m_deviceDescriptor.bcdDevice == 0x800)
      {
        m_type = ftdi_chip_type.TYPE_4232H;
      }
      else if (m_deviceDescriptor.bcdDevice == 0x900)
      {
        m_type = ftdi_chip_type.TYPE_232H;
      }
      else if (m_deviceDescriptor.bcdDevice == 0x1000)
      {
        m_type = ftdi_chip_type.TYPE_230X;
      }
    }

    /// <summary>
    /// Full device reset (SIO_RESET_SIO); this is the first configuration step in
    /// openConnectionInternal.
    /// </summary>
    private void reset()
    {
      int nRet = CLibUsbPInvokes.lib.control_transfer(m_pHandle, READ_MAX_PACKAGE_SIZE, SIO_RESET_REQUEST, SIO_RESET_SIO, FTDI_INDEX, IntPtr.Zero, 0, CONTROL_TIMEOUT);
      if (nRet != 0)
      {
        throw new Exception(m_SerialProtocol.rm.getString("strUSBProtocolException"));
      }
    }

    /// <summary>
    /// Clock inputs in Hz for ftdi_to_clkbits: H_CLK for H types above 732 baud, C_CLK for the rest
    /// of the non-AM path.
    /// </summary>
    const int H_CLK = 120000000;
    const int C_CLK = 48000000;

    /// <summary>
    /// Prefix of the port names built by detectWinUSBPorts; openConnectionInternal strips this many
    /// characters before parsing the index.
    /// </summary>
    public const string CONNECTION_HEADER = "WINUSB";

    /// <summary>
    /// Opens the a_nDeviceNr-th matching device, counting from 0, by walking the libusb device list
    /// as an array of nDeviceCount pointers. Devices whose descriptor cannot be read are skipped
    /// without being counted, the same numbering detectWinUSBPorts uses. On success it sets
    /// m_pHandle and m_deviceDescriptor. No match, an empty list or a failed open throws.
    /// </summary>
    private void openUSBDeviceNr(int a_nDeviceNr)
    {
      IntPtr pListDescriptor = IntPtr.Zero;

      Int32 nDeviceCount = CLibUsbPInvokes.lib.get_device_list(m_pLibUSBContext, out pListDescriptor);
      if (nDeviceCount <= 0)
      {
        throw new Exception(m_SerialProtocol.rm.getString("strUnableToOpenUSBPortException"));
      }

      IntPtr pIntPtrDevice = pListDescriptor;
      try
      {
        int nSerialDeviceCounter = 0;
        for (int i = 0; i < nDeviceCount; i++)
        {
          // Each list entry is a device pointer. The cursor advances by IntPtr.Size per entry on
          // every path that continues the loop.
          IntPtr pDevice = Marshal.ReadIntPtr(pIntPtrDevice);

          CLibUsbPInvokes.libusb_device_descriptor deviceDescriptor;
          int nRet = CLibUsbPInvokes.lib.get_device_descriptor(pDevice, out deviceDescriptor);
          if (nRet != 0)
          {
            pIntPtrDevice = new IntPtr(pIntPtrDevice.ToInt64() + IntPtr.Size);
            continue;
          }

          if (deviceDescriptor.idVendor == 0x0403)  //FTDI
          {
            if (deviceDescriptor.idProduct == 0xB4F0 ||
              deviceDescriptor.idProduct == 0xB4F1)
            {
              {
                if (nSerialDeviceCounter == a_nDeviceNr)
                {
                  m_deviceDescriptor = deviceDescriptor;
                  nRet = CLibUsbPInvokes.lib.open(pDevice, out m_pHandle);
                  if (nRet < 0)
                  {
                    throw new Exception(m_SerialProtocol.rm.getString("strUnableToOpenUSBPortException"));
                  }
                  else
                  {
                    return;
                  }
                }
                else
                {
                  nSerialDeviceCounter++;
                }
              }
            }
          }
          pIntPtrDevice = new IntPtr(pIntPtrDevice.ToInt64() + IntPtr.Size);
        }
        throw new Exception(m_SerialProtocol.rm.getString("strUnableToOpenUSBPortException"));
      }
      finally
      {
        // Passing 1 unreferences the listed devices; under libusb an opened handle keeps its own
        // device reference, so this runs on both success and failure.
        CLibUsbPInvokes.lib.free_device_list(pListDescriptor, 1);
      }
    }

    /// <summary>
    /// Copies parity now, so later changes on the protocol object are not seen by setLineProperty.
    /// </summary>
    public CWinUSBSerialConnection(ISerialProtocol a_SerialProtocol)
      : base(a_SerialProtocol, true)
    {
      m_parity = a_SerialProtocol.parity;
    }

    protected override void openConnectionInternal()
    {
      // Example: connection "WINUSB3;..." splits to "WINUSB3", drops the six-character header and
      // parses 3. A shorter or non-numeric first field throws before libusb is touched.
      int nDevice = int.Parse(m_SerialProtocol.connection.Split(new char[] { ';' })[0].Substring(CONNECTION_HEADER.Length));

      // Creates a private libusb context; any later failure inside the try block ends that context
      // before the exception is rethrown.
      if (CLibUsbPInvokes.lib.init(out m_pLibUSBContext) != 0)
      {
        throw new Exception(m_SerialProtocol.rm.getString("strUSBProtocolException"));
      }

      try
      {
        openUSBDeviceNr(nDevice);

        if (CLibUsbPInvokes.lib.claim_interface(m_pHandle, 0) != 0)
        {
          throw new Exception(m_SerialProtocol.rm.getString("strUSBProtocolException"));
        }

        // Order matters: setChipType needs the descriptor from openUSBDeviceNr, and setBaudrate
        // needs m_type.
        reset();
        setChipType();
        setBaudrate();
        setBitmode(0xff, BITMODE_RESET);
        setLineProperty();
        setLatencyTimer(2);

        // The read buffer is allocated last and starts empty, so a failure during configuration
        // leaves it unallocated.
        m_pUnmanagedReadMemory = Marshal.AllocHGlobal(READ_MAX_PACKAGE_SIZE);
        m_nUnmanagedReadMemoryOffset = 0;
        m_nUnmanagedReadMemorySize = 0;
      }
      catch (Exception)
      {
        CLibUsbPInvokes.lib.exit(m_pLibUSBContext);
        throw;
      }

    }

    /// <summary>
    /// Releases interface 0, closes the handle and ends the context. It then frees the read buffer
    /// and drops any bytes still buffered.
    /// </summary>
    protected override void closeConnectionInternal()
    {
      CLibUsbPInvokes.lib.release_interface(m_pHandle, 0);
      CLibUsbPInvokes.lib.close(m_pHandle);
      CLibUsbPInvokes.lib.exit(m_pLibUSBContext);

      Marshal.FreeHGlobal(m_pUnmanagedReadMemory);
      m_pUnmanagedReadMemory = IntPtr.Zero;
      m_nUnmanagedReadMemoryOffset = 0;
      m_nUnmanagedReadMemorySize = 0;
    }

    /// <summary>
    /// Takes effect on the next transfer and on the next receiveData deadline.
    /// </summary>
    public override void setTimeout(int a_nTimeout)
    {
      m_nTimeout = a_nTimeout;
    }


    /// <summary>
    /// Purges the device's receive buffer, then its transmit buffer, and discards locally buffered
    /// packet data so no stale bytes are returned. Returns false at the first failed request, in
    /// which case local data is kept.
    /// </summary>
    public override bool clearCommunication()
    {
      if (CLibUsbPInvokes.lib.control_transfer(m_pHandle, READ_MAX_PACKAGE_SIZE, SIO_RESET_REQUEST, SIO_RESET_PURGE_RX, FTDI_INDEX, IntPtr.Zero, 0, CONTROL_TIMEOUT) < 0)
      {
        return false;
      }

      if (CLibUsbPInvokes.lib.control_transfer(m_pHandle, READ_MAX_PACKAGE_SIZE, SIO_RESET_REQUEST, SIO_RESET_PURGE_TX, FTDI_INDEX, IntPtr.Zero, 0, CONTROL_TIMEOUT) < 0)
      {
        return false;
      }

      m_nUnmanagedReadMemorySize = 0;
      m_nUnmanagedReadMemoryOffset = 0;
      return true;
    }

    /// <summary>
    /// Writes a_nData in chunks of up to 256 bytes through one unmanaged buffer. The offset
    /// advances by the count libusb reports, so after a short transfer the next pass resends the
    /// untransferred rest. Returns false on any libusb error. An empty array sends nothing and
    /// returns true.
    /// </summary>
    public override bool sendData(byte[] a_nData)
    {
      GCHandle pHandle = GCHandle.Alloc(a_nData, GCHandleType.Pinned);
      try
      {
        int nOffset = 0;
        IntPtr pBuffer = Marshal.AllocHGlobal(WRITE_MAX_PACKAGE_SIZE);
        try
        {
          while (nOffset < a_nData.Length)
          {
            int nCount = WRITE_MAX_PACKAGE_SIZE;
            if (nOffset + nCount > a_nData.Length)
            {
              nCount = a_nData.Length - nOffset;
            }

            Marshal.Copy(a_nData, nOffset, pBuffer, nCount);
            int nTransferredBytes;
            if (CLibUsbPInvokes.lib.bulk_transfer(m_pHandle, FTDI_IN_EP, pBuffer, nCount, out nTransferredBytes, m_nTimeout) < 0)
            {
              return false;
            }

            nOffset += nTransferredBytes;
          }
          return nOffset == a_nData.Length;
        }
        finally
        {
          Marshal.FreeHGlobal(pBuffer);
        }
      }
      finally
      {
        pHandle.Free();
      }
    }

    /// <summary>
    /// Adds 10 bit times per byte, at the configured baud, to m_nTimeout. Example: 100 bytes at
    /// 9600 baud is 100 * 1.0417 ms = 104.17 ms, rounded up to 105, so with the default 1500 ms the
    /// deadline is 1605 ms.
    /// </summary>
    private int getReadTimeout(int a_nCount)
    {
      return m_nTimeout + (int)Math.Ceiling(a_nCount * ((10 / ((double)m_SerialProtocol.baud)) * 1000));
    }

    /// <summary>
    /// Fills the first a_nCount bytes of a_nArray, first from bytes left in the read buffer, then
    /// from new bulk reads, until it is full or the getReadTimeout deadline passes. Bytes beyond
    /// the request stay buffered for the next call. Returns false and notifies the protocol on
    /// timeout, a libusb error, or a packet shorter than its header. With a_nCount 0 and an empty
    /// buffer it still waits for a packet that carries data.
    /// </summary>
    public override bool receiveData(byte[] a_nArray, uint a_nCount)
    {
      var pHandle = GCHandle.Alloc(a_nArray, GCHandleType.Pinned);
      try
      {
        DateTime now = DateTime.Now;
        int nTimeout = getReadTimeout((int)a_nCount);
        int nOutputOffset = 0;
        while (true)
        {
          int nReceiveCount = (int)a_nCount - nOutputOffset;

          int nRemainingBytes = m_nUnmanagedReadMemorySize - m_nUnmanagedReadMemoryOffset;
          if (nRemainingBytes > 0)
          {
            if (nRemainingBytes >= nReceiveCount)
            {
              Marshal.Copy(new IntPtr(m_pUnmanagedReadMemory.ToInt64() + m_nUnmanagedReadMemoryOffset), a_nArray, nOutputOffset, nReceiveCount);
              m_nUnmanagedReadMemoryOffset += nReceiveCount;
              return true;
            }
            else
            {
              Marshal.Copy(new IntPtr(m_pUnmanagedReadMemory.ToInt64() + m_nUnmanagedReadMemoryOffset), a_nArray, nOutputOffset, nRemainingBytes);
              nOutputOffset += nRemainingBytes;
            }
          }
          // Reached only when the buffer is used up, so it is emptied before refilling.
          m_nUnmanagedReadMemoryOffset = 0;
          m_nUnmanagedReadMemorySize = 0;

          // The deadline is checked before each read, so a read that has already started can run
          // up to m_nTimeout past it.
          if ((DateTime.Now - now).TotalMilliseconds > nTimeout)
          {
            m_SerialProtocol.onMonitorTimeout();
            m_SerialProtocol.addLogLine("receiveData from device FAILED !", 1);
            return false;
          }

          // Each read may return up to 64 bytes; m_nUnmanagedReadMemorySize receives the actual
          // count.
          int nRet = CLibUsbPInvokes.lib.bulk_transfer(m_pHandle, FTDI_OUT_EP, m_pUnmanagedReadMemory, READ_MAX_PACKAGE_SIZE, out m_nUnmanagedReadMemorySize, m_nTimeout);
          if (nRet < 0)
          {
            m_SerialProtocol.onMonitorTimeout();
            m_SerialProtocol.addLogLine(@"receiveData from device FAILED LibUSB Code: " + nRet.ToString(), 1);
            return false;
          }

          if (m_nUnmanagedReadMemorySize == 0)
          {
            // An empty read waits 10 ms before polling again.
            Thread.Sleep(10);
          }
          else if (m_nUnmanagedReadMemorySize < READ_HEADER_SIZE)
          {
            m_nUnmanagedReadMemorySize = 0;
            m_SerialProtocol.onMonitorTimeout();
            m_SerialProtocol.addLogLine(@"missing READ_HEADER bytes in FTDI telegram." + nRet.ToString(), 1);
            return false;
          }
          else
          {
            // Skips the two header bytes. A packet of exactly two bytes carries no data, and the
            // loop reads again at once.
            m_nUnmanagedReadMemoryOffset = READ_HEADER_SIZE;
          }
        }
      }
      finally
      {
        pHandle.Free();
      }
    }

    /// <summary>
    /// Lists matching devices as CONNECTION_HEADER plus an index, using its own libusb context.
    /// Each candidate is opened and closed to test access. The index advances even when the open
    /// fails, so names stay aligned with openUSBDeviceNr and may have gaps, such as WINUSB0 and
    /// WINUSB2. A failed init returns an empty list.
    /// </summary>
    public static IEnumerable<CConnectionInfo> detectWinUSBPorts()
    {
      IntPtr pLibUSBContext = IntPtr.Zero;
      IntPtr pListDescriptor = IntPtr.Zero;
      List<string> ports = new List<string>();

      if (CLibUsbPInvokes.lib.init(out pLibUSBContext) != 0)
      {
        return ports.Select(s => new CConnectionInfo(s, null)).ToArray();
      }

      try
      {
        Int32 nDeviceCount = CLibUsbPInvokes.lib.get_device_list(pLibUSBContext, out pListDescriptor);
        IntPtr pIntPtrDevice = pListDescriptor;

        int nSerialDeviceCounter = 0;
        // A negative device count skips the loop.
        for (int i = 0; i < nDeviceCount; i++)
        {
          IntPtr pDevice = Marshal.ReadIntPtr(pIntPtrDevice);

          CLibUsbPInvokes.libusb_device_descriptor deviceDescriptor;
          int nRet = CLibUsbPInvokes.lib.get_device_descriptor(pDevice, out deviceDescriptor);
          if (nRet != 0)
          {
            pIntPtrDevice = new IntPtr(pIntPtrDevice.ToInt64() + IntPtr.Size);
            continue;
          }

          if (deviceDescriptor.idVendor == 0x0403)  //FTDI
          {
            if (deviceDescriptor.idProduct == 0xB4F0 ||
              deviceDescriptor.idProduct == 0xB4F1)
            {
              IntPtr pHandle = IntPtr.Zero;
              nRet = CLibUsbPInvokes.lib.open(pDevice, out pHandle);
              if (nRet == 0)
              {
                ports.Add(CONNECTION_HEADER + nSerialDeviceCounter);
                CLibUsbPInvokes.lib.close(pHandle);
              }
              nSerialDeviceCounter++;
            }
          }
          pIntPtrDevice = new IntPtr(pIntPtrDevice.ToInt64() + IntPtr.Size);
        }
      }
      finally
      {
        CLibUsbPInvokes.lib.free_device_list(pListDescriptor, 1);
        CLibUsbPInvokes.lib.exit(pLibUSBContext);
      }

      return ports.Select(s => new CConnectionInfo(s, null)).ToArray();
    }
  }
}
