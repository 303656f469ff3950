// Stand-in for Windows.Devices.Radios (WinRT): this machine has no radios.
using System.Collections.Generic;
using Windows.Foundation;

namespace Windows.Devices.Radios
{
	public enum RadioKind
	{
		Other,
		Bluetooth
	}

	public enum RadioState
	{
		Unknown,
		On,
		Off
	}

	public enum RadioAccessStatus
	{
		Unspecified,
		Allowed,
		DeniedBySystem
	}

	public class Radio
	{
		private Radio()
		{
		}

		public RadioKind Kind { get; private set; }

		public RadioState State { get; private set; }

		public static IAsyncOperation<IReadOnlyList<Radio>> GetRadiosAsync()
		{
			return new CCompletedOperation<IReadOnlyList<Radio>>(new Radio[0]);
		}

		public static IAsyncOperation<RadioAccessStatus> RequestAccessAsync()
		{
			return new CCompletedOperation<RadioAccessStatus>(RadioAccessStatus.DeniedBySystem);
		}

		public IAsyncOperation<RadioAccessStatus> SetStateAsync(RadioState value)
		{
			return new CCompletedOperation<RadioAccessStatus>(RadioAccessStatus.DeniedBySystem);
		}
	}
}
