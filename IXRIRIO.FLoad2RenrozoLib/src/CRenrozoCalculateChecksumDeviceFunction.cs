/*
 * Has the bootloader compute a checksum over an address range and returns it as a UInt32 result.
 * runInternal first sends the start command and reads an acknowledge byte and a portion reply,
 * with up to 20 tries. It then requests the range in portions of at most PORTION_SIZE bytes, each
 * through a write, an acknowledge read and a portion read. Progress and finishedProgressStepsCount
 * advance per portion, and the bytes of the final portion become the result. Communication errors
 * map to DF_TIMEOUT or DF_FUNCTION_FAILED, with the device's text or else the enum name.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2RenrozoLib.DeviceFunctions
{
	public class CRenrozoCalculateChecksumDeviceFunction : CBaseResultDeviceFunction<UInt32>
	{
		// Max size of packets is 4 KB (4096)
		private const int PORTION_SIZE = 4096;

		private UInt32 m_nDeviceEndAddress;
		private UInt32 m_nDeviceStartAddress;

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
					"CRenrozoCalculateChecksumDeviceFunctionSuccessText");
			}
		}

		internal override string executingActionDescription
		{
			get
			{
				return CRenrozoLibLanguageManager.getString(
					"CRenrozoCalculateChecksumDeviceFunctionActionText");
			}
		}

		public override string name
		{
			get
			{
				return "CRenrozoCalculateChecksumDeviceFunction";
			}
		}

		public CRenrozoCalculateChecksumDeviceFunction(
			UInt32 a_nDeviceStartAddress,
			UInt32 a_nDeviceEndAddress)
		{
			m_nDeviceStartAddress = a_nDeviceStartAddress;
			m_nDeviceEndAddress = a_nDeviceEndAddress;

			// Example: start 0x1000 and end 0x3000 give 8192 / 4096 = 2 steps; integer division
			// drops any remainder below 4096.
			totalProgressStepsCount = (int)(m_nDeviceEndAddress - m_nDeviceStartAddress) / PORTION_SIZE;
		}

		protected override void runInternal()
		{
			const int maxRetries = 20;

			currentActionDescription = executingActionDescription;
			statusInfo.progress = 0;

			// According to documentation, the bootloader
			// should be started first, to upload the necessary code
			// to the device (): CRenrozoStartBootloaderDeviceFunction
			// Since we have that as a standalone device function now,
			// it must be used manually before the upload can be initiated.

			CReadWriteParameter param;
			// The counter drops only on failed attempts, so up to 20 tries are made before the
			// error branch at the end.
			int nCounter = maxRetries;
			do
			{
				param = new CReadWriteParameter
				{
					id = "$$BOOTLOADER_05_START_CHECKSUM_CALCULATION"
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
							id = "$$BOOTLOADER_05_CHECKSUM_PORTION"
						};

						readParams(new List<CReadWriteParameter> { param });
						if(param.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
						{
							CHexEncoding.getBytes(param.data);
						}
					}
				}

				if(param.error.errorEnum != RWParameterErrorEnum.NO_ERROR) --nCounter;
			} while(param.error.errorEnum != RWParameterErrorEnum.NO_ERROR && nCounter > 0);

			if(param.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
			{
				byte nStatus = 0;
				CProgressCalculator progressCalculator = new CProgressCalculator(totalProgressStepsCount, true);

				UInt32 index = m_nDeviceStartAddress;
				Int32 nTempSize;
				Int32 nReadCount;
				// It's a checksum in the end; we don't know how many bytes it will contain
				byte[] readParamValue = new byte[] { };
				// Repeat until everything has been read
				while(index < m_nDeviceEndAddress)
				{
					// Example: start 4096 and end 12288. The first portion reads 4096 bytes; then
					// 4096 remain, which is not above PORTION_SIZE, so 4097 are read and index
					// ends at 12289, putting the end address inside the last portion.
					nTempSize = (int) (m_nDeviceEndAddress - index);
					nReadCount = (nTempSize > PORTION_SIZE) ? PORTION_SIZE : (nTempSize + 1);

					// The retry budget is reset for every portion, so each portion gets its own 20
					// attempts.
					nCounter = maxRetries;
					do
					{
						//Check if user wants to abort
						if(isCancelled)
						{
							statusInfo.errorEnum = EDeviceFunctionErrorEnum.DF_EXECUTION_ABORTED;
							return;
						}

						// The request carries the start index and the byte count as hex of their
						// BitConverter bytes, four bytes each.
						param = new CReadWriteParameter
						{
							id = "$$BOOTLOADER_05_REQUEST_CHECKSUM_PORTION",
							data = CHexEncoding.getString(BitConverter.GetBytes(index)) + CHexEncoding.getString(BitConverter.GetBytes(nReadCount)),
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
									id = "$$BOOTLOADER_05_CHECKSUM_PORTION"
								};
								readParams(new List<CReadWriteParameter> { param });

								if(param.error.errorEnum == RWParameterErrorEnum.NO_ERROR)
								{
									// Only the bytes of the last successful portion survive the
									// loop and feed the result.
									readParamValue = CHexEncoding.getBytes(param.data);

									// index advances only on success, so a retried portion asks
									// for the same range again.
									index += (uint) nReadCount;
									nStatus = progressCalculator.calculateProgressOfIncreasedStep();
									++finishedProgressStepsCount;
									statusInfo.progress = nStatus;
								}
							}
						}

						if(param.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
						{
							--nCounter;
						}
						// run this while we receive an error and we have some counts left
					} while(param.error.errorEnum != RWParameterErrorEnum.NO_ERROR && nCounter > 0);

					// After 20 failed attempts on one portion the run stops with the mapped error,
					// and result is not set.
					if(param.error.errorEnum != RWParameterErrorEnum.NO_ERROR)
					{
						// we are here so we have an error
						statusInfo.errorEnum = param.error.errorEnum == RWParameterErrorEnum.TIMEOUT ? EDeviceFunctionErrorEnum.DF_TIMEOUT : EDeviceFunctionErrorEnum.DF_FUNCTION_FAILED;
						statusInfo.errorText = string.IsNullOrEmpty(param.error.errorText) ? param.error.errorEnum.ToString() : param.error.errorText;
						return;
					}
				}
				// If start is not below end, the loop never runs and ToUInt32 throws on the empty
				// array, which run records as DF_INTERNAL_ERROR.
				result = BitConverter.ToUInt32(readParamValue, 0);
			}
			else
			{
				// Reached when all start attempts failed; no portion is requested.
				statusInfo.errorEnum = param.error.errorEnum == RWParameterErrorEnum.TIMEOUT ? EDeviceFunctionErrorEnum.DF_TIMEOUT : EDeviceFunctionErrorEnum.DF_FUNCTION_FAILED;
				statusInfo.errorText = string.IsNullOrEmpty(param.error.errorText) ? param.error.errorEnum.ToString() : param.error.errorText;
				currentActionDescription = executedActionDescription;
				return;
			}
		}
	}
}
