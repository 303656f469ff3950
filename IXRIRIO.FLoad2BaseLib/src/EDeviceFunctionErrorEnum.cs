namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Result of a device function or bootloader command. NO_ERROR and DF_NONE are one value: the
  /// Renrozo functions set DF_NONE, the add-on checks NO_ERROR.
  /// </summary>
  public enum EDeviceFunctionErrorEnum
  {
    NO_ERROR = 0,
    DF_NONE = NO_ERROR,
    DF_TIMEOUT,
    DF_INTERNAL_ERROR,
    DF_EXECUTION_ABORTED,
    DF_FLASH_NOT_BLANK,
    DF_FUNCTION_FAILED,
    DF_WRONG_COMPATIBILITY_CODE,
    commandInterruptionErrorEnum,
    communicationErrorEnum,
    passwordErrorEnum,
    checksumErrorEnum,
    CanceledByUser,
    WrongAddress,
    DeviceCommunicationError,
    DeviceFunctionFailed,
    ExecutionError,
    Timeout,
    CommunicationError,
    BOOTLOADER_NOT_CONNECTED_ERROR,
    CONNECTED_BOOTLOADER_NOT_MATCHING,
    DOWNLOADDATA_DEVICERANGE_VIOLATION_ERROR,
    SSP_BOOTLOADER_CHECKSUM_ERROR,
    SSP_BOOTLOADER_CHECKSUM_INVALID_STATUS_ERROR,
    SSP_BOOTLOADER_NO_FIRMWARE_READOUT_ERROR
  }
}
