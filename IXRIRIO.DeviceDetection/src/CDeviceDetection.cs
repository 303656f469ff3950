// Plain stand-in for the device detection of the module chooser: finding a device needs the device itself, so this detection runs, finds no device and reports that it is done.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIO.DeviceDetection
{
	/// <summary>
	/// A device that the detection found: the short module key and the database version it runs.
	/// </summary>
	public class CDetectedDeviceInfo
	{
		public string moduleKey { get; set; }
		public int version { get; set; }
		public string displayName { get; set; }

		public override string ToString()
		{
			return displayName;
		}
	}

	public class CDetectedDeviceInfoEventArgs : EventArgs
	{
		public CDetectedDeviceInfoEventArgs(CDetectedDeviceInfo a_detectedDevice)
		{
			detectedDevice = a_detectedDevice;
		}

		public CDetectedDeviceInfo detectedDevice { get; private set; }
	}

	public class CDetectionCompletedEventArgs : EventArgs
	{
		public CDetectionCompletedEventArgs(Exception a_exception)
		{
			exception = a_exception;
		}

		/// <summary>
		/// Null when the detection ended without a fault.
		/// </summary>
		public Exception exception { get; private set; }
	}

	/// <summary>
	/// Runs the detection on a pool thread; both events are raised on that thread. Dispose stops
	/// it, after which no event is raised any more.
	/// </summary>
	public class CDeviceDetection : IDisposable
	{
		private readonly string m_strLanguage;
		private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();

		public event EventHandler<CDetectedDeviceInfoEventArgs> deviceDetectedEvent;
		public event EventHandler<CDetectionCompletedEventArgs> detectionCompletedEvent;

		public CDeviceDetection(string a_strLanguage)
		{
			m_strLanguage = a_strLanguage;
		}

		/// <summary>
		/// Shown as the version of a device whose version is not known.
		/// </summary>
		public string unknownVersionText { get; set; }

		public void startDetection()
		{
			CancellationToken token = m_cancel.Token;
			Task.Run(() =>
			{
				Exception error = null;
				try
				{
					foreach (CDetectedDeviceInfo device in detectDevices(token))
					{
						if (token.IsCancellationRequested) return;
						deviceDetectedEvent?.Invoke(this, new CDetectedDeviceInfoEventArgs(device));
					}
				}
				catch (Exception ex)
				{
					error = ex;
				}
				if (!token.IsCancellationRequested)
				{
					detectionCompletedEvent?.Invoke(this, new CDetectionCompletedEventArgs(error));
				}
			});
		}

		/// <summary>
		/// No device can be asked here, so none is found.
		/// </summary>
		private CDetectedDeviceInfo[] detectDevices(CancellationToken a_token)
		{
			return new CDetectedDeviceInfo[0];
		}

		public void Dispose()
		{
			m_cancel.Cancel();
		}
	}
}
