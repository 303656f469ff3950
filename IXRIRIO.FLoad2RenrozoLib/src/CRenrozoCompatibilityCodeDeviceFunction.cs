/*
 * Writes an initial compatibility code to the bootloader, reads the same parameter back and stores
 * the returned code as the Int16 result. A read-back of "90" ends the run with
 * DF_WRONG_COMPATIBILITY_CODE. An empty read-back ends it without error and without setting
 * result. Communication errors are retried up to three times and then mapped to DF_TIMEOUT or
 * DF_FUNCTION_FAILED.
 */
using System.Collections.Generic;
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;
using System; 

namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
	public class CRenrozoCompatibilityCodeDeviceFunction : CBaseResultDeviceFunction<Int16>
	{
		private UInt16 m_nInitialCompatibilityCode = 0;

		/// <summary>
		/// All three descriptions are empty, so run leaves the status name empty and getStatusCopy
		/// does not replace it.
		/// </summary>
		internal override string currentActionDescription { get; set; } = string.Empty;
		internal override string executedActionDescription { get; } = string.Empty;
		internal override string executingActionDescription { get; } = string.Empty;

		public CRenrozoCompatibilityCodeDeviceFunction(
			UInt16 a_nInitialCompatibilityCode)
		{
			m_nInitialCompatibilityCode = a_nInitialCompatibilityCode;
		}

		public override string name
		{
			get
			{
				return "CRenrozoCompatibilityCodeDeviceFunction";
			}
		}

		protected override void runInternal()
		{
			const int maxRetries = 3;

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

				// The code is sent as hex of its two BitConverter bytes.
				param = new CReadWriteParameter
				{
					id = "$$BOOTLOADER_22_COMPATIBILITY_CODE",
					data = CHexEncoding.getString(BitConverter.GetBytes(m_nInitialCompatibilityCode)),
				};

				writeParams(new List<CReadWriteParameter> { param });

				if(param.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
				{
					param = new CReadWriteParameter
					{
						id = "$$BOOTLOADER_22_COMPATIBILITY_CODE",
					};
					readParams(new List<CReadWriteParameter> { param });

					if(param.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
					{
						if(!string.IsNullOrEmpty(param.data))
						{
							if(param.data != "90") // devices with firmware up to 2.30, may hold something else than 0x90
							{
								result = BitConverter.ToInt16(CHexEncoding.getBytes(param.data), 0);
								return;
							}
							else
							{
								// set error and exit
								statusInfo.errorEnum = EDeviceFunctionErrorEnum.DF_WRONG_COMPATIBILITY_CODE;
								// break skips the retry condition; the check after the loop then
								// returns, so the wrong-code error is not overwritten.
								break;
							}
						}
						else
						{
							return;
						}
					}
				}

				// Only communication errors reach here; the returns and the break above leave the
				// loop first.
				if(param.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
				{
					--nCounter;
				}
			} while(param.error.errorEnum != RWParameterErrorEnum.NO_ERROR && nCounter > 0);

			if(statusInfo.errorEnum == EDeviceFunctionErrorEnum.DF_WRONG_COMPATIBILITY_CODE)
			{
				return;
			}

			statusInfo.errorEnum = param.error.errorEnum == RWParameterErrorEnum.TIMEOUT ? EDeviceFunctionErrorEnum.DF_TIMEOUT : EDeviceFunctionErrorEnum.DF_FUNCTION_FAILED;
			statusInfo.errorText = string.IsNullOrEmpty(param.error.errorText) ? param.error.errorEnum.ToString() : param.error.errorText;
		}
	}
}
