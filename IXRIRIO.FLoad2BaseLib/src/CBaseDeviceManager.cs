using System;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using Microsoft.Win32;

namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// What the protocols' device managers share: the loaded files, the connection and its
  /// communication, the events and the settings kept in the registry (value names prefixed by the
  /// protocol).
  /// </summary>
  public abstract class CBaseDeviceManager : IBaseDeviceManager
  {
    private const string CONNECTION_VALUE_NAME = "Connection";
    private const string FILES_VALUE_NAME = "FirmwareFiles";

    private CFirmwareFileStorage m_firmwareFileStorage;
    private string m_strConnection;

    public string initialConnection { get; set; }

    public bool ignoreWrongBootloaders { get; set; }

    public IClientDeviceCommunication clientDeviceCommunication { get; private set; }

    public bool isBootloaderConnected { get; protected set; }

    public bool wasLastFirmwareUpdateSuccessful { get; protected set; }

    public CBaseHexFile[] loadedFirmwareFiles
    {
      get { return m_firmwareFileStorage == null ? null : m_firmwareFileStorage.firmwareFiles; }
    }

    protected CFirmwareFileStorage firmwareFileStorage
    {
      get { return m_firmwareFileStorage; }
    }

    /// <summary>
    /// Prefix of the registry value names, e.g. "Ssp".
    /// </summary>
    protected abstract string settingsPrefix { get; }

    public event EventHandler firmwareUpdateFinishedEvent;
    public event EventHandler communicationChangedEvent;
    public event EventHandler communicationNotChangedEvent;
    public event EventHandler<CCommunicationErrorEventArgs> communicationErrorEvent;
    public event EventHandler deviceChangedEvent;

    public void setFirmwareFiles (CFirmwareFileStorage a_firmwareFileStorage)
    {
      m_firmwareFileStorage = a_firmwareFileStorage;
      communicationNotChangedEvent?.Invoke (this, EventArgs.Empty);
    }

    public void changeCommunication (string a_strConnection)
    {
      if (clientDeviceCommunication != null && a_strConnection == m_strConnection)
      {
        communicationNotChangedEvent?.Invoke (this, EventArgs.Empty);
        return;
      }

      clientDeviceCommunication = CClientConnection.open (a_strConnection);
      m_strConnection = a_strConnection;
      isBootloaderConnected = false;
      onCommunicationChanged ();
      communicationChangedEvent?.Invoke (this, EventArgs.Empty);
    }

    /// <summary>
    /// Opens the initial connection if none is open and looks for a bootloader.
    /// </summary>
    public void startService ()
    {
      if (clientDeviceCommunication == null)
      {
        try
        {
          changeCommunication (initialConnection);
        }
        catch (Exception exc)
        {
          CTracer.traceException ("CBaseDeviceManager.startService", exc);
          communicationErrorEvent?.Invoke (this, new CCommunicationErrorEventArgs (exc.Message, exc));
          return;
        }
      }

      startBootloaderSearch ();
    }

    public abstract void startDeviceRebooting ();

    public abstract void startFirmwareUpdate ();

    public abstract CDeviceFunctionStatusInfo getDeviceFunctionStatus ();

    public abstract void Dispose ();

    protected abstract void startBootloaderSearch ();

    protected virtual void onCommunicationChanged ()
    {
    }

    protected void onFirmwareUpdateFinished ()
    {
      firmwareUpdateFinishedEvent?.Invoke (this, EventArgs.Empty);
    }

    protected void onDeviceChanged ()
    {
      deviceChangedEvent?.Invoke (this, EventArgs.Empty);
    }

    public void saveSettingsToRegistry (RegistryKey a_registryKey, bool a_bSaveFileNames)
    {
      if (m_strConnection != null)
      {
        a_registryKey.SetValue (settingsPrefix + CONNECTION_VALUE_NAME, m_strConnection);
      }

      if (a_bSaveFileNames && m_firmwareFileStorage != null)
      {
        a_registryKey.SetValue (settingsPrefix + FILES_VALUE_NAME, m_firmwareFileStorage.fileNames, RegistryValueKind.MultiString);
      }
    }

    public string[] loadSettingsFromRegistry (RegistryKey a_registryKey)
    {
      if (a_registryKey == null)
      {
        return null;
      }

      string strConnection = a_registryKey.GetValue (settingsPrefix + CONNECTION_VALUE_NAME) as string;

      if (!string.IsNullOrEmpty (strConnection))
      {
        initialConnection = strConnection;
      }

      return a_registryKey.GetValue (settingsPrefix + FILES_VALUE_NAME) as string[];
    }
  }
}
