/*
 * Asks the bootloader for a blankness check and reports DF_FLASH_NOT_BLANK when the result
 * parameter holds any data. Each attempt writes the start command, then reads the acknowledge byte
 * and the result. Any successful result read ends the run, and only communication errors lead to
 * another attempt, up to three in total. When all attempts fail, the last parameter error maps to
 * DF_TIMEOUT or DF_FUNCTION_FAILED.
 */
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
	public class CRenrozoCheckBlanknessDeviceFunction : CBaseDeviceFunction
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
					"CRenrozoCheckBlanknessDeviceFunctionSuccessText");
			}
		}

		internal override string executingActionDescription
		{
			get
			{
				return CRenrozoLibLanguageManager.getString(
					"CRenrozoCheckBlanknessDeviceFunctionActionText");
			}
		}

		public override string name
		{
			get
			{
				return "CRenrozoCheckBlanknessDeviceFunction";
			}
		}

		protected override void runInternal()
		{
			const int maxRetries = 3;
			currentActionDescription = executingActionDescription;
			// Fixed at 50 while the single device step runs; run sets 100 afterwards.
			statusInfo.progress = 50;

			CReadWriteParameter param;
			int nCounter = maxRetries;
			do
			{
				//Check if user wants to abort
				if(isCancelled)
				{
					statusInfo.errorEnum = EDeviceFunctionErrorEnum.DF_EXECUTION_ABORTED;
					return;
				}

				param = new CReadWriteParameter
				{
					id = "$$BOOTLOADER_04_START_BLANKNESS_CHECK"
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
							// Null or empty data counts as blank, so the run ends with DF_NONE.
							if(!string.IsNullOrEmpty(param.data))
							{
								//Device is not blank, we can not continue!
								statusInfo.errorEnum = EDeviceFunctionErrorEnum.DF_FLASH_NOT_BLANK;
							}

							//No error, blanking check performed
							return;
						}
					}
				}

				// Only communication errors reach here, and cancellation is rechecked at the top
				// of the next attempt.
				if(param.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
				{
					--nCounter;
				}
			} while(param.error.errorEnum != RWParameterErrorEnum.NO_ERROR && nCounter > 0);

			statusInfo.errorEnum = param.error.errorEnum == RWParameterErrorEnum.TIMEOUT ? EDeviceFunctionErrorEnum.DF_TIMEOUT : EDeviceFunctionErrorEnum.DF_FUNCTION_FAILED;
			statusInfo.errorText = string.IsNullOrEmpty(param.error.errorText) ? param.error.errorEnum.ToString() : param.error.errorText;
			// Only the failure path reaches this; successful returns leave
			// currentActionDescription at the executing text.
			currentActionDescription = executedActionDescription;
		}
	}
}
