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

namespace IXRIRIO.FLoad2RenrozoLib
{
	/// <summary>
	/// Device manager of the Renrozo bootloaders: it polls the connection for a bootloader (device
	/// description) and updates it with the first loaded file, one device function at a time on its
	/// function thread.
	/// </summary>
	public class CRenrozoDeviceManager : CBaseDeviceManager
	{
		private const int POLLING_INTERVAL_IN_MS = 100;

		private readonly CDeviceFunctionThread m_functionThread = new CDeviceFunctionThread(false);
		private CBaseDeviceFunction m_currentDeviceFunction;
		private volatile bool m_bPolling;
		private volatile bool m_bDisposed;
		private uint m_nDeviceStartAddress;
		private uint m_nDeviceEndAddress;

		public bool automaticModeEnabled { get; set; }

		public IMessageProvider messageProvider { get; set; }

		protected override string settingsPrefix
		{
			get { return "Renrozo"; }
		}

		public CRenrozoDeviceManager()
		{
			m_functionThread.startThread();
			m_functionThread.allowRunning(true);
		}

		/// <summary>
		/// A Renrozo device is restarted by hand; the manager then polls for its bootloader.
		/// </summary>
		public override void startDeviceRebooting()
		{
			isBootloaderConnected = false;
			runDeviceFunction(new CRenrozoFakeDeviceRebootingDeviceFunction(), (a_sender, a_eventArgs) => startPolling());
		}

		/// <summary>
		/// Writes the first loaded file into the device range read from the bootloader and starts
		/// the application; firmwareUpdateFinishedEvent tells the end, getDeviceFunctionStatus the
		/// result.
		/// </summary>
		public override void startFirmwareUpdate()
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
					onFirmwareUpdateFinished();
					return;
				}
				runDeviceFunction(new CRenrozoStartApplicationDeviceFunction(), (a_startSender, a_startEventArgs) =>
				{
					wasLastFirmwareUpdateSuccessful = a_startEventArgs.statusInfo.errorEnum == EDeviceFunctionErrorEnum.DF_NONE;
					isBootloaderConnected = !wasLastFirmwareUpdateSuccessful;
					onFirmwareUpdateFinished();
				});
			});
		}

		public override CDeviceFunctionStatusInfo getDeviceFunctionStatus()
		{
			CBaseDeviceFunction currentDeviceFunction = m_currentDeviceFunction;
			return currentDeviceFunction == null ? null : currentDeviceFunction.getStatusCopy();
		}

		/// <summary>
		/// Reads the device description until a bootloader answers; the passwords of the loaded
		/// file's bootloader strings are tried on a password protected one.
		/// </summary>
		protected override void startBootloaderSearch()
		{
			startPolling();
		}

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
				onDeviceChanged();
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

		public override void Dispose()
		{
			m_bDisposed = true;
			m_bPolling = false;
			m_functionThread.stopThread();
			m_functionThread.waitForTerminate();
		}
	}
}
