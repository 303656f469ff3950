using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;
using IXRIRIO.FLoad2RenrozoLib.DeviceFunctions;
using Microsoft.Win32;

namespace IXRIRIO.FLoad2RenrozoLib
{
	/// <summary>
	/// Device manager of the Renrozo bootloaders: it polls the connection for a bootloader (device
	/// description) and updates it with the first loaded file, one device function at a time on its
	/// function thread.
	/// </summary>
	public class CRenrozoDeviceManager : IBaseDeviceManager
	{
		private const string CONNECTION_VALUE_NAME = "RenrozoConnection";
		private const string FILES_VALUE_NAME = "RenrozoFirmwareFiles";
		private const int POLLING_INTERVAL_IN_MS = 100;

		private readonly CDeviceFunctionThread m_functionThread = new CDeviceFunctionThread(false);
		private CFirmwareFileStorage m_firmwareFileStorage;
		private CBaseDeviceFunction m_currentDeviceFunction;
		private volatile bool m_bPolling;
		private volatile bool m_bDisposed;
		private uint m_nDeviceStartAddress;
		private uint m_nDeviceEndAddress;
		private string m_strConnection;

		public bool automaticModeEnabled { get; set; }

		public string initialConnection { get; set; }

		public IMessageProvider messageProvider { get; set; }

		public bool ignoreWrongBootloaders { get; set; }

		public IClientDeviceCommunication clientDeviceCommunication { get; private set; }

		public bool isBootloaderConnected { get; private set; }

		public bool wasLastFirmwareUpdateSuccessful { get; private set; }

		public CBaseHexFile[] loadedFirmwareFiles
		{
			get { return m_firmwareFileStorage == null ? null : m_firmwareFileStorage.firmwareFiles; }
		}

		public event EventHandler firmwareUpdateFinishedEvent;
		public event EventHandler communicationChangedEvent;
		public event EventHandler communicationNotChangedEvent;
		public event EventHandler<CCommunicationErrorEventArgs> communicationErrorEvent;
		public event EventHandler deviceChangedEvent;

		public CRenrozoDeviceManager()
		{
			m_functionThread.startThread();
			m_functionThread.allowRunning(true);
		}

		public void setFirmwareFiles(CFirmwareFileStorage a_firmwareFileStorage)
		{
			m_firmwareFileStorage = a_firmwareFileStorage;
			communicationNotChangedEvent?.Invoke(this, EventArgs.Empty);
		}

