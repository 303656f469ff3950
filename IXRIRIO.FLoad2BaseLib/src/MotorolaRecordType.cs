namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// S-record types; the value is the digit after the "S".
  /// </summary>
  public enum MotorolaRecordType
  {
    S0_INFO = 0,
    S1_DATA_2BYTE_ADDR = 1,
    S2_DATA_3BYTE_ADDR = 2,
    S3_DATA_4BYTE_ADDR = 3,
    S5_COUNT = 5,
    S7_END_4BYTE_ADDR = 7,
    S8_END_3BYTE_ADDR = 8,
    S9_END_2BYTE_ADDR = 9
  }
}
