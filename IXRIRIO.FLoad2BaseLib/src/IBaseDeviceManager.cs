using System;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using Microsoft.Win32;

namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// A bootloader protocol's manager: it finds the bootloader on a connection and updates its
  /// firmware with the loaded files.
  /// </summary>
  public interface IBaseDeviceManager : IDisposable
  {
    CBaseHexFile[] loadedFirmwareFiles { get; }

    bool wasLastFirmwareUpdateSuccessful { get; }

    bool isBootloaderConnected { get; }

    /// <summary>
    /// True: a connected bootloader that does not fit the loaded files is not reported as error.
    /// </summary>
    bool ignoreWrongBootloaders { get; set; }

    event EventHandler firmwareUpdateFinishedEvent;

    /// <summary>
    /// Raised after the files were set or the connection was changed, when the communication
    /// was (re)opened; communicationNotChangedEvent when it was not.
    /// </summary>
    event EventHandler communicationChangedEvent;

    event EventHandler communicationNotChangedEvent;

    event EventHandler<CCommunicationErrorEventArgs> communicationErrorEvent;

    /// <summary>
    /// Raised when a bootloader was connected or disconnected.
    /// </summary>
    event EventHandler deviceChangedEvent;

    void setFirmwareFiles (CFirmwareFileStorage a_firmwareFileStorage);

    void changeCommunication (string a_strConnection);

    /// <summary>
    /// Starts looking for a bootloader on the current connection.
    /// </summary>
    void startService ();

    /// <summary>
    /// Asks the device's application to reboot into the bootloader and looks for it.
    /// </summary>
    void startDeviceRebooting ();

    void startFirmwareUpdate ();

    /// <summary>
    /// Status of the running or last function, null if none ran.
    /// </summary>
    CDeviceFunctionStatusInfo getDeviceFunctionStatus ();

    void saveSettingsToRegistry (RegistryKey a_registryKey, bool a_bSaveFileNames);

    /// <summary>
    /// Returns the file names stored by saveSettingsToRegistry.
    /// </summary>
    string[] loadSettingsFromRegistry (RegistryKey a_registryKey);
  }
}
