using System;
using System.Runtime.InteropServices;

namespace IXRIRIO.BasicSerialComm
{
  /// <summary>
  /// The calls into libusb-1.0 (libusb-1.0.dll, libusb-1.0.so) that CWinUSBSerialConnection makes.
  /// </summary>
  internal static class CLibUsbPInvokes
  {
    private const string LIBUSB = "libusb-1.0";

    /// <summary>
    /// USB device descriptor as libusb returns it
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct libusb_device_descriptor
    {
      public byte bLength;
      public byte bDescriptorType;
      public ushort bcdUSB;
      public byte bDeviceClass;
      public byte bDeviceSubClass;
      public byte bDeviceProtocol;
      public byte bMaxPacketSize0;
      public ushort idVendor;
      public ushort idProduct;
      public ushort bcdDevice;
      public byte iManufacturer;
      public byte iProduct;
      public byte iSerialNumber;
      public byte bNumConfigurations;
    }

    /// <summary>
    /// libusb functions without their "libusb_" prefix
    /// </summary>
    internal static class lib
    {
      [DllImport(LIBUSB, EntryPoint = "libusb_init", CallingConvention = CallingConvention.Winapi)]
      internal static extern int init(out IntPtr a_pContext);

      [DllImport(LIBUSB, EntryPoint = "libusb_exit", CallingConvention = CallingConvention.Winapi)]
      internal static extern void exit(IntPtr a_pContext);

      /// <returns>number of devices in the list, or a negative error code</returns>
      [DllImport(LIBUSB, EntryPoint = "libusb_get_device_list", CallingConvention = CallingConvention.Winapi)]
      internal static extern int get_device_list(IntPtr a_pContext, out IntPtr a_pList);

      [DllImport(LIBUSB, EntryPoint = "libusb_free_device_list", CallingConvention = CallingConvention.Winapi)]
      internal static extern void free_device_list(IntPtr a_pList, int a_nUnrefDevices);

      [DllImport(LIBUSB, EntryPoint = "libusb_get_device_descriptor", CallingConvention = CallingConvention.Winapi)]
      internal static extern int get_device_descriptor(IntPtr a_pDevice, out libusb_device_descriptor a_descriptor);

      [DllImport(LIBUSB, EntryPoint = "libusb_open", CallingConvention = CallingConvention.Winapi)]
      internal static extern int open(IntPtr a_pDevice, out IntPtr a_pHandle);

      [DllImport(LIBUSB, EntryPoint = "libusb_close", CallingConvention = CallingConvention.Winapi)]
      internal static extern void close(IntPtr a_pHandle);

      [DllImport(LIBUSB, EntryPoint = "libusb_claim_interface", CallingConvention = CallingConvention.Winapi)]
      internal static extern int claim_interface(IntPtr a_pHandle, int a_nInterface);

      [DllImport(LIBUSB, EntryPoint = "libusb_release_interface", CallingConvention = CallingConvention.Winapi)]
      internal static extern int release_interface(IntPtr a_pHandle, int a_nInterface);

      [DllImport(LIBUSB, EntryPoint = "libusb_control_transfer", CallingConvention = CallingConvention.Winapi)]
      internal static extern int control_transfer(IntPtr a_pHandle, byte a_nRequestType, byte a_nRequest, ushort a_nValue, ushort a_nIndex, IntPtr a_pData, ushort a_nLength, uint a_nTimeout);

      [DllImport(LIBUSB, EntryPoint = "libusb_bulk_transfer", CallingConvention = CallingConvention.Winapi)]
      internal static extern int bulk_transfer(IntPtr a_pHandle, byte a_nEndpoint, IntPtr a_pData, int a_nLength, out int a_nTransferred, int a_nTimeout);
    }
  }
}
