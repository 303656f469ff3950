/*
 * Reports a device reboot as finished without any device communication: runInternal only sets
 * progress to 100 and no error, and run then shows the executed text.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
	public class CRenrozoFakeDeviceRebootingDeviceFunction : CBaseDeviceFunction
	{
		internal override string currentActionDescription
		{
			get;
			set;
		}

		internal override string executedActionDescription
		{
			get
			{
				return CRenrozoLibLanguageManager.getString(
				   "CRenrozoFakeDeviceRebootingDeviceFunctionSuccessText");
			}
		}

		/// <summary>
		/// Empty, so while the function runs the status name stays empty until run sets the
		/// executed text.
		/// </summary>
		internal override string executingActionDescription { get; } = string.Empty;

		public override string name
		{
			get
			{
				return "CRenrozoFakeDeviceRebootingDeviceFunction";
			}
		}

		protected override void runInternal()
		{
			statusInfo.progress = 100;
			statusInfo.errorEnum = EDeviceFunctionErrorEnum.DF_NONE;

			currentActionDescription = executedActionDescription;
		}
	}
}
