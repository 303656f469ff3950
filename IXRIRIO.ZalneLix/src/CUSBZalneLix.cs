using System;
using System.Text;
using System.Windows;

namespace IXRIRIO.ZalneLix
{
  /// <summary>
  /// The CUSBZalneLix class performs USB communication with the device
  /// </summary>
  internal class CUSBZalneLix
  {
		#region Variables
		protected CZalneLix m_ZalneLix;

    private IntPtr      m_hDevice = IntPtr.Zero;
    #endregion

    #region conctructor
    internal CUSBZalneLix(CZalneLix a_ZalneLix)
    {
      m_ZalneLix = a_ZalneLix;
    }
    #endregion

    #region methods
    #region openConnectionInternal
    /// <summary>
    /// Opens the device whose description matches the IXRIRIO name, using the zero-based index
    /// after the first three characters of the connection string. For example, "USB1" selects the
    /// second matching device.
    /// </summary>
    internal void openConnectionInternal()
    {
      // extract the usb port index
      int nPortUsbIndex = int.Parse(m_ZalneLix.connection.Substring(3));
      // no matching device found, open first usb port
      int nPortNumber = 0;
      // get number of "FTDI device usb ports connected, but not open
      uint nNumDevs = 0;
      if (CFT232RPInvoke.FT_CreateDeviceInfoList(out nNumDevs) != CFT232RPInvoke.FT_STATUS.FT_OK)
      {
        throw new Exception(m_ZalneLix.rm.getString("strUnableToOpenUSBPortException"));
      }
      for (int n = 0; n < nNumDevs; n++)
      {
        uint nFlags, nType, nID, nLocID;
        StringBuilder serial = new StringBuilder(128);
        StringBuilder usbdesc = new StringBuilder(128);
        IntPtr p;
        if (CFT232RPInvoke.FT_GetDeviceInfoDetail((UInt32)n, out nFlags, out nType, out nID, out nLocID, serial, usbdesc, out p) == CFT232RPInvoke.FT_STATUS.FT_OK &&
          usbdesc.ToString().ToUpper() == "IXRIRIO GSM USB DEVICE") 
        {
          // The index counts only devices whose description matches. If the index runs past the
          // last match, nPortNumber stays 0 and the first driver device is opened.
          if (nPortUsbIndex == 0)
          {
            nPortNumber = n;
            break;
          }
          nPortUsbIndex--;
        }
      }

      // open the port
      if (CFT232RPInvoke.FT_Open(nPortNumber, out m_hDevice) != CFT232RPInvoke.FT_STATUS.FT_OK)
      {
        throw new Exception(m_ZalneLix.rm.getString("strUnableToOpenUSBPortException"));
      }
      try
      {
        // set the baud rate
        if (CFT232RPInvoke.FT_SetBaudRate(m_hDevice, m_ZalneLix.baud) != CFT232RPInvoke.FT_STATUS.FT_OK)
        {
          throw new Exception(m_ZalneLix.rm.getString("strUSBProtocolException"));
        }
        // set DTR
        if (CFT232RPInvoke.FT_SetDtr(m_hDevice) != CFT232RPInvoke.FT_STATUS.FT_OK)
        {
          throw new Exception(m_ZalneLix.rm.getString("strUSBProtocolException"));
        }
        // set 8 data bits, 1 stop bit
        if (CFT232RPInvoke.FT_SetDataCharacteristics(m_hDevice, 8, CFT232RPInvoke.FT_STOP_BITS_1, CFT232RPInvoke.FT_PARITY_NONE) != CFT232RPInvoke.FT_STATUS.FT_OK)
        {
          throw new Exception(m_ZalneLix.rm.getString("strUSBProtocolException"));
        }
        // purge tx rx
        if (CFT232RPInvoke.FT_Purge(m_hDevice, CFT232RPInvoke.FT_PURGE_RX | CFT232RPInvoke.FT_PURGE_TX) != CFT232RPInvoke.FT_STATUS.FT_OK)
        {
          throw new Exception(m_ZalneLix.rm.getString("strUSBProtocolException"));
        }
      }
      catch (Exception)
      {
        // cleanup port
        CFT232RPInvoke.FT_Close(m_hDevice);
        m_hDevice = IntPtr.Zero;
        // pass the exception to the caller
        throw;
      }
    }
    #endregion

    #region closeConnectionInternal
    internal void closeConnectionInternal()
    {
      if (m_hDevice != IntPtr.Zero)
      {
        CFT232RPInvoke.FT_Close(m_hDevice);
        m_hDevice = IntPtr.Zero;
      }
    }
    #endregion

    #region setTimeout
    /// <summary>
    /// The same value is used for both the read and the write timeout. A negative value wraps to a
    /// very large uint when cast.
    /// </summary>
    internal void setTimeout(int a_nTimeout)
    {
      if (CFT232RPInvoke.FT_SetTimeouts(m_hDevice, (uint)a_nTimeout, (uint)a_nTimeout) != CFT232RPInvoke.FT_STATUS.FT_OK)
      {
        throw new Exception(m_ZalneLix.rm.getString("strUSBProtocolException"));
      }
    }
    #endregion

    #region clearCommunication
    internal bool clearCommunication()
    {
      UInt32 nBytes = 0;
      if (CFT232RPInvoke.FT_GetQueueStatus(m_hDevice, out nBytes) != CFT232RPInvoke.FT_STATUS.FT_OK)
      {
        return false;
      }
      // Purges both directions, but only when receive bytes are queued. A failed query or a failed
      // purge returns false instead of throwing.
      if (nBytes > 0 && CFT232RPInvoke.FT_Purge(m_hDevice, CFT232RPInvoke.FT_PURGE_RX | CFT232RPInvoke.FT_PURGE_TX) != CFT232RPInvoke.FT_STATUS.FT_OK)
        return false;
      return true;
    }
    #endregion

    #region sendData
    internal bool sendData(byte[] a_nData)
    {
      UInt32 a_nWritten = 0;
      // A short write counts as a failure just as a bad status does, so a partial block is logged
      // and reported as false.
      if (CFT232RPInvoke.FT_Write(m_hDevice, a_nData, (UInt32)a_nData.Length, out a_nWritten) != CFT232RPInvoke.FT_STATUS.FT_OK || (long)a_nWritten != a_nData.Length)
      {
        // Stop sending!
        m_ZalneLix.addLogLine("sendData to device FAILED !", 1);
        return false;
      }
      return true;
    }
    #endregion

    #region receiveData
    internal bool receiveData(byte[] a_nArray, UInt32 a_nCount)
    {
      UInt32 a_nRead = 0;
      // Success requires exactly a_nCount bytes. A timeout that returns fewer bytes is logged and
      // returned as false, and the array may still hold the partial data. a_nArray must be at
      // least a_nCount long.
      if (CFT232RPInvoke.FT_Read(m_hDevice, a_nArray, a_nCount, out a_nRead) != CFT232RPInvoke.FT_STATUS.FT_OK ||
        a_nRead != a_nCount)
      {
        // read failed or no data
        m_ZalneLix.addLogLine("receiveData from device FAILED !", 1);
        return false;
      }
      return true;
    }
    #endregion
    #endregion
  }
}