		public void changeCommunication(string a_strConnection)
		{
			if(clientDeviceCommunication != null && a_strConnection == m_strConnection)
			{
				communicationNotChangedEvent?.Invoke(this, EventArgs.Empty);
				return;
			}
			clientDeviceCommunication = CClientConnection.open(a_strConnection);
			m_strConnection = a_strConnection;
			isBootloaderConnected = false;
			communicationChangedEvent?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Opens the initial connection if none is open and polls for a bootloader.
		/// </summary>
		public void startService()
		{
			if(clientDeviceCommunication == null)
			{
				try
				{
					changeCommunication(initialConnection);
				}
				catch(Exception exc)
				{
					CTracer.traceException("CRenrozoDeviceManager.startService", exc);
					communicationErrorEvent?.Invoke(this, new CCommunicationErrorEventArgs(exc.Message, exc));
					return;
				}
			}
			startPolling();
		}

		/// <summary>
		/// A Renrozo device is restarted by hand; the manager then polls for its bootloader.
		/// </summary>
		public void startDeviceRebooting()
		{
			isBootloaderConnected = false;
			runDeviceFunction(new CRenrozoFakeDeviceRebootingDeviceFunction(), (a_sender, a_eventArgs) => startPolling());
		}

		/// <summary>
		/// Writes the first loaded file into the device range read from the bootloader and starts
		/// the application; firmwareUpdateFinishedEvent tells the end, getDeviceFunctionStatus the
		/// result.
		/// </summary>
		public void startFirmwareUpdate()
		{
			m_bPolling = false;
			wasLastFirmwareUpdateSuccessful = false;
			CBaseHexFile firmwareFile = loadedFirmwareFiles == null ? null : loadedFirmwareFiles.FirstOrDefault();
			if(firmwareFile == null)
			{
				throw new InvalidOperationException("No firmware file is loaded!");
			}
			runDeviceFunction(new CRenrozoUpdateFirmwareDeviceFunction(firmwareFile, string.Empty, m_nDeviceStartAddress, m_nDeviceEndAddress), (a_sender, a_eventArgs) =>
			{
				if(a_eventArgs.statusInfo.errorEnum != EDeviceFunctionErrorEnum.DF_NONE)
				{
					firmwareUpdateFinishedEvent?.Invoke(this, EventArgs.Empty);
					return;
				}
				runDeviceFunction(new CRenrozoStartApplicationDeviceFunction(), (a_startSender, a_startEventArgs) =>
				{
					wasLastFirmwareUpdateSuccessful = a_startEventArgs.statusInfo.errorEnum == EDeviceFunctionErrorEnum.DF_NONE;
					isBootloaderConnected = !wasLastFirmwareUpdateSuccessful;
					firmwareUpdateFinishedEvent?.Invoke(this, EventArgs.Empty);
				});
			});
		}

		public CDeviceFunctionStatusInfo getDeviceFunctionStatus()
		{
			CBaseDeviceFunction currentDeviceFunction = m_currentDeviceFunction;
			return currentDeviceFunction == null ? null : currentDeviceFunction.getStatusCopy();
		}

		/// <summary>
		/// Reads the device description until a bootloader answers; the passwords of the loaded
		/// file's bootloader strings are tried on a password protected one.
		/// </summary>
		private void startPolling()
		{
			m_bPolling = true;
			CRenrozoReadDeviceDescriptionDeviceFunction descriptionFunction = new CRenrozoReadDeviceDescriptionDeviceFunction();
			CBaseHexFile firmwareFile = loadedFirmwareFiles == null ? null : loadedFirmwareFiles.FirstOrDefault();
			if(firmwareFile != null && firmwareFile.metaDataDic != null && firmwareFile.metaDataDic.ContainsKey(CBootloaderStringsMetaDataItem.ITEM_KEY))
			{
				descriptionFunction.setBootloaderPasswords(((CBootloaderStringsMetaDataItem)firmwareFile.metaDataDic[CBootloaderStringsMetaDataItem.ITEM_KEY]).value.ToList());
			}
			runDeviceFunction(descriptionFunction, descriptionFunction_functionFinishedEvent);
		}

		private void descriptionFunction_functionFinishedEvent(object a_sender, CDeviceFunctionFinishedEventArgs a_eventArgs)
		{
			CRenrozoReadDeviceDescriptionDeviceFunction descriptionFunction = (CRenrozoReadDeviceDescriptionDeviceFunction)a_sender;
			Dictionary<string, string> description = descriptionFunction.result;
			if(description != null && description.ContainsKey(CRenrozoReadDeviceDescriptionDeviceFunction.START_ADDRESS_TAG))
			{
				m_bPolling = false;
				m_nDeviceStartAddress = uint.Parse(description[CRenrozoReadDeviceDescriptionDeviceFunction.START_ADDRESS_TAG]);
				m_nDeviceEndAddress = uint.Parse(description[CRenrozoReadDeviceDescriptionDeviceFunction.END_ADDRESS_TAG]);
				isBootloaderConnected = true;
				deviceChangedEvent?.Invoke(this, EventArgs.Empty);
				if(automaticModeEnabled && loadedFirmwareFiles != null && loadedFirmwareFiles.Length > 0)
				{
					startFirmwareUpdate();
				}
			}
			else if(m_bPolling && !m_bDisposed)
			{
				Thread.Sleep(POLLING_INTERVAL_IN_MS);
				runDeviceFunction(descriptionFunction, null);
			}
		}

		/// <summary>
		/// Queues the function on the function thread once the one before has left it; a_finished
		/// (if given) is added to its finished handlers.
		/// </summary>
		private void runDeviceFunction(CBaseDeviceFunction a_deviceFunction, DeviceFunctionFinishedEventHandler a_finished)
		{
			while(m_functionThread.hasWork && !m_bDisposed)
			{
				Thread.Sleep(10);
			}
			if(m_bDisposed)
			{
				return;
			}
			a_deviceFunction.setClientDeviceCommunication(clientDeviceCommunication);
			if(a_finished != null)
			{
				a_deviceFunction.functionFinishedEvent += a_finished;
			}
			m_currentDeviceFunction = a_deviceFunction;
			m_functionThread.startDeviceFunctionAsync(a_deviceFunction);
		}

		public void saveSettingsToRegistry(RegistryKey a_registryKey, bool a_bSaveFileNames)
		{
			if(m_strConnection != null)
			{
				a_registryKey.SetValue(CONNECTION_VALUE_NAME, m_strConnection);
			}
			if(a_bSaveFileNames && m_firmwareFileStorage != null)
			{
				a_registryKey.SetValue(FILES_VALUE_NAME, m_firmwareFileStorage.fileNames, RegistryValueKind.MultiString);
			}
		}

		public string[] loadSettingsFromRegistry(RegistryKey a_registryKey)
		{
			if(a_registryKey == null)
			{
				return null;
			}
			string strConnection = a_registryKey.GetValue(CONNECTION_VALUE_NAME) as string;
			if(!string.IsNullOrEmpty(strConnection))
			{
				initialConnection = strConnection;
			}
			return a_registryKey.GetValue(FILES_VALUE_NAME) as string[];
		}

		public void Dispose()
		{
			m_bDisposed = true;
			m_bPolling = false;
			m_functionThread.stopThread();
			m_functionThread.waitForTerminate();
		}
	}
}
