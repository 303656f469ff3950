/*
 * Starts clearing the firmware area in the bootloader, then reads the acknowledge byte and a
 * result parameter; non-empty result data is reported as DF_FLASH_NOT_BLANK. There is a single
 * attempt with no retries. finishedProgressStepsCount moves to one before the device calls and to
 * two in the finally block, matching totalProgressStepsCount. A timeout sets DF_TIMEOUT with no
 * text, so getStatusCopy supplies the localized timeout text. Other errors set DF_FUNCTION_FAILED,
 * fill in the text and trace it.
 */
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
	public class CRenrozoClearFirmwareAreaDeviceFunction : CBaseDeviceFunction
	{
		public CRenrozoClearFirmwareAreaDeviceFunction()
		{
			totalProgressStepsCount = 2;
		}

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
					"CRenrozoClearFirmwareAreaDeviceFunctionSuccessText");
			}
		}

		internal override string executingActionDescription
		{
			get
			{
				return CRenrozoLibLanguageManager.getString(
					"CRenrozoClearFirmwareAreaDeviceFunctionActionText");
			}
		}

		public override string name
		{
			get
			{
				return "CRenrozoClearFirmwareAreaDeviceFunction";
			}
		}

		protected override void runInternal()
		{
			currentActionDescription = executingActionDescription;
			statusInfo.progress = 50;

			// Cancellation is checked only here, before the try, so a cancelled run skips the
			// second step increment and the description update.
			if(isCancelled)
			{
				statusInfo.errorEnum = EDeviceFunctionErrorEnum.DF_EXECUTION_ABORTED;
				return;
			}
			++finishedProgressStepsCount;

			try
			{
				CReadWriteParameter param = new CReadWriteParameter
				{
					id = "$$BOOTLOADER_01_START_CLEARING"
				};
				writeParams(new List<CReadWriteParameter> { param });

				if(param.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
				{
					param = new CReadWriteParameter
					{
						id = "$$BOOTLOADER_ACKNOWLEDGE_BYTE"
					};
					readParams(new List<CReadWriteParameter> { param });

					if(param.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
					{
						param = new CReadWriteParameter
						{
							id = "$$BOOTLOADER_04_BLANKNESS_CHECK_RESULT"
						};

						readParams(new List<CReadWriteParameter> { param });
						if(param.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
						{
							if(!string.IsNullOrEmpty(param.data))
							{
								//Device is not blank, we can not continue!
								statusInfo.errorEnum = EDeviceFunctionErrorEnum.DF_FLASH_NOT_BLANK;
							}

							return;
						}
					}
				}

				// Any failed step falls through to here, carrying the parameter of the step that
				// failed.
				if(param.error.errorEnum == RWParameterErrorEnum.TIMEOUT)
				{
					// we are here so we have a communication timeout
					statusInfo.errorEnum = EDeviceFunctionErrorEnum.DF_TIMEOUT;
				}
				else
				{
					// Timeouts are handled above, so this expression always yields
					// DF_FUNCTION_FAILED here.
					statusInfo.errorEnum = param.error.errorEnum == RWParameterErrorEnum.TIMEOUT ? EDeviceFunctionErrorEnum.DF_TIMEOUT : EDeviceFunctionErrorEnum.DF_FUNCTION_FAILED;
					statusInfo.errorText = string.IsNullOrEmpty(param.error.errorText) ? param.error.errorEnum.ToString() : param.error.errorText;
					CTracer.traceError(
						"CRenrozoClearFirmwareAreaDeviceFunction.runInternal",
						statusInfo.errorEnum + "; " + statusInfo.errorText);
				}
			}
			finally
			{
				// Runs after success, error or exception once the try is entered, so the count
				// ends at 2 in each of those cases.
				++finishedProgressStepsCount;
				currentActionDescription = executedActionDescription;
			}
		}
	}
}
